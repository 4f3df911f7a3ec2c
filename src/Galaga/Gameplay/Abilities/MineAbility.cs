/*
 * Lays one mine at each location of the configured grid, then ends after a fixed 3 s. Spawning
 * runs in a routine that waits one frame, maps each grid point through the field controller to a
 * world position, and sets each mine's trigger and explosion radius from the config. OnDeactivate
 * does nothing, so the mines stay in play after the ability ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pelsara.Framework.Time;
using Pelsara.Galaga.Data.Ability;
using Pelsara.Galaga.Gameplay.Deployable;
using Pelsara.Galaga.Pooling;
using Pelsara.Framework.Routines;
using DG.Tweening;

namespace Pelsara.Galaga.Gameplay.Abilities
{
    public class MineAbility : BaseAbility<MineSlotConfig>
    {
        private const float MINE_ABILITY_DURATION = 3;

        public override AbilityType AbilityType { get { return AbilityType.Mines; } }
        protected override float Duration { get { return MINE_ABILITY_DURATION; } }
        protected override bool AutoDeactivate { get { return true; } }

        protected override void OnActivate()
        {
            Routine.Start(SpawnMinesEnumerator(), this);
        }

        IEnumerator SpawnMinesEnumerator()
        {
            yield return null;

            var mineGrid = AbilitySlotConfig.mineGrid;

            for (int i = 0; i < mineGrid.locations.Count; i++)
            {
                var worldPosition = gameplayService.Reference.FieldController.GetScreenPosition(mineGrid.locations[i]);
                var mine = SimplePool.SpawnType<GameplayPoolType>(GameplayPoolType.Mine, worldPosition).GetComponent<Mine>();
                // Mines start at zero scale and grow to full size over 0.5 s.
                mine.transform.localScale = Vector3.zero;
                mine.transform.DOScale(Vector3.one, 0.5f);
                mine.SetTriggerRadius(AbilitySlotConfig.triggerRadius);
                mine.SetExplosionRadius(AbilitySlotConfig.explosionRadius);
            }
        }

        protected override void OnDeactivate() {}
    }
}
