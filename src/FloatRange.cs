using System;
using UnityEngine;

/// <summary>
/// A serialized pair of bounds, from min to max.
/// </summary>
[Serializable]
public struct FloatRange
{
    [SerializeField]
    private float min;

    [SerializeField]
    private float max;

    /// <summary>
    /// The value at t between min (t = 0) and max (t = 1); t is clamped to that interval.
    /// </summary>
    public float Lerp(float t)
    {
        return Mathf.Lerp(min, max, t);
    }
}
