// Stand-in for the Supersonic (ironSource) rewarded video SDK (can't be had here): no video is fetched or played.
// After initRewardedVideo, the video is announced available at the start of the next frame (the game subscribes
// after calling init) and stays available; showing it raises rewarded, then closed, at once. Shown placements are
// kept in Supersonic.Agent.ShownPlacements.
using System;
using System.Collections.Generic;

public class Supersonic
{
    private static Supersonic agent;
    private static bool announcePending;
    private readonly List<string> shownPlacements = new List<string>();

    static Supersonic()
    {
        StandIn.Engine.Resetting += () =>
        {
            agent = null;
            announcePending = false;
        };
        StandIn.Engine.EarlyUpdate += () =>
        {
            if (!announcePending) return;
            announcePending = false;
            SupersonicEvents.RaiseVideoAvailabilityChanged(true);
        };
    }

    private Supersonic() { }

    public static Supersonic Agent => agent ??= new Supersonic();

    public bool IsStarted { get; private set; }
    public bool IsPaused { get; private set; }
    public bool IsRewardedVideoAvailable { get; private set; }
    public IReadOnlyList<string> ShownPlacements => shownPlacements;

    public void start() => IsStarted = true;

    public void reportAppStarted() { }

    public void initRewardedVideo(string appKey, string userId)
    {
        IsRewardedVideoAvailable = true;
        announcePending = true;
    }

    public void showRewardedVideo(string placementName)
    {
        if (!IsRewardedVideoAvailable) return;
        shownPlacements.Add(placementName);
        SupersonicEvents.RaiseRewardedVideoShown(new SupersonicPlacement(placementName));
    }

    /// <summary>
    /// Only IsPaused changes: pausing stops nothing here, and a video shown while paused still
    /// raises its events at once.
    /// </summary>
    public void onPause() => IsPaused = true;

    public void onResume() => IsPaused = false;
}

public class SupersonicConfig
{
    private static SupersonicConfig instance;

    static SupersonicConfig()
    {
        StandIn.Engine.Resetting += () => instance = null;
    }

    private SupersonicConfig() { }

    public static SupersonicConfig Instance => instance ??= new SupersonicConfig();

    public bool ClientSideCallbacks { get; private set; }

    /// <summary>
    /// The flag is only stored: nothing in this stub reads it, so the rewarded and closed events
    /// are raised in the same way whether it is true or false.
    /// </summary>
    public void setClientSideCallbacks(bool status) => ClientSideCallbacks = status;
}

public static class SupersonicEvents
{
    static SupersonicEvents()
    {
        StandIn.Engine.Resetting += () =>
        {
            onVideoAvailabilityChangedEvent = null;
            onRewardedVideoAdRewardedEvent = null;
            onRewardedVideoAdClosedEvent = null;
        };
    }

    public static event Action<bool> onVideoAvailabilityChangedEvent;
    public static event Action<SupersonicPlacement> onRewardedVideoAdRewardedEvent;
    public static event Action onRewardedVideoAdClosedEvent;

    internal static void RaiseVideoAvailabilityChanged(bool available) => onVideoAvailabilityChangedEvent?.Invoke(available);

    internal static void RaiseRewardedVideoShown(SupersonicPlacement placement)
    {
        onRewardedVideoAdRewardedEvent?.Invoke(placement);
        onRewardedVideoAdClosedEvent?.Invoke();
    }
}

public class SupersonicPlacement
{
    public SupersonicPlacement(string placementName)
    {
        PlacementName = placementName;
    }

    public string PlacementName { get; }
}
