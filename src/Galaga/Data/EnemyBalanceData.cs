using Pelsara.Galaga.Gameplay.Ship.Enemy;
using UnityEngine;

/// <summary>
/// One row of the enemy balance sheet: an enemy type's values from its tier (the first sector it
/// applies to) on. Multipliers are 1 for the base values; chances run from 0 to 1.
/// </summary>
[System.Serializable]
public class EnemyBalanceData
{
    [SerializeField] private Enemy.Type enemyType;
    [SerializeField] private int tier;
    [SerializeField] private int score;
    [SerializeField] private float speedMultiplier = 1f;
    [SerializeField] private float bulletSpeedMultiplier = 1f;
    /// <summary>
    /// Half-angle in degrees of the cone an enemy's aimed shot may stray within.
    /// </summary>
    [SerializeField] private float shootInaccuracy;
    [SerializeField] private float shootChance;
    [SerializeField] private float diveChance;

    public Enemy.Type EnemyType { get { return enemyType; } }

    public int Tier { get { return tier; } }

    public int Score { get { return score; } }

    public float SpeedMultiplier { get { return speedMultiplier; } }

    public float BulletSpeedMultiplier { get { return bulletSpeedMultiplier; } }

    public float ShootInaccuracy { get { return shootInaccuracy; } }

    public float ShootChance { get { return shootChance; } }

    public float DiveChance { get { return diveChance; } }
}
