using UnityEngine;

/// <summary>
/// Pickup table imported from the balance spreadsheet, one row per pickup type and tier.
/// </summary>
public class PickupsProgressionBalance : ScriptableObject
{
    public PickupsProgressionBalanceData[] dataArray = new PickupsProgressionBalanceData[0];
}
