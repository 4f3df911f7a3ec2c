using UnityEngine;

/// <summary>
/// Burst table imported from the balance spreadsheet.
/// </summary>
public class BurstBalance : ScriptableObject
{
    public BurstBalanceData[] dataArray = new BurstBalanceData[0];
}
