/*
 * Wraps the static Chartboost SDK as an interstitial provider that always uses the default
 * location. Initialize creates the SDK, caches an interstitial, turns on auto-caching and routes
 * the SDK's close callback into this instance's close event, so Initialize must run before ads are
 * shown or checked.
 */
namespace Pelsara.Implementation.Ads
{
    using ChartboostSDK;

    public class ChartboostAdProvider : InterstitialAdProvider
    {
        private VoidDelegate interstitialClosed;

        public override event VoidDelegate OnInterstitialCloseEvent
        {
            add { this.interstitialClosed += value; }
            remove { this.interstitialClosed -= value; }
        }

        public ChartboostAdProvider()
        {
        }

        public override void Initialize()
        {
            Chartboost.Create();
            Chartboost.cacheInterstitial(CBLocation.Default);
            // The handler is added on every Initialize call, so calling Initialize twice makes
            // each close raise the event twice.
            Chartboost.didCloseInterstitial += this.ChartboostOnDidCloseInterstitial;
            Chartboost.setAutoCacheAds(true);
        }

        private void ChartboostOnDidCloseInterstitial(CBLocation cbLocation)
        {
            this.DispatchOnInterstitialCloseEvent();
        }

        private void DispatchOnInterstitialCloseEvent()
        {
            // With no subscribers the delegate is null, so the close is dropped.
            if (this.interstitialClosed != null)
            {
                this.interstitialClosed();
            }
        }

        public override void ShowInterstitial()
        {
            Chartboost.showInterstitial(CBLocation.Default);
        }

        public override bool IsInterstitialAvailable()
        {
            return Chartboost.hasInterstitial(CBLocation.Default);
        }

        /// <summary>
        /// With no extra rules, display only needs a cached ad.
        /// </summary>
        public override bool CanDisplayInterstitial()
        {
            return this.IsInterstitialAvailable();
        }

        public override void ResetAdShowTime()
        {
        }
    }
}
