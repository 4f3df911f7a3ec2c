using UnityEngine;

/// <summary>
/// Stage table imported from the balance spreadsheet, one row per stage.
/// </summary>
public class StagesBalance : ScriptableObject
{
    public StagesBalanceData[] dataArray = new StagesBalanceData[0];
}
