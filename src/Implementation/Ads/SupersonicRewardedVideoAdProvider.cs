/*
 * Runs rewarded videos through the Supersonic agent. The constructor starts the agent, initializes
 * rewarded video for this device and subscribes to availability, reward and close events as well
 * as the app's pause event. Showing resets the reward flag and stores the caller's callback; the
 * reward event sets the flag, and the close event passes the flag to that callback.
 */
namespace Pelsara.Implementation.Ads
{
    using Galaga;
    using UnityEngine;
    using Framework.Core.ServiceLocator;

    public class SupersonicRewardedVideoAdProvider : RewardedVideoAdProvider {
        private ServiceReference<ApplicationServices> applicationServices;

        /// <summary>
        /// Holds one pending callback; a new show replaces it, and it is not cleared after the
        /// close.
        /// </summary>
        private System.Action<bool> onClosed;
        private bool earnedReward = false;

        private const string APP_KEY = "YOUR_SUPERSONIC_APP_KEY";
        private const string PLACEMENT_NAME = "DefaultRewardedVideo";

        private bool isVideoAvailable;

        public SupersonicRewardedVideoAdProvider() {
            Supersonic.Agent.start();
            Supersonic.Agent.reportAppStarted();
            // The reward is granted from the client-side reward callback, so it is on in every build.
            SupersonicConfig.Instance.setClientSideCallbacks(true);
            // The device's unique identifier serves as the rewarded-video user id.
            Supersonic.Agent.initRewardedVideo(APP_KEY, SystemInfo.deviceUniqueIdentifier);
            SupersonicEvents.onVideoAvailabilityChangedEvent += OnVideoAvailabilityChanged;
            SupersonicEvents.onRewardedVideoAdRewardedEvent += OnRewardedVideoAdRewarded;
            SupersonicEvents.onRewardedVideoAdClosedEvent += OnRewardedVideoAdClosed;
            this.applicationServices.Reference.OnApplicationPauseEvent += this.OnApplicationPause;
        }

        private void OnApplicationPause(bool isPaused) {
            if (isPaused) {
                // Forwards Unity pause and resume to the agent.
                Supersonic.Agent.onPause();
            } else {
                Supersonic.Agent.onResume();
            }
        }

        private void OnVideoAvailabilityChanged(bool available) {
            this.isVideoAvailable = available;
        }

        protected override void OnRewardedVideoAdClosed() {
            if (this.onClosed != null) {
                this.onClosed(this.earnedReward);
            }
        }

        protected override void OnRewardedVideoAdRewarded(SupersonicPlacement placement) {
            earnedReward = true;
        }

        public override bool CanDisplayRewardedVideo() {
            return this.isVideoAvailable;
        }

        public override void ShowRewardedVideo(System.Action<bool> onClosed) {
            // The reset comes first so a reward from an earlier video cannot carry over into this
            // video's result.
            this.earnedReward = false;
            this.onClosed = onClosed;
            Supersonic.Agent.showRewardedVideo(PLACEMENT_NAME);
        }
    }
}
