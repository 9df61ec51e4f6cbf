/*
 * Static extension and helper methods for the game's Unity code. They cover a lazily created
 * shared random generator, setting layers over a GameObject hierarchy, reflection lookups, bounded
 * list pushes, animator state checks, color, vector and sprite math, and a coroutine that loads a
 * picture from a URL into a sprite. The methods share no state except the Random instance, and
 * none of them needs a particular call order. The overloads of SetLayer, LimitedFifoPush and
 * IsNumericType each forward to a single worker overload.
 */
namespace Belrino {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using UnityEngine;
    using UnityEngine.Assertions;
    using UnityEngine.UI;
    using Belrino.Mahjong;

    public static class Extensions {

        static System.Random random;
        public static System.Random Random {
            get {
                // Created on first access and reused afterwards; the seed is
                // DateTime.Now.Millisecond, a value from 0 to 999.
                return random = random ?? new System.Random(DateTime.Now.Millisecond);
            }
        }

        public static void SetLayer(this GameObject go, string layer, bool recursive = false) {
            // NameToLayer turns the layer name into its index, then the int overload does the
            // work.
            go.SetLayer(LayerMask.NameToLayer(layer), recursive);
        }

        public static void SetLayer(this GameObject go, int layer, bool recursive = false) {
            go.layer = layer;

            if (recursive) {
                // Each child recurses with the same flag, so every object below go is visited,
                // depth first.
                for (int i = 0; i < go.transform.childCount; i++) {
                    SetLayer(go.transform.GetChild(i).gameObject, layer, recursive);
                }
            }
        }

        public static T FindObjectOfType<T>() where T : UnityEngine.Object {
            return UnityEngine.Object.FindObjectOfType(typeof(T)) as T;
        }

        public static T[] FindObjectsOfType<T>() where T : UnityEngine.Object {
            return UnityEngine.Object.FindObjectsOfType(typeof(T)) as T[];
        }

        public static Type[] GetDerivedTypes(this Type baseType) {
            // Scans every type in every loaded assembly. For an interface it keeps types whose
            // implemented interfaces include it, which covers derived interfaces as well. For a
            // class, IsSubclassOf keeps strict subclasses only, so baseType itself is never in the
            // result.
            return AppDomain.CurrentDomain.GetAssemblies().
                SelectMany(assembly => assembly.GetTypes(), (assembly, type) => new { assembly, type }).
                Where(a => baseType.IsInterface ? a.type.GetInterfaces().Contains(baseType) : a.type.IsSubclassOf(baseType)).
                Select(a => a.type).
                ToArray();
        }


        public static void LimitedFifoPush<T>(this List<T> list, int sizeLimit, IEnumerable<T> range) {
            // An array is used as it is; any other sequence is materialized once so it is not
            // enumerated twice.
            var items = range as T[] ?? range.ToArray();
            list.AddRange(items);
            // Drops the oldest entries from the front until at most sizeLimit remain. With four
            // items, limit 5 and three pushed, the list holds seven, so the first two are removed.
            list.RemoveRange(0, Math.Max(0, list.Count - sizeLimit  ));
        }

        public static void LimitedFifoPush<T>(this List<T> list, int sizeLimit, T t) {
            // Wraps the single item in an array to reuse the range overload.
            list.LimitedFifoPush(sizeLimit, new[] {t});
        }

        /// <summary>
        /// Adds every entry of source; a key already present throws, as Dictionary.Add does.
        /// </summary>
        public static void AddAllKVPFrom<TKey, TValue>(this IDictionary<TKey, TValue> dict, IDictionary<TKey, TValue> source) {
            foreach (var kvp in source) {
                dict.Add(kvp.Key, kvp.Value);
            }
        }

        public static T TakeAndRemove<T>(this List<T> list, int index) {
            // The item is read before RemoveAt shifts the later elements down; an index outside
            // the list throws.
            var item = list.ElementAt(index);
            list.RemoveAt(index);
            return item;
        }

        /// <summary>
        /// Returns false while an any-state transition runs on the layer, while the target state is
        /// current, or once the pre-animation state has reached percentToWaitFor of its normalized
        /// time. Any other state gives true, including the pre-animation below that point. With
        /// percentToWaitFor 0.8, a pre-animation at normalizedTime 0.5 returns true and one at 0.9
        /// returns false.
        /// </summary>
        public static bool IsAnimatingTo(this Animator animator, int targetHash, float percentToWaitFor,
            int preAnimationHash, int layerIndex = 0) {
            // if the animator is not in transition it is propably doing the preanimation
            if (animator.IsInTransition(layerIndex)) {
                // currently, the animation cannot do any transition
                if (animator.GetAnimatorTransitionInfo(layerIndex).anyState) {
                    // wait for the animation to do its transition in the current layer
                    return false;
                }
            }

            var currentAnimatorStateInfo = animator.GetCurrentAnimatorStateInfo(layerIndex);

            // the grid animation is not done
            if (currentAnimatorStateInfo.shortNameHash == targetHash) {
                return false;
            }

            // the wobble animation is not done
            if (currentAnimatorStateInfo.shortNameHash == preAnimationHash) {
                if (currentAnimatorStateInfo.normalizedTime >= percentToWaitFor) {
                    return false;
                }
            }
            return true;
        }

        public static bool IsNumericType(this object o) {
            if(o == null) {
                return false;
            }
            // A null object is never numeric; otherwise the runtime type decides, so a boxed int
            // counts.
            return o.GetType().IsNumericType();
        }

        public static bool IsNumericType(this Type t) {
            // Type.GetTypeCode reports an enum as its underlying integer type, so enums count as
            // numeric; char, bool and Nullable types do not.
            switch(Type.GetTypeCode(t)) {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.Decimal:
                case TypeCode.Double:
                case TypeCode.Single:
                return true;
                default:
                return false;
            }
        }

        /// Converts the color to hue, saturation and value, keeping alpha in w. "Color.ToHSV()"
        public static Vector4 ToHSV(this Color c)
        {
            // http://en.wikipedia.org/wiki/HSL_and_HSV#From_RGB

            const float stepSize = 1f / 3f;

            // Branchless conversion: Step and Lerp pick the larger of blue and green, then the
            // larger of that and red, carrying the hue offset from K along. For pure red (1,0,0),
            // q becomes (1,0,0,0) and d is 1, giving hue 0, saturation about 1 and value 1. Hue is
            // in the range 0 to 1, not degrees.
            var K = new Vector4(0f, -stepSize, (2 * stepSize), -1f);
            var p = Vector4.Lerp(new Vector4(c.b, c.g, K.w, K.z), new Vector4(c.g, c.b, K.x, K.y), Step(c.b, c.g));
            var q = Vector4.Lerp(new Vector4(p.x, p.y, p.w, c.r), new Vector4(c.r, p.y, p.z, p.x), Step(p.x, c.r));

            var d = q.x - Mathf.Min(q.w, q.y);
            // Epsilon keeps the divisions finite when d or the maximum is zero, as for black or
            // gray.
            var e = Mathf.Epsilon;

            return new Vector4(Mathf.Abs((q.z + (q.w - q.y) / (6.0f * d + e))), d / (q.x + e), q.x, c.a);
        }

        static float Step(float a, float x) {
            // Returns 1 when x is at least a, else 0, so Lerp takes one of its two vectors whole.
            return x >= a ? 1 : 0;
        }

        /// Converts the red component to the hue value of the color. "Color.ToHSV()"
        public static Vector4 ToSimpleHSV(this Color color) {
            // Only x carries the hue of the whole color; y, z and w stay 0.
            return new Vector4 {x = color.ToHSV().x};
        }

        /// Gets the size of the sprite in world units. "Sprite.GetWorldSize()"
        public static Vector2 GetWorldSize(this Sprite sprite)
        {
            // Pixel size over pixels per unit: a 200x100 sprite at 100 pixels per unit is 2x1
            // units.
            return sprite.rect.size / sprite.pixelsPerUnit;
        }

        /// Converts a 2d vector to a 3d vector. "Vector2.ToVector3(z)"
        public static Vector3 ToVector3(this Vector2 v, float z)
        {
            return new Vector3(v.x, v.y, z);
        }

        // http://wiki.unity3d.com/index.php/RotateAround
        /// Rotates a vector around a pivot in the XY plane with given angle in degree. "Vector3.RotateAroundPivot(pivot,angle)"
        public static Vector3 RotateAroundPivot(this Vector3 target, Vector3 pivot, float angle)
        {

            // The rotation is about the Z axis, so the z offset of target from pivot is kept.
            return Quaternion.Euler(new Vector3(0, 0, angle)) * (target - pivot) + pivot;
        }

        public static Vector3 ApplyResulutionOffset(this Vector3 v, float ScaleFactor = 1f) {
            // Aspect ratio of the base resolution taken from ResolutionHelper.
            var baseFormat = (float)ResolutionHelper.BaseWidth / ResolutionHelper.BaseHeight;
            // Points with x above 0 move right; all others, including x of 0, move left.
            var direction = v.x > 0 ? 1 : -1;
            // Width the screen has beyond the base aspect at its current height, divided by
            // ScaleFactor. At 2000x1000 with a base ratio of 1.5 this is 500. A narrower screen
            // gives a negative offset, which pulls points inward.
            var offset = ((Screen.width - baseFormat * Screen.height) / ScaleFactor);
            return v + new Vector3(offset * direction,0);
        }

        /// Sets the pivot position of the UI Image component in native coordinates. "Image.SetNativePivot()"
        public static void SetNativePivot(this Image img)
        {
            Assert.IsTrue(img.sprite != null, "Sprite of the image needs to be set to calculate the native pivot.");

            var pivot = img.sprite.pivot;
            var rect = img.sprite.rect;
            // The sprite pivot is in pixels; dividing by the rect size gives the 0 to 1 pivot a
            // RectTransform uses, so (50,25) in a 100x100 rect becomes (0.5,0.25).
            pivot.x /= rect.width;
            pivot.y /= rect.height;
            img.rectTransform.pivot = pivot;
        }

        /// Loads a picture and returns a sprite. Picture must be in im file system. "PictureHelper.LoadPicture(url,callback)"
        public static IEnumerator LoadPicture(string url, Action<Sprite> action)
        {
            // create, send, wait
            var www = new WWW(url);
            // Meant to run as a Unity coroutine, which resumes here after the request finishes.
            yield return www;

            // check for errors
            if (string.IsNullOrEmpty(www.error))
            {
                // On success the sprite covers the whole texture with a centered pivot. On error
                // action is never called and the error is only logged.
                if (action != null)
                    action.Invoke(Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f)));
            }
            else
            {
                Belrino.Logger.Log(Belrino.Logger.LogCode.WWWLoadSpriteError, "Error: " + www.error, "requested url: " + url);
            }
        }

        /// Clamps the value per component between min and max. "Mathf.Clamp2(value,min,max)"
        public static Vector2 Clamp(this Vector2 value, Vector2 min, Vector2 max)
        {
            var clamped = Vector2.zero;
            for (var i = 0; i < 2; i++)
            {
                // The Vector2 indexer maps 0 to x and 1 to y.
                clamped[i] = Mathf.Clamp(value[i], min[i], max[i]);
            }
            return clamped;
        }

        public static Vector3 Bezier4(Vector3 start, Vector3 controlPoint1, Vector3 controlPoint2, Vector3 end, float time)
        {
            // Cubic Bezier curve in nested form; time 0 gives start and time 1 gives end.
            return (((-start + 3f * (controlPoint1 - controlPoint2) + end) * time +
                (3f * (start + controlPoint2) - 6f * controlPoint1)) * time + 3f * (controlPoint1 - start)) * time +
                start;
        }

        public static Vector2 PixelsPerUnitVect2(SpriteRenderer spriteRenderer) {
            Assert.IsTrue(spriteRenderer.sprite != null, "spriteRenderer.sprite != null");
            var ppu = spriteRenderer.sprite.pixelsPerUnit;
            // The sprite's single pixels-per-unit value is used for both axes.
            return new Vector2(ppu, ppu);
        }

        public static T LoadFirstAsset<T>(this AssetBundle bundle) where T : UnityEngine.Object {
            // Loads the asset named first by GetAllAssetNames; a bundle with no assets makes the
            // [0] index throw.
            return bundle.LoadAsset<T>(bundle.GetAllAssetNames()[0]);
        }

    }
}
