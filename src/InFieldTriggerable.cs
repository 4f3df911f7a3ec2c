/*
 * Component that InFieldTriggerVolume queries to decide whether an entry counts.
 */
using UnityEngine;

public abstract class InFieldTriggerable : MonoBehaviour
{
    public abstract bool IsInField();
}
