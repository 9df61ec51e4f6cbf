/*
 * Places and animates a pointing arrow for the tutorial. Init pins it to the viewport position of
 * the anchor's world position, unless the anchor is the arrow's own parent. It then applies the
 * offset and turns the arrow by a multiple of 45 degrees chosen from the anchor position.
 * AnimateIn fades the arrow in and then swings it left and back in an endless loop. AnimateOut
 * fades it and then lets the base class run the callback and destroy the object.
 */
using System;
using CommandLibrary;
using UnityEngine;
namespace Belrino.Mahjong
{
    public class FTUEArrow : FTUEElement
    {
        [SerializeField] CanvasGroup canvasGroup;
        [SerializeField] Transform arrowTransform;

        #region MonoBehaviour

        void Awake()
        {
            UnityEngine.Assertions.Assert.IsTrue(canvasGroup != null, "canvasGroup != null");
        }
        #endregion

        #region FTUEElement
        public override void AnimateIn(Action callback = null)
        {
            canvasGroup.alpha = 0;
            arrowTransform.localScale = Vector3.one * 1.2f;
            // The swing target is 10 units left of the current local position. For example, (50,
            // 20, 0) gives (40, 20, 0). Both points are captured before anything moves.
            var offsetPos = arrowTransform.localPosition + new Vector3() { x = -10 };
            var defaultPos = arrowTransform.localPosition;
            var bounceOutQueue = new CommandQueue();

            // The first pass fades in over 0.3 s while moving to the offset and shrinking to 0.9.
            // It then takes 0.6 s back at scale 1. The loop repeats that 0.3 s / 0.6 s swing
            // forever, so the queue never finishes by itself.
            bounceOutQueue.Enqueue(
                Commands.Parallel(
                    Commands.AlphaTo(canvasGroup, 1, 0.3f, Ease.InQuad()),
                    Commands.MoveTo(arrowTransform, offsetPos, 0.3f, Ease.InOutSin(), true),
                    Commands.ScaleTo(arrowTransform, 0.9f, 0.3f, Ease.InQuad())
                ),
                Commands.Parallel(
                    Commands.MoveTo(arrowTransform, defaultPos, 0.6f, Ease.InOutSin(), true),
                    Commands.ScaleTo(arrowTransform, 1, 0.6f, Ease.OutQuad())
                ),
                Commands.RepeatForever(
                    Commands.Parallel(
                        Commands.MoveTo(arrowTransform, offsetPos, 0.3f, Ease.InOutSin(), true),
                        Commands.ScaleTo(arrowTransform, 0.9f, 0.3f, Ease.InQuad())
                    ),
                    Commands.Parallel(
                        Commands.MoveTo(arrowTransform, defaultPos, 0.6f, Ease.InOutSin(), true),
                        Commands.ScaleTo(arrowTransform, 1, 0.6f, Ease.OutQuad())
                    )
                )
            );
            // Unscaled timing keeps the arrow moving when the game's time scale is zero.
            StartCoroutine(Commands.WaitTillFinishedUnscaled(bounceOutQueue));
        }

        public override void AnimateOut(Action callback = null)
        {
            CommandQueue bounceOutQueue = new CommandQueue();

            // base.AnimateOut destroys the object, so it is queued after the 0.2 s fade.
            bounceOutQueue.Enqueue(
                Commands.AlphaTo(canvasGroup, 0, 0.2f),
                Commands.Do(() => base.AnimateOut(callback))
            );
            StartCoroutine(Commands.WaitTillFinishedUnscaled(bounceOutQueue));
        }

        public override void Init(BaseFTUEElementData data)
        {

            var rect = transform as RectTransform;

            // When the anchor is the parent, the anchors stay as they are and only the offset
            // below applies.
            if (data.anchor != transform.parent)
            {
                var pos = Camera.main.WorldToViewportPoint(data.anchor.position);
                // Values above 1 are scaled by 0.01, so (150, 80, 10) becomes (1.5, 0.8, 0.1).
                // Only x and y are tested, and the result can still exceed 1.
                if (pos.x > 1 || pos.y > 1)
                {
                    pos *= 0.01f;
                }
                // Equal min and max pin the arrow to one point, given as a fraction of the
                // parent's rect.
                rect.anchorMin = pos;
                rect.anchorMax = pos;
            }

            // anchoredPosition is measured from that pinned point. Only the offset's x and y are
            // used.
            rect.anchoredPosition = data.offset;
            rect.localScale = Vector3.one;

            // roation
            switch (data.anchorPos)
            {
                // Rotate adds to the current rotation. Center and LeftCenter keep the prefab's
                // angle. The other cases step by a further -45 degrees each around z, from
                // UpperLeft at -45 to LowerLeft at -315.
                case FTUEAnchorPos.Center:
                    break;
                case FTUEAnchorPos.UpperLeft:
                    transform.Rotate(new Vector3() { z = -45 });
                    break;
                case FTUEAnchorPos.UpperCenter:
                    transform.Rotate(new Vector3() { z = -90 });
                    break;
                case FTUEAnchorPos.UpperRight:
                    transform.Rotate(new Vector3() { z = -135 });
                    break;
                case FTUEAnchorPos.RightCenter:
                    transform.Rotate(new Vector3() { z = -180 });
                    break;
                case FTUEAnchorPos.LowerRight:
                    transform.Rotate(new Vector3() { z = -225 });
                    break;
                case FTUEAnchorPos.LowerCenter:
                    transform.Rotate(new Vector3() { z = -270 });
                    break;
                case FTUEAnchorPos.LowerLeft:
                    transform.Rotate(new Vector3() { z = -315 });
                    break;
                case FTUEAnchorPos.LeftCenter:
                    break;
            }
        }
        #endregion
    }
}
