using UnityEngine;

/// <summary>
/// Enemy table imported from the balance spreadsheet, one row per enemy type and tier.
/// </summary>
public class EnemyBalance : ScriptableObject
{
    /// <summary>
    /// Rows sorted by tier within each enemy type, which EnemyConfig relies on.
    /// </summary>
    public EnemyBalanceData[] dataArray = new EnemyBalanceData[0];
}
