/*
 * Moves a Transform along one local axis and builds the slash-joined name path from the hierarchy
 * root down to it. AddLocalX and AddLocalY add to the current coordinate and then call the set
 * methods.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belrino.Extension
{
    public static class TransformExtension
    {
        public static void SetLocalX(this Transform transform, float x)
        {
            var position = transform.localPosition;
            // localPosition yields a copy, so only the assignment below moves the object; the
            // other axes keep their values.
            position.x = x;
            transform.localPosition = position;
        }

        public static void SetLocalY(this Transform transform, float y)
        {
            var position = transform.localPosition;
            position.y = y;
            transform.localPosition = position;
        }

        public static void AddLocalX(this Transform transform, float x)
        {
            transform.SetLocalX(transform.localPosition.x + x);
        }

        public static void AddLocalY(this Transform transform, float y)
        {
            transform.SetLocalY(transform.localPosition.y + y);
        }

        /// <summary>
        /// The path of names from the root down to this object, e.g. "Canvas/Popup/OkButton".
        /// </summary>
        public static string GetGameObjectDepth(this Transform transform)
        {
            var names = new List<string>();
            for (var current = transform; current != null; current = current.parent)
            {
                // Inserting each parent at the front puts the root first, so a root object yields
                // just its own name.
                names.Insert(0, current.name);
            }

            return string.Join("/", names.ToArray());
        }
    }
}
