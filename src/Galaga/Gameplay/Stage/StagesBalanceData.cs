using System;
using UnityEngine;

/// <summary>
/// One stage row: its name, its type, its comma separated wave keys, the tiers it is excluded from
/// and, for grid stages, the delay before the grid attacks.
/// </summary>
[Serializable]
public class StagesBalanceData
{
    [SerializeField]
    private string name;
    [SerializeField]
    private Pelsara.Galaga.Gameplay.Stage.Stage.Type type;
    [SerializeField]
    private string waves;
    [SerializeField]
    private string exclude;
    [SerializeField]
    private float attackphasestartdelay;

    public string Name
    {
        get { return name; }
    }

    public Pelsara.Galaga.Gameplay.Stage.Stage.Type TYPE
    {
        get { return type; }
    }

    public string Waves
    {
        get { return waves; }
    }

    public string Exclude
    {
        get { return exclude; }
    }

    public float AttackPhaseStartDelay
    {
        get { return attackphasestartdelay; }
    }
}
