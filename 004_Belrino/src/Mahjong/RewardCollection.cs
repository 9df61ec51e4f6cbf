/*
 * Holds the reward icons shown in a collection, one InterfaceReward per int key. Regular rewards
 * are keyed by their IconType value. Souvenirs are keyed by the number of IconType names plus
 * their souvenir index. GetOrCreateItem instantiates an item the first time its key is requested
 * and places it on an arc around the parent's origin. IncreaseAmount then adds to that item's
 * Amount. Clear stops running bounces and forgets the items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommandLibrary;
using Belrino.Extension;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    public class RewardCollection : MonoBehaviour
    {
        [SerializeField]
        private InterfaceReward itemPrefab;
        [SerializeField]
        private bool useRotationLayout = false;
        [SerializeField]
        private float rotationDistance = 0f;
        [SerializeField]
        private float rotationAngleBetweenItems = 0f;

        private Dictionary<int, InterfaceReward> items = new Dictionary<int, InterfaceReward>();

        /// <summary>
        /// Shrinks the target to 0.94 over 0.2 seconds with a bounce, then restores it to 1 over
        /// 0.2 seconds.
        /// </summary>
        private void Bounce(Transform target)
        {
            var queue = new CommandQueue();
            queue.Enqueue(Commands.ScaleTo(target, 0.94f, 0.2, Ease.OutBounce()));
            queue.Enqueue(Commands.ScaleTo(target, 1f, 0.2, Ease.OutQuad()));

            StartCoroutine(queue.WaitTillFinished());
        }

        /// <summary>
        /// Only reactivates the items; their positions stay as set at creation.
        /// </summary>
        public void UpdateLayout()
        {
            // ToList copies the values before iterating over them.
            items.Values.ToList().ForEach(i =>
            {
                i.gameObject.SetActive(true);
            });
        }

        public void HideItems()
        {
            items.Values.ToList().ForEach(i =>
            {
                i.gameObject.SetActive(false);
            });
        }

        private void Awake()
        {
            Assert.IsTrue(itemPrefab != null, "itemPrefab != null");
        }

        public void BounceContainer(Transform target)
        {
            var queue = new CommandQueue();
            queue.Enqueue(Commands.ScaleTo(target, 0.94f, 0.2, Ease.OutBounce()));
            queue.Enqueue(Commands.ScaleTo(target, 1f, 0.2, Ease.OutQuad()));

            StartCoroutine(queue.WaitTillFinished());
        }

        public InterfaceReward GetOrCreateItem(IconType type, int maxItems, TimeSpan duration)
        {
            InterfaceReward item = null;
            if (!items.TryGetValue((int)type, out item))
            {
                item = Instantiate(itemPrefab);
                item.IconType = type;
                item.Amount = 0;
                item.Duration = duration;

                item.transform.SetParent(transform, false);
                // The item starts rotationDistance above the origin on local y and is then rotated
                // about the parent's origin.
                item.transform.SetLocalY(rotationDistance);

                var angle = rotationAngleBetweenItems * (maxItems - 1);

                // The angle depends on how many items already exist. For example, with
                // rotationAngleBetweenItems 20 and maxItems 3, angle is 40, so the first three
                // items get 20, 0 and -20 degrees, an arc centred on zero.
                item.transform.localPosition = item.transform.localPosition.RotateAroundPivot(Vector3.zero, -1 * rotationAngleBetweenItems * items.Count + angle / 2.0f);

                items.Add((int)type, item);
            }

            return item;
        }

        public InterfaceReward GetOrCreateItem(int souvenireIndex, Sprite souvenireSprite, int maxItems)
        {
            InterfaceReward item = null;
            // Offsetting by the count of IconType names keeps souvenir keys in a range separate
            // from regular keys.
            var index = Enum.GetNames(typeof(IconType)).Length + souvenireIndex;

            if (!items.TryGetValue(index, out item))
            {
                item = Instantiate(itemPrefab);
                item.IconType = IconType.Souvenier;
                item.SouvenirSprite = souvenireSprite;
                item.Amount = 0;
                item.Duration = new TimeSpan(0);

                item.transform.SetParent(transform, false);
                item.transform.SetLocalY(rotationDistance);

                var angle = rotationAngleBetweenItems * (maxItems - 1);

                item.transform.localPosition = item.transform.localPosition.RotateAroundPivot(Vector3.zero, -1 * rotationAngleBetweenItems * items.Count + angle / 2.0f);

                items.Add(index, item);
            }

            return item;
        }

        public void IncreaseAmount(IconType type, int amount)
        {
            // The Dictionary indexer throws KeyNotFoundException if GetOrCreateItem has not
            // created this type first.
            items[(int)type].Amount += amount;
        }

        /// <summary>
        /// This looks up the same offset key built in GetOrCreateItem for this souvenir index,
        /// so GetOrCreateItem must be called first for the lookup to succeed.
        /// </summary>
        public void IncreaseAmount(int souvenireIndex, int amount)
        {
            items[Enum.GetNames(typeof(IconType)).Length + souvenireIndex].Amount += amount;
        }

        public void Clear()
        {
            StopAllCoroutines();
            // The item objects are not destroyed and stay as children. The next GetOrCreateItem
            // creates new ones and restarts the arc from items.Count 0.
            items.Clear();
        }
    }
}
