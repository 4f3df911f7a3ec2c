// Stand-in for the Chartboost ads SDK (can't be had here): no ad is fetched or shown. An interstitial is available
// once cached; showing it raises didCloseInterstitial at once, and it stays cached only while auto-cache is on.
// Shown interstitials are kept in Chartboost.ShownInterstitials.
using System;
using System.Collections.Generic;

namespace ChartboostSDK
{
    public static class Chartboost
    {
        private static readonly HashSet<string> cached = new HashSet<string>();
        private static readonly List<CBLocation> shown = new List<CBLocation>();

        static Chartboost()
        {
            StandIn.Engine.Resetting += () =>
            {
                cached.Clear();
                shown.Clear();
                IsCreated = false;
                AutoCacheAds = false;
                AppId = null;
                didCloseInterstitial = null;
            };
        }

        public static event Action<CBLocation> didCloseInterstitial;

        public static bool IsCreated { get; private set; }
        public static string AppId { get; private set; }
        public static bool AutoCacheAds { get; private set; }
        public static IReadOnlyList<CBLocation> ShownInterstitials => shown;

        public static void Create() => IsCreated = true;

        public static void CreateWithAppId(string appId, string appSignature)
        {
            IsCreated = true;
            AppId = appId;
        }

        public static void setAutoCacheAds(bool autoCacheAds) => AutoCacheAds = autoCacheAds;

        public static void cacheInterstitial(CBLocation location) => cached.Add(location.ToString());

        public static bool hasInterstitial(CBLocation location) => cached.Contains(location.ToString());

        public static void showInterstitial(CBLocation location)
        {
            if (!hasInterstitial(location)) return;
            if (!AutoCacheAds) cached.Remove(location.ToString());
            shown.Add(location);
            didCloseInterstitial?.Invoke(location);
        }
    }

    public sealed class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation("Default");

        private readonly string name;

        private CBLocation(string name)
        {
            this.name = name;
        }

        public override string ToString() => name;
    }
}
