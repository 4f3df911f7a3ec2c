using UnityEngine;

/// <summary>
/// Wave table imported from the balance spreadsheet, one row per wave.
/// </summary>
public class WavesBalance : ScriptableObject
{
    public WavesBalanceData[] dataArray = new WavesBalanceData[0];
}
