using System;
using Pelsara.Galaga.Gameplay.Pickups;
using UnityEngine;

/// <summary>
/// One pickup row: for a pickup type from a tier on, the chance in percent that a dead enemy drops
/// it, the cool down and how many may be in the field together.
/// </summary>
[Serializable]
public class PickupsProgressionBalanceData
{
    [SerializeField]
    private PickUpType pickuptype;
    [SerializeField]
    private int tier;
    [SerializeField]
    private int chanceperdeadenemy;
    [SerializeField]
    private float cooldown;
    [SerializeField]
    private int maxsimultaneous;

    public PickUpType PICKUPTYPE
    {
        get { return pickuptype; }
    }

    public int Tier
    {
        get { return tier; }
    }

    public int Chanceperdeadenemy
    {
        get { return chanceperdeadenemy; }
    }

    public float Cooldown
    {
        get { return cooldown; }
    }

    public int Maxsimultaneous
    {
        get { return maxsimultaneous; }
    }
}
