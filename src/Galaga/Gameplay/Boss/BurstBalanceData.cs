using System;
using UnityEngine;

/// <summary>
/// One burst row: how long it fires, the sweep of the cannon's rotation, its shoot points, fire
/// rate, bullet speed and the cool down after it.
/// </summary>
[Serializable]
public class BurstBalanceData
{
    [SerializeField]
    private string key;
    [SerializeField]
    private float length;
    [SerializeField]
    private float startrotation;
    [SerializeField]
    private float endrotation;
    [SerializeField]
    private int amountofshootpoints;
    [SerializeField]
    private float anglebetweenshootpoints;
    [SerializeField]
    private float firerate;
    [SerializeField]
    private float bulletspeed;
    [SerializeField]
    private float cooldown;

    public string Key
    {
        get { return key; }
    }

    public float Length
    {
        get { return length; }
    }

    public float Startrotation
    {
        get { return startrotation; }
    }

    public float Endrotation
    {
        get { return endrotation; }
    }

    public int Amountofshootpoints
    {
        get { return amountofshootpoints; }
    }

    public float Anglebetweenshootpoints
    {
        get { return anglebetweenshootpoints; }
    }

    public float Firerate
    {
        get { return firerate; }
    }

    public float Bulletspeed
    {
        get { return bulletspeed; }
    }

    public float Cooldown
    {
        get { return cooldown; }
    }
}
