/*
 * Declares a ScriptableObject asset type that holds no data or behavior.
 */
using UnityEngine;

public class EnemyBaseValueConfig : ScriptableObject
{
}
