/*
 * A popup that flies a copy of a ticket into view and can be closed only after its intro finishes.
 * PassTicket clones the given ticket under the popup and scales it up while moving it. It then
 * fades in the touch prompt and unblocks closing. ClosePU ignores requests while blocked;
 * afterwards it destroys the copy, runs the caller's end action and closes the popup.
 */
using CommandLibrary;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class StampEffectData : PopupBase.PopupDataBase
    {
        public CitySign signPrefab;
        public int landmarkIndex;
    }

    public class TicketEffect : PopupBase
    {
        [SerializeField] private Animator animator;
        [SerializeField] private TMP_Text touchMe;
        [SerializeField] private Button closeButton;

        private static UIContextManager UIContext { get { return DataFramework.Instance.UiContextManager; } }
        private static VirtualGoodsHandler VGHandler { get { return DataFramework.Instance.VirtualGoodsHandler; } }

        private Transform ticket;
        private Action endAction;
        /// <summary>
        /// Reset to true on enable and after each close, so each close needs a fresh PassTicket to
        /// finish first.
        /// </summary>
        private bool blockButton = true;

        private void OnEnable()
        {
            touchMe.alpha = 0f;
            blockButton = true;
        }

        public void PassTicket(GameObject ticket, Vector3 position, Action endAction)
        {
            this.endAction = endAction;
            animator.SetTrigger("Open");
            this.ticket = Instantiate(ticket).transform;
            // Hides the source ticket by scaling it to zero, while the copy is given scale one.
            ticket.transform.localScale = Vector3.zero;
            this.ticket.SetParent(transform);
            this.ticket.transform.localScale = Vector3.one;
            this.ticket.transform.position = position;
            CommandQueue commandQueue = new CommandQueue();
            commandQueue.Enqueue(Commands.Parallel(
                                    Commands.ScaleTo(this.ticket, 2f, 0.22f, Ease.InBounce()),
                                    Commands.MoveToSeparateEase(this.ticket.gameObject, new Vector3(0, 0, -59), 0.2f, Ease.InSin(), Ease.OutSin())
                                ));
            commandQueue.Enqueue(Commands.AlphaTo(touchMe, 1, 1));
            // Runs only after the scale, the move and the one-second fade have finished.
            commandQueue.Enqueue(Commands.Do(() => { blockButton = false; }));
            StartCoroutine(commandQueue.WaitTillFinished());
        }

        public override void ClosePU(bool closeLevel)
        {
            if (!blockButton)
            {
                Destroy(ticket.gameObject);
                // The end action is called without a null check, so PassTicket must have been
                // given one.
                endAction();
                blockButton = true;
                base.ClosePU(closeLevel);
            }
        }
    }
}
