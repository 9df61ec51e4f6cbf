/*
 * Base for tutorial UI elements. Create instantiates the serialized prefab under a parent and
 * calls Init on the new copy. The default AnimateIn just runs the callback, and the default
 * AnimateOut runs the callback and then destroys the object.
 */
using UnityEngine;
namespace Belrino.Mahjong
{
    [System.Serializable]
    public abstract class FTUEElement : MonoBehaviour
    {
        [SerializeField] FTUEElement prefab;
        public abstract void Init(BaseFTUEElementData data);
        protected RectTransform rTrans => transform as RectTransform;

        public FTUEElement Create(BaseFTUEElementData data, Transform parent)
        {
            var pu = Instantiate(prefab, parent);
            pu.Init(data);
            return pu;
        }

        public virtual void AnimateIn(System.Action callback = null)
        {
            if (callback != null) callback();
        }

        public virtual void AnimateOut(System.Action callback = null)
        {
            if (callback != null) callback();
            Destroy(gameObject);
        }
    }
}
