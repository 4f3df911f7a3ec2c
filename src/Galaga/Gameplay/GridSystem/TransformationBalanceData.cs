using System;
using Pelsara.Galaga.Gameplay.Ship.Enemy;
using UnityEngine;

/// <summary>
/// One transformation row: how many enemies of which type a transforming diver splits into.
/// </summary>
[Serializable]
public class TransformationBalanceData
{
    [SerializeField]
    private int quantity;
    [SerializeField]
    private Enemy.Type enemytype;

    public int Quantity
    {
        get { return quantity; }
    }

    public Enemy.Type Enemytype
    {
        get { return enemytype; }
    }
}
