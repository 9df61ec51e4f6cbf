/*
 * Logs, every frame after all Update calls, how many UI elements wait in the canvas update
 * registry's layout and graphic rebuild queues, and the transform name of each one. Both queues
 * are read from non-public instance fields by name through reflection and cast to lists of
 * ICanvasElement.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using UnityEngine.UI;

public class LayoutDirtyTester : MonoBehaviour
{
    void Start()
    {

    }


    void LateUpdate()
    {
        FieldInfo fieldInfo = typeof(CanvasUpdateRegistry).GetField("m_LayoutRebuildQueue", BindingFlags.Instance | BindingFlags.NonPublic);
        object layoutRebuildQueue = fieldInfo.GetValue(CanvasUpdateRegistry.instance);

        FieldInfo graphicFieldInfo = typeof(CanvasUpdateRegistry).GetField("m_GraphicRebuildQueue", BindingFlags.Instance | BindingFlags.NonPublic);
        object graphicRebuildQueue = graphicFieldInfo.GetValue(CanvasUpdateRegistry.instance);

        IList<ICanvasElement> m_LayoutRebuildQueue = layoutRebuildQueue as IList<ICanvasElement>;
        IList<ICanvasElement> m_GraphicRebuildQueue = graphicRebuildQueue as IList<ICanvasElement>;


        // An empty queue logs nothing, so a frame with no dirty elements stays silent.
        if (m_LayoutRebuildQueue.Count != 0)
        {
            Debug.Log("m_LayoutRebuildQueue.Count: " + m_LayoutRebuildQueue.Count);
            // ToList copies the queue before iterating, so the names are logged from a snapshot.
            m_LayoutRebuildQueue.ToList().ForEach(s => { Debug.Log(s.transform.name); });
        }

        if (m_GraphicRebuildQueue.Count != 0)
        {
            Debug.Log("m_GraphicRebuildQueue.Count: " + m_GraphicRebuildQueue.Count);
            m_GraphicRebuildQueue.ToList().ForEach(s => { Debug.Log(s.transform.name); });
        }
    }
}
