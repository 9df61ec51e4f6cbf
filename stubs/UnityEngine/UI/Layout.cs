// Stand-in for UnityEngine.UI's layout and canvas components (HorizontalLayoutGroup, CanvasScaler, GraphicRaycaster, Mask, RectMask2D, ScrollRect, CanvasUpdateRegistry): plain holders; no layout runs.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class HorizontalLayoutGroup : UIBehaviour
    {
        public float spacing { get; set; }
        public bool childControlWidth { get; set; }
        public bool childControlHeight { get; set; }
        public bool childForceExpandWidth { get; set; } = true;
        public bool childForceExpandHeight { get; set; } = true;
    }

    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
        public float matchWidthOrHeight { get; set; }
    }

    public class GraphicRaycaster : UIBehaviour { }

    public class Mask : UIBehaviour { }

    public class RectMask2D : UIBehaviour { }

    public class ScrollRect : UIBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content { get; set; }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
        /// <summary>The scroll position (0..1 per axis); nothing is laid out, so content does not move.</summary>
        public Vector2 normalizedPosition { get; set; }
        /// <summary>Ends the scroll's inertia: there is none here.</summary>
        public void StopMovement() { }
    }

    /// <summary>An element that the canvas rebuilds.</summary>
    public interface ICanvasElement
    {
        Transform transform { get; }
    }

    /// <summary>The queues of elements waiting for a rebuild: always empty, nothing is laid out or drawn.</summary>
    public class CanvasUpdateRegistry
    {
        static readonly CanvasUpdateRegistry s_Instance = new CanvasUpdateRegistry();

        readonly List<ICanvasElement> m_LayoutRebuildQueue = new List<ICanvasElement>();
        readonly List<ICanvasElement> m_GraphicRebuildQueue = new List<ICanvasElement>();

        public static CanvasUpdateRegistry instance { get { return s_Instance; } }
    }
}
