/*
 * Plays the gift-opening popup and grants the gift's goods to the user. UpdatePopup creates a
 * fresh CommandQueue and spawns the gift box. It then queues a fall sound, a 0.2 second wait and
 * TriggerGift, and Update advances that queue every frame. TriggerGift queues the box opening
 * together with the granting. MakePuClosable, passed to the box's Open, makes the close button
 * clickable and fades in the touch prompt. ClosePU either hands off to preCloseAction and defers
 * the base close to its callback, or closes at once. OnDisable drops the queue and data and
 * destroys the box.
 */
using System;
using CommandLibrary;
using Belrino.UI;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    public class GiftEffect : PopupBase
    {
        [SerializeField]
        private GiftBox giftBoxPrefab;

        [SerializeField]
        private Button closeButton;

        [SerializeField]
        private TMPro.TMP_Text touchMe;

        /// <summary>
        /// Set in UpdatePopup and cleared in OnDisable. ClosePU, CreateGift and GrantGifts
        /// dereference it, so they depend on UpdatePopup having run first.
        /// </summary>
        GiftEffectData effectData;
        GiftBox giftBox;
        CommandQueue queue;

        static UIContextManager UIContext
        {
            get { return DataFramework.Instance.UiContextManager; }
        }
        static VirtualGoodsHandler VGHandler
        {
            get { return DataFramework.Instance.VirtualGoodsHandler; }
        }
        public override float BgAlpha
        {
            get { return 0.6f; }
        }

        protected override void UpdatePopup(PopupDataBase newData)
        {
            Assert.IsTrue(newData is GiftEffectData, "data is GiftPuData");

            // A new queue on each update drops any commands still pending from an earlier showing.
            queue = new CommandQueue();

            effectData = (GiftEffectData)newData;
            OnClose = effectData.onClose;

            CreateGift();

            // The prompt stays invisible until MakePuClosable fades it to full alpha.
            touchMe.alpha = 0;
        }

        void OnEnable()
        {
            // Each showing starts with the close button ignoring clicks, until MakePuClosable
            // turns raycasts back on.
            closeButton.targetGraphic.raycastTarget = false;
        }

        public override void ClosePU(bool closeLevel)
        {
            giftBox.EndGlow();
            StopAllCoroutines();

            // The base close runs only when preCloseAction invokes the callback it receives.
            // Raycasts are switched off first so the button cannot trigger a second close
            // meanwhile.
            if (effectData.preCloseAction != null)
            {
                closeButton.targetGraphic.raycastTarget = false;
                effectData.preCloseAction(() =>
                {
                    base.ClosePU(closeLevel);
                });
                Destroy(giftBox.gameObject);
            }
            else
            {
                base.ClosePU(closeLevel);
            }
        }

        protected override void OnDisable()
        {
            queue = null;
            effectData = null;
            // Unity objects destroyed in ClosePU compare equal to null, so a box that is already
            // gone is skipped here.
            if (giftBox != null)
            {
                Destroy(giftBox.gameObject);
            }
            base.OnDisable();
        }

        void CreateGift()
        {
            giftBox = Instantiate(giftBoxPrefab);
            giftBox.transform.SetParent(transform);
            giftBox.transform.localPosition = Vector3.zero;
            giftBox.transform.localScale = Vector3.one * 1.2f;
            giftBox.GiftType = effectData.gift.giftType;
            giftBox.gameObject.SetActive(true);
            // As the last sibling, the box draws above the popup's other children.
            giftBox.transform.SetAsLastSibling();
            giftBox.RemoveClickTarget();

            queue.Enqueue(Commands.Do(() =>
            {
                AudioController.Instance.PlayAudio(SoundEffectType.GiftFallDown, 1f, 0, 0.6f, 0f);
            }));
            queue.Enqueue(Commands.WaitForSeconds(0.2));
            queue.Enqueue(Commands.Do(TriggerGift));
        }

        private void TriggerGift()
        {
            queue.Enqueue(
                Commands.Do(() =>
                {
                    ShowGiftEffect();
                    GrantGifts(effectData.gift);
                }));

        }

        void MakePuClosable()
        {
            closeButton.targetGraphic.raycastTarget = true;

            // This local queue shadows the field and is run by a coroutine rather than by Update.
            var queue = new CommandQueue();

            queue.Enqueue(Commands.AlphaTo(touchMe, 1, 1, null));

            StartCoroutine(queue.WaitTillFinished());
        }

        void ShowGiftEffect()
        {
            giftBox.Open(null, null, effectData.gift.goods, MakePuClosable, 0.5f, false, canvas);
        }


        private void GrantGifts(GiftData gift)
        {
            // IAP gifts get neither goods nor tracking here.
            if (gift.giftType != GiftType.IAP)
            {
                UserData.Consumables.UpdateVirtualGoods(gift.goods, false);
                UserData.Progress.UpdateVirtualGoods(gift.goods);
                // Silent tracking still grants the goods but skips both the gold animation hold
                // and the analytics event.
                if (effectData.trackingType != GoodAquiredTracking.Silent)
                {
                    // The |= keeps a hold already set elsewhere and only adds one when the gift
                    // contains gold.
                    InterfaceCurrency.HoldAnimation |= gift.goods.gold.count > 0;

                    var data = new AnalyticsDataDispatching.AnalyticsItemReceivedData(
                        gift.goods,
                        effectData.trackingType.ToString(),
                        gift.productId);
                    // The event is skipped when every goods count is zero.
                    if (data.HasAnySendableData)
                    {
                        Analytics.FireItemReceived(
                            data,
                            AnalyticsDataDispatching.AnalyticsFireMode.Instant);
                    }
                }
            }
        }


        void Update()
        {
            // The queue is null after OnDisable, so Update does nothing until the next
            // UpdatePopup.
            if (queue != null) queue.Update(Time.deltaTime);
        }
    }
}
