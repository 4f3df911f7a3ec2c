/*
 * Acts as an interstitial provider that never shows anything: both checks return false and the
 * other calls do nothing.
 */
namespace Pelsara.Implementation.Ads
{
    public class NonSupportedAdProvider : InterstitialAdProvider
    {
        private VoidDelegate interstitialClosed;
        /// <summary>
        /// Subscribers are stored, but nothing here raises the event, since no ad can close.
        /// </summary>
        public override event VoidDelegate OnInterstitialCloseEvent
        {
            add { this.interstitialClosed += value; }
            remove { this.interstitialClosed -= value; }
        }

        public override void Initialize()
        {
        }

        public override void ShowInterstitial()
        {
        }

        public override bool IsInterstitialAvailable()
        {
            return false;
        }

        public override bool CanDisplayInterstitial()
        {
            return false;
        }

        public override void ResetAdShowTime()
        {
        }
    }
}
