using UnityEngine;

/// <summary>
/// Achievement table imported from the balance spreadsheet, one row per achievement.
/// </summary>
public class AchievementsBalance : ScriptableObject
{
    public AchievementsBalanceData[] dataArray = new AchievementsBalanceData[0];
}
