/*
 * Wraps a rewarded video ad. Show records which kind of video was requested and clears the reward
 * flag. The close handler captures whether the ad state reached Rewarded, and the after-close step
 * triggers a reload and raises either the shown or the skipped event with the recorded kind.
 */
using System;
using Belrino.Mahjong;
using UnityEngine;

namespace Belrino
{
    public abstract class RewardedIntegration : AdMobIntegration
    {
#region Events

        public delegate void RewardedVideoEventHandler(object sender, RewardedVideoEventArgs e);

        public event RewardedVideoEventHandler RewardedVideoShown;

        public event RewardedVideoEventHandler RewardedVideoSkipped;

#endregion

        /// <summary>
        /// Cleared by Show and set from the ad state by the action that OnAdClosed queues on the
        /// main-thread dispatcher. AfterAdClosed reads it to choose which event to raise.
        /// </summary>
        private bool wasRewarded;

        protected RewardedVideoType ShownRewardedVideoType { get; set; }

        public override AdType AdType
        {
            get
            {
                return AdType.RewardedVideo;
            }
        }

        protected override void DestroyAd()
        {
        }

        /// <summary>
        /// False when the ad could not be shown.
        /// </summary>
        public bool Show(RewardedVideoType rewardedVideoType)
        {
            ShownRewardedVideoType = rewardedVideoType;
            wasRewarded = false;
            return Show();
        }

        protected override void OnAdClosed(object sender, EventArgs args)
        {
            mainThreadDispatcher.Enqueue(
                () =>
                {
                    wasRewarded = AdState == AdState.Rewarded;
                });
            base.OnAdClosed(sender, args);
        }

        protected override void AfterAdClosed(EventArgs args)
        {
            var rewardedVideoEventArgs = new RewardedVideoEventArgs();
            rewardedVideoEventArgs.BaseEventArgs = args;
            rewardedVideoEventArgs.RewardedVideoType = ShownRewardedVideoType;

            // The reload is triggered before either event is raised.
            TriggerForceLoad();
            // A close without reward raises RewardedVideoSkipped with the same arguments.
            if(wasRewarded)
            {
                if(RewardedVideoShown != null)
                {
                    RewardedVideoShown(this, rewardedVideoEventArgs);
                }
            }
            else
            {
                if(RewardedVideoSkipped != null)
                {
                    RewardedVideoSkipped(this, rewardedVideoEventArgs);
                }
            }
        }
    }
}
