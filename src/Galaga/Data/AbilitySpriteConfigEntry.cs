/*
 * Serializable record pairing an ability type, which defaults to None, with two sprites and a text
 * string.
 */
using System;
using Pelsara.Galaga.Gameplay.Abilities;
using UnityEngine;

namespace Pelsara.Galaga.Data
{
    [Serializable]
    public class AbilitySpriteConfigEntry
    {
        public Sprite abilitySprite;
        public Sprite abilityButtonSprite;
        public AbilityType abilityType = AbilityType.None;
        public string abilityText = string.Empty;
    }
}
