using UnityEngine;

/// <summary>
/// Burst sequence table imported from the balance spreadsheet.
/// </summary>
public class BurstSequenceBalance : ScriptableObject
{
    public BurstSequenceBalanceData[] dataArray = new BurstSequenceBalanceData[0];
}
