using UnityEngine;

/// <summary>
/// Balance sheet of the enemies: one row per enemy type and tier.
/// </summary>
[CreateAssetMenu(fileName = "EnemyBalance", menuName = "ScriptableObject/Galaga/Balance/EnemyBalance")]
public class EnemyBalance : ScriptableObject
{
    /// <summary>
    /// Rows sorted by tier within each enemy type, which EnemyConfig relies on.
    /// </summary>
    public EnemyBalanceData[] dataArray = new EnemyBalanceData[0];
}
