using Pelsara.Galaga.Data;
using Pelsara.Galaga.Gameplay.PlayerData;
using UnityEngine;

public class Upgradeable
{
    private UpgradeableConfig upgradeableConfig;
    private UpgradeableData upgradeableData;

    public Upgradeable(UpgradeableConfig upgradeableConfig, UpgradeableData upgradeableData)
    {
        this.upgradeableConfig = upgradeableConfig;
        this.upgradeableData = upgradeableData;
    }

    public bool IsMaxedOut()
    {
        var maxLevel = upgradeableConfig.GetMaxLevel();
        var currentLevel = upgradeableData.Level;
        return currentLevel >= maxLevel;
    }

    public int GetMaxLevel()
    {
        return upgradeableConfig.GetMaxLevel();
    }

    /// <summary>
    /// While the bought level is still counting down (time remaining above zero), the previous
    /// level is reported as the current one.
    /// </summary>
    public int GetCurrentLevel()
    {
        if (GetTimeRemaining() > 0)
        {
            return upgradeableData.Level - 1;
        }

        //unlocked upgrade already
        return upgradeableData.Level;
    }

    /// <summary>
    /// Returns the seconds remaining until the bought level is ready
    /// </summary>
    public long GetTimeRemaining()
    {
        // BoughtTime is in UTC DateTime ticks. ForceReady sets it to 0, which makes the elapsed span
        // huge and the remaining time negative.
        var span = new System.TimeSpan(System.DateTime.UtcNow.Ticks - upgradeableData.BoughtTime);

        // Level already counts the bought level, so its entry holds the duration.
        var entry = upgradeableConfig.GetUpgradeableEntryForLevel(upgradeableData.Level);
        // A 5 minute entry bought 90 seconds ago gives 300 - 90 = 210 seconds. After the timer
        // ends the result goes negative rather than stopping at zero.
        var seconds = entry.TimeInMinutes * 60 - (int) span.TotalSeconds;
        return seconds;
    }

    public int GetCost()
    {
        return upgradeableConfig.GetUpgradeableEntryForLevel(GetNextLevel()).Cost;
    }

    private int GetNextLevel()
    {
        // Capped at the max level, so lookups for a maxed upgrade reuse the top entry.
        return Mathf.Min(upgradeableConfig.GetMaxLevel(), upgradeableData.Level + 1);
    }

    public int GetReadyCost()
    {
        return upgradeableConfig.GetUpgradeableEntryForLevel(upgradeableData.Level).Cost;
    }

    public void Buy()
    {
        // The level goes up immediately. GetCurrentLevel hides the new level until the timer runs
        // out.
        upgradeableData.BoughtTime = System.DateTime.UtcNow.Ticks;
        upgradeableData.Level += 1;
    }

    public void ForceReady()
    {
        upgradeableData.BoughtTime = 0;
    }

    public float GetCurrentValue()
    {
        var currentLevel = GetCurrentLevel();
        var entry = upgradeableConfig.GetUpgradeableEntryForLevel(currentLevel);
        return entry.Value;
    }
}
