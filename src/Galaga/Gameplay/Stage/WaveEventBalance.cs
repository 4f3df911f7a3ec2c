using UnityEngine;

/// <summary>
/// Wave event table imported from the balance spreadsheet, one row per wave event.
/// </summary>
public class WaveEventBalance : ScriptableObject
{
    public WaveEventBalanceData[] dataArray = new WaveEventBalanceData[0];
}
