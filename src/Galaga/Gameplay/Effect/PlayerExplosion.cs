/*
 * Despawns the player's explosion object back to the pool when the game state machine starts a
 * continue or reset transition. On continue it first has each SpawnExplosionOnContinue below it
 * spawn a pooled explosion at its spot, then removes itself; on reset it only removes itself.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Pooling;
using Pelsara.Galaga.StateMachine.Game;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Effect
{
	public class PlayerExplosion : MonoBehaviour
	{
		private ServiceReference<GameStateMachine> gameStateMachine;

		private void Awake()
		{
			// Subscribed once in Awake and removed in OnDestroy, not on enable and disable.
			gameStateMachine.Reference.GetTransition<ContinueGameTransition>().OnStartTransitionEvent += OnContinueGameTransition;
			gameStateMachine.Reference.GetTransition<ResetGameTransition>().OnStartTransitionEvent += OnResetGameTransition;
		}

		private void OnDestroy()
		{
			gameStateMachine.Reference.GetTransition<ContinueGameTransition>().OnStartTransitionEvent -= OnContinueGameTransition;
			gameStateMachine.Reference.GetTransition<ResetGameTransition>().OnStartTransitionEvent -= OnResetGameTransition;
		}

		private void OnContinueGameTransition()
		{
			SpawnExplosionsAndRemove();
		}

		private void OnResetGameTransition()
		{
			Remove();
		}

		private void SpawnExplosionsAndRemove()
		{
			// Without includeInactive only active children are found; the explosions are spawned
			// before Remove returns this object to the pool.
			SpawnExplosionOnContinue[] spawnExplosionOnContinueArray = GetComponentsInChildren<SpawnExplosionOnContinue>();

			foreach (SpawnExplosionOnContinue spawnExplosionOnContinue in spawnExplosionOnContinueArray)
			{
				spawnExplosionOnContinue.SpawnExplosion();
			}
			
			Remove();
		}

		private void Remove()
		{
			SimplePool.Despawn(gameObject);
		}
	}
}
