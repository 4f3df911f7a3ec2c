using UnityEngine;

/// <summary>
/// Transformation table imported from the balance spreadsheet, one row per sector.
/// </summary>
public class TransformationBalance : ScriptableObject
{
    public TransformationBalanceData[] dataArray = new TransformationBalanceData[0];
}
