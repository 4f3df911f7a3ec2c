using UnityEngine;

/// <summary>
/// Grid table imported from the balance spreadsheet, one row per sector.
/// </summary>
public class GridProgressionBalance : ScriptableObject
{
    public GridProgressionBalanceData[] dataArray = new GridProgressionBalanceData[0];
}
