/*
 * Defines the contract each interstitial provider fills: setup, showing, availability and
 * eligibility checks, a reset of ad timing and a close event.
 */
namespace Pelsara.Implementation.Ads
{
    public abstract class InterstitialAdProvider
    {
        public delegate void VoidDelegate();

        public abstract event VoidDelegate OnInterstitialCloseEvent;

        public abstract void Initialize();

        public abstract void ShowInterstitial();

        public abstract bool IsInterstitialAvailable();

        public abstract bool CanDisplayInterstitial();

        public abstract void ResetAdShowTime();
    }
}
