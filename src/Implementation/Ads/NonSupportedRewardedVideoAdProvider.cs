/*
 * Acts as a rewarded-video provider with no ad network: it reports that a video can be shown, then
 * closes it at once as unrewarded.
 */
namespace Pelsara.Implementation.Ads {
    using System;

    public class NonSupportedRewardedVideoAdProvider : RewardedVideoAdProvider
    {
        protected override void OnRewardedVideoAdClosed() {
        }

        protected override void OnRewardedVideoAdRewarded(SupersonicPlacement placement) {
        }

        public override bool CanDisplayRewardedVideo() {
            return true;
        }

        public override void ShowRewardedVideo(Action<bool> onClosed) {
            // A null callback is allowed and skipped.
            if (onClosed != null) {
                onClosed(false);
            }
        }
    }
}
