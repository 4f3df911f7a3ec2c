using System;
using Pelsara.Galaga.Data;
using UnityEngine;

/// <summary>
/// One wave event row: the spline and start position of the group, its comma separated enemy types,
/// the seconds between spawns and the mirroring of the spline.
/// </summary>
[Serializable]
public class WaveEventBalanceData
{
    [SerializeField]
    private string key;
    [SerializeField]
    private WaveEventConfig.Type wavetype;
    [SerializeField]
    private string spline;
    [SerializeField]
    private string enemiestype;
    [SerializeField]
    private float spawinterval;
    [SerializeField]
    private bool flipx;
    [SerializeField]
    private bool flipy;
    /// <summary>
    /// The column's own name is lower case, so the field is read directly.
    /// </summary>
    public string position;

    public string Key
    {
        get { return key; }
    }

    public WaveEventConfig.Type WAVETYPE
    {
        get { return wavetype; }
    }

    public string Spline
    {
        get { return spline; }
    }

    public string Enemiestype
    {
        get { return enemiestype; }
    }

    public float Spawinterval
    {
        get { return spawinterval; }
    }

    public bool Flipx
    {
        get { return flipx; }
    }

    public bool Flipy
    {
        get { return flipy; }
    }
}
