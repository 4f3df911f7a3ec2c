using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Galaga.Data;
using Pelsara.Galaga.Gameplay.Pickups;
using Pelsara.Galaga.Gameplay.Splines;
using Pelsara.Galaga.StateMachine.Game;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay
{
    /// <summary>
    /// The hyperspace run between stages: the camera's stage transition in, then for each coin
    /// spline entry in turn, its coins are spawned along the spline (placed at this object) over the
    /// entry's duration; once the last coins have flown by or been picked up, the camera's stage
    /// transition out plays and the run completes after it.
    /// </summary>
    public class Hyperspace : GameEvent
    {
        #region Serialized Fields
        [SerializeField]
        private List<CoinSplineEntryConfig> coinSplineEntries = new List<CoinSplineEntryConfig>();
        /// <summary>
        /// Longest wait for the last coins after the final entry, in case one never leaves the field.
        /// </summary>
        [SerializeField]
        private float maxCoinsFlightTime = 5f;
        #endregion

        private ServiceReference<GameStateMachine> gameStateMachine;
        private ServiceReference<CameraController> cameraController;
        private Routine hyperspaceRoutine;

        private void Start()
        {
            gameStateMachine.Reference.GetTransition<ResetGameTransition>().OnStartTransitionEvent += Stop;
        }

        private void OnDestroy()
        {
            if (gameStateMachine.CachedReference != null)
            {
                gameStateMachine.CachedReference.GetTransition<ResetGameTransition>().OnStartTransitionEvent -= Stop;
            }
        }

        protected override void StartGameEvent()
        {
            Stop();
            hyperspaceRoutine = Routine.Start(HyperspaceEnumerator(), this);
        }

        private IEnumerator HyperspaceEnumerator()
        {
            yield return CameraTransition(cameraController.Reference.DoStageTransitionIn);

            PickUpController pickUpController = gameplayController.Reference.PickUpController;
            for (int i = 0; i < coinSplineEntries.Count; i++)
            {
                CoinSplineEntryConfig entry = coinSplineEntries[i];
                Spline spline = gameplayController.Reference.SplineController.GetSpline(transform.position, transform.eulerAngles, entry.CoinSpline);
                if (spline == null || spline.CachedWorldPosition.Length == 0 || entry.AmountOfCoinsSpawned <= 0)
                {
                    continue;
                }

                Vector3[] path = (Vector3[])spline.CachedWorldPosition.Clone();
                float interval = (float)entry.DurationInSeconds / entry.AmountOfCoinsSpawned;
                for (int coin = 0; coin < entry.AmountOfCoinsSpawned; coin++)
                {
                    float along = entry.AmountOfCoinsSpawned > 1 ? (float)coin / (entry.AmountOfCoinsSpawned - 1) : 0f;
                    pickUpController.Spawn(PickUpType.HyperSpaceCoins, GetPointAlong(path, along));
                    yield return new WaitForSeconds(interval);
                }
            }

            float waited = 0f;
            while (pickUpController.GetNumberOfPickupsInTheField(PickUpType.HyperSpaceCoins) > 0 && waited < maxCoinsFlightTime)
            {
                waited += Time.deltaTime;
                yield return null;
            }

            yield return CameraTransition(cameraController.Reference.DoStageTransitionOut);

            hyperspaceRoutine = null;
            Complete();
        }

        /// <summary>
        /// Starts one of the camera's stage transitions and waits until it calls back.
        /// </summary>
        private static IEnumerator CameraTransition(System.Action<System.Action> transition)
        {
            bool done = false;
            transition(() => done = true);
            while (!done)
            {
                yield return null;
            }
        }

        /// <summary>
        /// The point at a share (0 to 1) of the path's segments, straight between its points.
        /// </summary>
        private static Vector3 GetPointAlong(Vector3[] path, float share)
        {
            float position = share * (path.Length - 1);
            int index = Mathf.Min(Mathf.FloorToInt(position), path.Length - 1);
            int next = Mathf.Min(index + 1, path.Length - 1);
            return Vector3.Lerp(path[index], path[next], position - index);
        }

        /// <summary>
        /// Ends the run without completing it, as a game reset does.
        /// </summary>
        private void Stop()
        {
            if (hyperspaceRoutine != null) { hyperspaceRoutine.Stop(); }
            hyperspaceRoutine = null;
        }
    }
}
