/*
 * Keeps, for each DamageableType, the list of damage triggers in the field that target it, so
 * callers can count or clear them. A trigger with several targets sits in several lists. Adding
 * also subscribes to the trigger's removed event; when that fires, the handler unsubscribes and
 * takes the trigger out of every list for its targets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Damage
{
    public class DamageTriggerController
    {
        private Dictionary<DamageableType, List<DamageTrigger>> damageTriggersInFieldByTarget = new Dictionary<DamageableType, List<DamageTrigger>>();


        public Dictionary<DamageableType, List<DamageTrigger>> DamageTriggersInFieldByTarget
        {
            get { return damageTriggersInFieldByTarget; }
        }

        public int GetNumberOfDamageTriggers(DamageableType target)
        {
            // A type never registered counts as zero instead of throwing.
            if(damageTriggersInFieldByTarget.ContainsKey(target))
            {
                return damageTriggersInFieldByTarget[target].Count;
            }

            return 0;
        }


        public void AddDamageTriggerToField(DamageTrigger damageTrigger)
        {
            for (int i = 0; i < damageTrigger.Targets.Count; i++)
            {
                DamageableType target = damageTrigger.Targets[i];
                if (!damageTriggersInFieldByTarget.ContainsKey(target))
                {
                    damageTriggersInFieldByTarget.Add(target, new List<DamageTrigger>());
                }
                // Adding the same trigger twice stores it twice in each list.
                damageTriggersInFieldByTarget[target].Add(damageTrigger);
            }

            damageTrigger.OnDamageTriggerRemovedEvent += OnDamageTriggerRemoved;
        }

        private void OnDamageTriggerRemoved(DamageTrigger damageTrigger)
        {
            damageTrigger.OnDamageTriggerRemovedEvent -= OnDamageTriggerRemoved;
            RemoveDamageTriggerFromField(damageTrigger);
        }

        private void RemoveDamageTriggerFromField(DamageTrigger damageTrigger)
        {
            for (int i = 0; i < damageTrigger.Targets.Count; i++)
            {
                DamageableType target = damageTrigger.Targets[i];
                // Checks presence first, so a list without the trigger is skipped; List.Remove
                // drops only the first copy.
                if (damageTriggersInFieldByTarget.ContainsKey(target) &&
                    damageTriggersInFieldByTarget[target].Contains(damageTrigger))
                {
                    damageTriggersInFieldByTarget[target].Remove(damageTrigger);
                }
            }
        }

        public void ClearActiveDamageTrigger()
        {
            // Triggers are copied out first because each Remove raises the removed event, which
            // edits the lists being walked; a trigger with several targets is copied more than
            // once.
            List<DamageTrigger> allDamageTriggerInTheField = new List<DamageTrigger>();

            foreach( KeyValuePair<DamageableType, List<DamageTrigger>> subList in damageTriggersInFieldByTarget)
            {
                allDamageTriggerInTheField.AddRange(subList.Value);
            }

            for (int i = 0; i < allDamageTriggerInTheField.Count; i++)
            {
                // Destroyed Unity objects compare equal to null and are skipped.
                if (allDamageTriggerInTheField[i] == null)
                {
                    continue;
                }
                allDamageTriggerInTheField[i].Remove();
            }
        }
    }
}
