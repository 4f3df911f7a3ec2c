using System;
using UnityEngine;

/// <summary>
/// One wave row: its key, its comma separated wave event keys and the delay before each of them.
/// </summary>
[Serializable]
public class WavesBalanceData
{
    [SerializeField]
    private string key;
    [SerializeField]
    private string waves;
    [SerializeField]
    private string intervalbetweenwaves;

    public string Key
    {
        get { return key; }
    }

    public string Waves
    {
        get { return waves; }
    }

    public string Intervalbetweenwaves
    {
        get { return intervalbetweenwaves; }
    }
}
