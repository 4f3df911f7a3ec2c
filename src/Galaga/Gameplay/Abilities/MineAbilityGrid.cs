/*
 * Serialized list of 2D field points; MineAbility spawns one mine per entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Abilities
{
    [Serializable]
    public class MineAbilityGrid
    {
        [SerializeField]
        public List<Vector2> locations;
    }
}
