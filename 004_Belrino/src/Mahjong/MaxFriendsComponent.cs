/*
 * Limits how many children are shown. Children not named "Arrow" are counted in the order
 * GetChildren returns them, and only the first MaxCount stay active.
 */
using Belrino.Extension;
using UnityEngine;

namespace Belrino.Mahjong
{
    public class MaxFriendsComponent : MonoBehaviour
    {
        [SerializeField]
        private int baseMax;
        
        public int MaxCount { get; set; }

        void Awake()
        {
            // We do not want to override something that already has been setup
            if (MaxCount == 0 && baseMax != 0)
            {
                MaxCount = baseMax;
            }
        }
        
        public void UpdateVisibility()
        {
            var children = gameObject.GetChildren();

            var childNum = 0;
            foreach (var child in children)
            {
                if (child.name != "Arrow")
                {
                    // With MaxCount 3 and five counted children, the first three are shown, the
                    // last two are hidden, and Arrow is left untouched.
                    child.SetActive(childNum < MaxCount);
                    childNum++;
                }
            }
        }
    }
}
