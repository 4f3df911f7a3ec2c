/*
 * Base for rewarded-video providers: callers check availability, then show with a callback that is
 * told on close whether a reward was earned.
 */
namespace Pelsara.Implementation.Ads {
    using System;

    public abstract class RewardedVideoAdProvider {
        protected abstract void OnRewardedVideoAdClosed();

        protected abstract void OnRewardedVideoAdRewarded(SupersonicPlacement placement);

        public abstract bool CanDisplayRewardedVideo();

        public abstract void ShowRewardedVideo(Action<bool> onClosed);
    }
}
