/*
 * Lets any thread queue actions that run on Unity's main thread in Update, which drains the whole
 * queue each frame under a shared static lock.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MainThreadDispatcher : MonoBehaviour
{
    readonly Queue<Action> queue = new Queue<Action>();
    readonly static object locker = new object();

    public void Enqueue(Action action)
    {
        lock (locker)
        {
            queue.Enqueue(action);
        }
    }

    void Update()
    {
        lock (locker)
        {
            while (queue.Count > 0)
                queue.Dequeue()();
        }
    }
}
