/*
 * Waits for the field to settle after a stage, then calls back. First it waits up to 5 seconds for
 * the player's damage triggers to reach zero, logging each remaining trigger if they do not. Then
 * it waits up to 3 seconds while ability, coin and fire-rate pickups remain, flickering them. It
 * then clears the pickups and waits for the player to be alive. An end-game transition that starts
 * meanwhile stops the wait and unsubscribes, so the callback is not called.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Galaga.Gameplay.Damage;
using Pelsara.Galaga.Gameplay.Pickups;
using Pelsara.Galaga.StateMachine.Game;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay
{
    public class StageClearer : MonoBehaviour
    {
        private const float MAX_TIME_TO_WAIT_ON_DAMAGETRIGGERS = 5f;
        private const float MAX_PICK_UP_WAIT_SECONDS_AT_STAGE_END = 3f;
        private const float FLICKER_INTERVAL = 0.2f;

        ServiceReference<GameplayController> gameplayController;
        ServiceReference<GameStateMachine> gameStateMachine;
        Action stageClearedCallback;
        Routine waitForClearedStageRoutine;

        public void ClearStage(Action stageClearedCallback)
        {
            this.stageClearedCallback = stageClearedCallback;
            // Subscribed for the duration of one clear; Stop removes it on both the normal and the
            // end-game path.
            gameStateMachine.Reference.GetTransition<EndGameTransition>().OnStartTransitionEvent += OnEndGameFired;
            WaitForClearedStage();
        }

        private void OnEndGameFired()
        {
            StopWaitingForClearedStage();
            Stop();
        }

        private void StopWaitingForClearedStage()
        {
            if (waitForClearedStageRoutine != null) { waitForClearedStageRoutine.Stop(); }
        }

        private void Stop()
        {
            gameStateMachine.Reference.GetTransition<EndGameTransition>().OnStartTransitionEvent -= OnEndGameFired;
        }

        private void WaitForClearedStage()
        {
            waitForClearedStageRoutine = Routine.Start(WaitForClearedStageEnumerator(), this);
        }

        private IEnumerator WaitForClearedStageEnumerator()
        {
            PickUpType[] pickupTypesToWaitOn = new PickUpType[]
            {
                PickUpType.Ability,
                PickUpType.Coins,
                PickUpType.FireRate,
            };

            float failSafeTime = 0f;
            DamageTriggerController damageTriggerController = gameplayController.Reference.DamageTriggerController;
            // failSafeTime counts frame time only while triggers remain, so the loop ends at zero
            // triggers or after about 5 seconds.
            while (damageTriggerController.GetNumberOfDamageTriggers(DamageableType.Player) != 0 && failSafeTime < MAX_TIME_TO_WAIT_ON_DAMAGETRIGGERS)
            {
                failSafeTime += Time.deltaTime;
                yield return null;
            }

            if (damageTriggerController.GetNumberOfDamageTriggers(DamageableType.Player) != 0)
            {
                Debug.LogError("Some DamageTriggers probably leaked and are still active");

                // The dump walks triggers for all target types, not only the player's.
                foreach (KeyValuePair<DamageableType, List<DamageTrigger>> item in damageTriggerController.DamageTriggersInFieldByTarget)
                {
                    foreach (DamageTrigger damageTrigger in item.Value)
                    {
                        Debug.LogError(damageTrigger.name, damageTrigger);
                    }
                }
            }

            bool pickupsHidden = false;
            float timeInPickUpWait = 0f;
            PickUpController pickUpController = gameplayController.Reference.PickUpController;
            while (pickUpController.GetNumberOfPickupsInTheField(pickupTypesToWaitOn) != 0 && timeInPickUpWait < MAX_PICK_UP_WAIT_SECONDS_AT_STAGE_END)
            {
                timeInPickUpWait += Time.deltaTime;

                // Pickups are hidden during the first 0.2 seconds of each 0.4 second cycle: hidden
                // at 0.1 s, shown at 0.3 s, hidden again at 0.5 s. Hide and Show are called only
                // when the state changes.
                bool arePickupsHidden = ((timeInPickUpWait % (FLICKER_INTERVAL * 2)) < FLICKER_INTERVAL);
                if (arePickupsHidden != pickupsHidden)
                {
                    pickupsHidden = arePickupsHidden;
                    if (pickupsHidden)
                    {
                        pickUpController.HidePickups();
                    }
                    else
                    {
                        pickUpController.ShowPickups();
                    }
                }

                yield return null;
            }

            // Runs whether the loop ended on an empty field or on the 3 second limit, so remaining
            // pickups are removed either way.
            pickUpController.ClearActivePickups();

            while (!gameplayController.Reference.Player.IsAlive) { yield return null; }

            StageCleared();
        }

        private void StageCleared()
        {
            // Unsubscribes before the callback so a later end game does not reach this clearer.
            Stop();

            stageClearedCallback();
        }

    }
}
