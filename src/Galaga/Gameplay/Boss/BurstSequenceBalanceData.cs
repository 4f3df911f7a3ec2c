using System;
using UnityEngine;

/// <summary>
/// One burst sequence row: its key and the burst keys it plays in a loop.
/// </summary>
[Serializable]
public class BurstSequenceBalanceData
{
    [SerializeField]
    private string key;
    [SerializeField]
    private string burstsequence;

    public string Key
    {
        get { return key; }
    }

    public string Burstsequence
    {
        get { return burstsequence; }
    }
}
