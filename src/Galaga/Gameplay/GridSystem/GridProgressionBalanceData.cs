using System;
using UnityEngine;

/// <summary>
/// One grid row: the grid used, how often and how many of its enemies attack, how many may
/// transform, which slots shoot ("1,0,1") and the min and max seconds between shooters ("0.5,1.5").
/// </summary>
[Serializable]
public class GridProgressionBalanceData
{
    [SerializeField]
    private string gridname;
    [SerializeField]
    private int tier;
    [SerializeField]
    private float intervalbetweenattacks;
    [SerializeField]
    private int maxsimultaneosattack;
    [SerializeField]
    private int transformerspergrid;
    [SerializeField]
    private string gridshootposition;
    [SerializeField]
    private string minmaxintervalbetweenshooters;

    public string Gridname
    {
        get { return gridname; }
    }

    public int Tier
    {
        get { return tier; }
    }

    public float IntervalBetweenAttacks
    {
        get { return intervalbetweenattacks; }
    }

    public int Maxsimultaneosattack
    {
        get { return maxsimultaneosattack; }
    }

    public int Transformerspergrid
    {
        get { return transformerspergrid; }
    }

    public string GridShootPosition
    {
        get { return gridshootposition; }
    }

    public string MinMaxIntervalBetweenShooters
    {
        get { return minmaxintervalbetweenshooters; }
    }
}
