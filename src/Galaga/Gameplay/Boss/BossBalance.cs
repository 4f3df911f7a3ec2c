using UnityEngine;

/// <summary>
/// Boss table imported from the balance spreadsheet, one row per sector with a boss.
/// </summary>
public class BossBalance : ScriptableObject
{
    public BossBalanceData[] dataArray = new BossBalanceData[0];
}
