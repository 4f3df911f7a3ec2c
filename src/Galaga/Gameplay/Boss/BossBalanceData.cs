using System;
using UnityEngine;

/// <summary>
/// One boss row: its sector, the tractor beam timing, the health of each hit part, and the burst
/// sequence keys fired by the cannons listed at the same positions.
/// </summary>
[Serializable]
public class BossBalanceData
{
    [SerializeField]
    private string key;
    [SerializeField]
    private int sector;
    [SerializeField]
    private float tractorbeamstart;
    [SerializeField]
    private float tractorbeamduration;
    [SerializeField]
    private int hitpartshp;
    [SerializeField]
    private string burstsequences;
    [SerializeField]
    private string cannonpoint;

    public string Key
    {
        get { return key; }
    }

    public int Sector
    {
        get { return sector; }
    }

    public float Tractorbeamstart
    {
        get { return tractorbeamstart; }
    }

    public float Tractorbeamduration
    {
        get { return tractorbeamduration; }
    }

    public int Hitpartshp
    {
        get { return hitpartshp; }
    }

    public string Burstsequences
    {
        get { return burstsequences; }
    }

    public string Cannonpoint
    {
        get { return cannonpoint; }
    }
}
