using System.Collections.Generic;
using UnityEngine;

namespace Belrino.Extension
{
    public static class GameObjectExtension
    {
        /// <summary>
        /// The direct children, in hierarchy order.
        /// </summary>
        public static IEnumerable<GameObject> GetChildren(this GameObject gameObject)
        {
            var children = new List<GameObject>();
            for (var i = 0; i < gameObject.transform.childCount; i++)
            {
                children.Add(gameObject.transform.GetChild(i).gameObject);
            }

            return children;
        }

        /// <summary>
        /// The direct child with that name, or null.
        /// </summary>
        public static GameObject GetChild(this GameObject gameObject, string name)
        {
            var child = gameObject.transform.Find(name);
            return child != null ? child.gameObject : null;
        }

        /// <summary>
        /// Object.Destroy called on the object itself: it goes at the end of the frame.
        /// </summary>
        public static void Destroy(this GameObject gameObject)
        {
            Object.Destroy(gameObject);
        }

        /// <summary>
        /// Destroys every child; like Object.Destroy, they go at the end of the frame.
        /// </summary>
        public static void ClearChildren(this GameObject gameObject)
        {
            foreach (var child in gameObject.GetChildren())
            {
                Object.Destroy(child);
            }
        }
    }
}
