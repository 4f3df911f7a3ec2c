using System;
using Pelsara.Galaga.Gameplay.Pickups;
using Pelsara.Galaga.Gameplay.Ship.Enemy;
using Pelsara.Implementation.Achievements;
using UnityEngine;

/// <summary>
/// One achievement row: what is counted (ENEMYTYPE for kills, PICKUPTYPE for pickups), the
/// Amount that completes it, and its id on each store platform.
/// </summary>
[Serializable]
public class AchievementsBalanceData
{
    [SerializeField]
    private AchievementType achievementtype;
    [SerializeField]
    private Enemy.Type enemytype;
    [SerializeField]
    private PickUpType pickuptype;
    /// <summary>
    /// Divides the progress, so it must be above 0.
    /// </summary>
    [SerializeField]
    private int amount = 1;
    [SerializeField]
    private string androidid = string.Empty;
    [SerializeField]
    private string iosid = string.Empty;

    public AchievementType ACHIEVEMENTTYPE
    {
        get { return achievementtype; }
    }

    public Enemy.Type ENEMYTYPE
    {
        get { return enemytype; }
    }

    public PickUpType PICKUPTYPE
    {
        get { return pickuptype; }
    }

    public int Amount
    {
        get { return amount; }
    }

    /// <summary>
    /// The iOS id on iOS builds, the Android (Google Play) id otherwise.
    /// </summary>
    public string GetPlatformID()
    {
#if UNITY_IOS
        return iosid;
#else
        return androidid;
#endif
    }

    public override string ToString()
    {
        return string.Format("{0} {1} ({2})", achievementtype, amount, GetPlatformID());
    }
}
