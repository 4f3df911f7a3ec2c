/*
 * Decides, when the player destroys an enemy, whether a pickup drops and which one, then spawns it
 * from a pool and tracks each live pickup by type. Awake groups the progression balance rows into
 * per-type tier lists and wires the game and play state transitions, so enemy deaths are only
 * listened to between the intro-complete and end-game transitions. ShouldSpawnPickup tests
 * candidate types against ability state, cooldowns, field limits and chance. SpawnMultiplied then
 * applies the per-enemy and the stacked runtime multipliers before Spawn. Pickup removal events
 * keep pickUpsInField current, and other code reads counts and hides, shows or clears pickups
 * through it.
 */
using System.Collections.Generic;
using System.Linq;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Pooling;
using Pelsara.Galaga.Gameplay.Ship.Enemy;
using Pelsara.Galaga.StateMachine.Game;
using Pelsara.Galaga.StateMachine.Play;
using UnityEngine;


namespace Pelsara.Galaga.Gameplay.Pickups
{
	public class PickUpController : MonoBehaviour
	{
		public delegate void OnPickUpDelegate( PickUp pickup );

		/// <summary>
		/// Forwarded from each spawned pickup's own picked-up event, carrying the pickup the player
		/// collected.
		/// </summary>
		public event OnPickUpDelegate OnPickUpPickedUpEvent;

		[SerializeField]
		private PickupsProgressionBalance pickupsProgressionBalance;
		[SerializeField]
		private List<PickUp> pickups;

		/// <summary>
		/// Prefab per type, used by Spawn as the pool source. It is filled in Awake, where the
		/// first entry for a type wins and later duplicates in pickups are skipped.
		/// </summary>
		private Dictionary<PickUpType, PickUp> pickUpDictionary					= new Dictionary<PickUpType, PickUp>();
		/// <summary>
		/// Live pickups grouped by type. Spawn adds to it and the pickup's removed event takes
		/// entries out, and the counts here enforce maxSimultaneous.
		/// </summary>
		public Dictionary<PickUpType, List<PickUp>> pickUpsInField				= new Dictionary<PickUpType, List<PickUp>>();

		private ServiceReference<GameplayController> gameplayController 		= new ServiceReference<GameplayController>();
		private ServiceReference<GameStateMachine> gameStateMachine				= new ServiceReference<GameStateMachine>();

		/// <summary>
		/// Balance rows grouped by type in dataArray order. GetPickupConfig picks one row per type
		/// by the current sector.
		/// </summary>
		private Dictionary<PickUpType, List<PickupConfig>> pickupsConfiguration;
		private PickupsProgressionBalanceData progressionBalanceData;
		/// <summary>
		/// Absolute Time.time until which a type may not drop again, set when that type is chosen;
		/// a cooldown of 5 chosen at time 12 blocks it until 17.
		/// </summary>
		private Dictionary<PickUpType, float> pickupCooldown					= new Dictionary<PickUpType, float>();

		/// <summary>
		/// Candidate types tried in this order for ordinary enemies; the first one that passes
		/// every check is the one dropped.
		/// </summary>
		private PickUpType[] allowedPickupsWhenEnemyDie							= { PickUpType.Coins, PickUpType.Ability, PickUpType.FireRate, PickUpType.WarpCapsule };
		/// <summary>
		/// Replaces the candidate list for the listed enemy types and also skips the chance roll
		/// for them. An empty list means only the coin magnet can make that enemy drop anything.
		/// </summary>
		private readonly Dictionary<Enemy.Type, List<PickUpType>> overwriteAllowedPickupsByEnemyType
																				= new Dictionary<Enemy.Type, List<PickUpType>>()
		{
			{ Enemy.Type.Maple, new List<PickUpType> { PickUpType.Coins } },
			{ Enemy.Type.SpecialCommander, new List<PickUpType>() }
		};
		/// <summary>
		/// How many times the whole drop is repeated for an enemy type; types missing here repeat
		/// once.
		/// </summary>
		private readonly Dictionary<Enemy.Type, Dictionary<PickUpType, int>> pickUpEnemiesMultiplier
																				= new Dictionary<Enemy.Type, Dictionary<PickUpType, int>>()
		{
			{ Enemy.Type.ScorpionEngineer, new Dictionary<PickUpType, int> {{ PickUpType.Coins, 20 }}},
		};
		/// <summary>
		/// Runtime entries stacked by AddPickupMultiplier; each adds its Amount on top of the base
		/// 1 for its type.
		/// </summary>
		private List<PickupMultiplierReference> pickUpMultiplier				= new List<PickupMultiplierReference>();

		/// <summary>
		/// True while player abilities are active; Ability pickups are not offered then.
		/// </summary>
		private bool usingAbility												= false;
		/// <summary>
		/// When true, a kill that drops nothing under the normal rules still yields coins.
		/// </summary>
		private bool usingMagnetAbility											= false;

		/// <summary>
		/// Builds the config and prefab lookups before subscribing, because Spawn and
		/// ShouldSpawnPickup read them. The referenced services must already be resolvable here.
		/// </summary>
		private void Awake()
		{
			ParsePickupBalanceData();

			for (int i = 0; i < pickups.Count; ++i)
			{

				if (pickUpDictionary.ContainsKey(pickups[i].Type)) continue;

				pickUpDictionary.Add(pickups[i].Type, pickups[i]);
			}

			// The enemy-destroyed handler is attached at intro-complete and detached at end-game,
			// so drops only happen during active play.
			gameStateMachine.Reference.GetTransition<EndGameTransition>().OnStartTransitionEvent += OnStartEndGameTransition;
			gameplayController.Reference.PlayStateMachine.GetTransition<IntroCompletePlayTransition>().OnStartTransitionEvent += OnStartIntroCompletePlayTransition;

			gameplayController.Reference.Player.PlayerAbilityController.OnAbilitiesActivatedEvent += OnAbilityActivated;
			gameplayController.Reference.Player.PlayerAbilityController.OnAbilitiesEndEvent += OnAbilitiesDeactivated;

		}

		private void OnStartEndGameTransition()
		{
			gameplayController.Reference.EnemyManager.EnemyDestroyedByPlayerEvent -= OnShipDestroyed;
		}

		private void OnStartIntroCompletePlayTransition()
		{
			gameplayController.Reference.EnemyManager.EnemyDestroyedByPlayerEvent += OnShipDestroyed;
		}

		private void OnDestroy()
		{
			gameplayController.Reference.PlayStateMachine.GetTransition<IntroCompletePlayTransition>().OnStartTransitionEvent -= OnStartIntroCompletePlayTransition;
		}

		/// <summary>
		/// Only adds rows. A type with no rows gets no key, and GetPickupConfig would then throw on
		/// the indexer for that type.
		/// </summary>
		private void ParsePickupBalanceData()
		{
			pickupsConfiguration = new Dictionary<PickUpType, List<PickupConfig>>();

			for (int i = 0; i < pickupsProgressionBalance.dataArray.Length; ++i)
			{
				PickupsProgressionBalanceData data = pickupsProgressionBalance.dataArray[i];
				
				if (!pickupsConfiguration.ContainsKey(data.PICKUPTYPE))
				{
					pickupsConfiguration.Add(data.PICKUPTYPE, new List<PickupConfig>());
				}

				PickupConfig pickupConfig = new PickupConfig
				{
					chancePerDeadEnemy = data.Chanceperdeadenemy,
					coolDown = data.Cooldown,
					maxSimultaneous = data.Maxsimultaneous,
					tier = data.Tier
				};

				pickupsConfiguration[data.PICKUPTYPE].Add(pickupConfig);
			}
		}

		private void OnAbilityActivated(int abilitySlot, List<Abilities.BaseAbility> abilities)
		{
			usingAbility = true;
		}

		private void OnAbilitiesDeactivated()
		{
			usingAbility = false;
		}

		private void OnShipDestroyed(EnemyShip enemyShip)
		{
			PickUpType targetPickupType;

			if (ShouldSpawnPickup(enemyShip.Type, out targetPickupType))
			{
				SpawnMultiplied(enemyShip.Type, targetPickupType, enemyShip.transform.position);
			}
		}

		/// <summary>
		/// Tries each candidate in order and returns the first that clears the ability, cooldown,
		/// field-limit and chance checks, recording its cooldown. If none passes, it falls back to
		/// coins under the magnet. Every candidate type needs at least one balance row, since
		/// GetPickupConfig is called for each.
		/// </summary>
		private bool ShouldSpawnPickup(Enemy.Type targetEnemyShipType, out PickUpType targetPickupType)
		{
			// Default for the out parameter; it only matters when true is returned.
			targetPickupType = PickUpType.Coins;

			PickUpType[] allowedPickupList = allowedPickupsWhenEnemyDie;
			bool hasOverwriteProbability = false;

			if (overwriteAllowedPickupsByEnemyType.ContainsKey(targetEnemyShipType))
			{
				allowedPickupList = overwriteAllowedPickupsByEnemyType[targetEnemyShipType].ToArray();
				hasOverwriteProbability = true;
			}

			for (int i = 0; i < allowedPickupList.Length; ++i)
			{
				PickUpType pickupType = allowedPickupList[i];

				PickupConfig pickupConfig = GetPickupConfig(pickupType);

				if (pickupType == PickUpType.Ability && usingAbility)
					continue;

				// A cooldown of 0 or less never blocks; otherwise the type is blocked while its
				// stored end time is still in the future.
				if (pickupConfig.coolDown > 0 && pickupCooldown.ContainsKey(pickupType) && pickupCooldown[pickupType] > Time.time)
					continue;

				// -1 means no limit on how many of this type may be on the field.
				if (pickupConfig.maxSimultaneous != -1)
				{
					int numberOfPickupInTheField = GetNumberOfPickupsInTheField(pickupType);

					if (numberOfPickupInTheField >= pickupConfig.maxSimultaneous)
						continue;
				}

				// A zero chance rules the type out, even for enemy types that skip the roll.
				if (pickupConfig.chancePerDeadEnemy == 0)
					continue;

				// With int arguments Random.Range returns 0 to 99, so a chance of 30 passes for 30
				// of the 100 values, a 30% drop.
				float random = Random.Range(0, 100);

                // Types from the overwrite list drop whenever they get this far, whatever the
                // roll.
                if (random < pickupConfig.chancePerDeadEnemy || hasOverwriteProbability)
                {

                    if (!pickupCooldown.ContainsKey(pickupType))
                    {
                        pickupCooldown.Add(pickupType, 0);
                    }

                    pickupCooldown[pickupType] = Time.time + pickupConfig.coolDown;

                    targetPickupType = pickupType;

                    return true;
                }
			}

			if (usingMagnetAbility)
			{
				targetPickupType = PickUpType.Coins;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns the row whose tier equals the current sector. Otherwise it returns the
		/// highest-index row whose tier is below the sector, or the first row if none is below.
		/// With tiers 1, 3 and 5 and sector 4, the tier-3 row is used; with sector 0, the tier-1
		/// row.
		/// </summary>
		private PickupConfig GetPickupConfig(PickUpType pickUpType)
		{
			int last = 0;

			for (int i = 0; i < pickupsConfiguration[pickUpType].Count; i++)
			{
				PickupConfig pickupConfig = pickupsConfiguration[pickUpType][i];

				int currentSector = gameplayController.Reference.SectorController.Sector;

				if (pickupConfig.tier == currentSector)
					return pickupConfig;


				if (pickupConfig.tier < currentSector)
				{
					last = i;
				}
			}

			return pickupsConfiguration[pickUpType][last];
		}

		/// <summary>
		/// Repeats the drop per the enemy multiplier, and each repeat also goes through the runtime
		/// multiplier. Coins from a ScorpionEngineer with one runtime coin entry of 2 spawn 20 × 3
		/// = 60 pickups.
		/// </summary>
		private void SpawnMultiplied(Enemy.Type enemyType, PickUpType pickupType, Vector3 position)
		{
			int pickupMultiplier = 1;
			Dictionary<PickUpType, int> pickupTypeEnemyMultiplier;

			if (pickUpEnemiesMultiplier.TryGetValue(enemyType, out pickupTypeEnemyMultiplier))
				if (!pickupTypeEnemyMultiplier.TryGetValue(pickupType, out pickupMultiplier))
					pickupMultiplier = 1;

			for (int i = 0; i < pickupMultiplier; i++)
			{
				SpawnMultiplied(pickupType, position);
			}
		}

		public void SpawnMultiplied(PickUpType type, Vector3 position)
		{
			int amountToSpawn = GetPickupAmount(type);

			for (int i = 0; i < amountToSpawn; ++i)
			{
				Spawn(type, position);
			}
		}

		/// <summary>
		/// Starts at 1 and adds every matching runtime entry, so two coin entries of 2 and 3 give
		/// 6.
		/// </summary>
		private int GetPickupAmount(PickUpType type)
		{
			int amount = 1;

			for (int i = 0; i < pickUpMultiplier.Count; i++)
			{
				PickupMultiplierReference pickupMultiplierReference = pickUpMultiplier[i];

				if (pickupMultiplierReference.Type != type)
					continue;

				amount += pickupMultiplierReference.Amount;
			}

			return amount;
		}

		/// <summary>
		/// Takes an instance of the registered prefab from the pool, tracks it and listens to it.
		/// The indexer throws if no prefab was registered for the type.
		/// </summary>
		public PickUp Spawn(PickUpType type, Vector3 position)
		{
			GameObject go = SimplePool.Spawn(pickUpDictionary[type].gameObject, position, Quaternion.identity);
			PickUp pickup = go.GetComponent<PickUp>();
			AddPickupToField(pickup);
			// Handlers are attached on every spawn, so they must be detached on removal or a
			// reused pooled object would call them more than once.
			pickup.OnPickUpPickedUpEvent += OnPickUpPickedUp;
			pickup.OnPickUpRemovedEvent += OnPickUpRemoved;

			return pickup;
		}

		private void OnPickUpPickedUp(PickUp pickup)
		{
			DispatchOnPickUpPickedUpEvent(pickup);
		}

		private void DispatchOnPickUpPickedUpEvent(PickUp pickup)
		{
			if (OnPickUpPickedUpEvent != null)
			{
				OnPickUpPickedUpEvent(pickup);
			}
		}

		/// <summary>
		/// Undoes both the subscriptions and the tracking that Spawn set up.
		/// </summary>
		private void OnPickUpRemoved(PickUp pickup)
		{
			pickup.OnPickUpPickedUpEvent -= OnPickUpPickedUp;
			pickup.OnPickUpRemovedEvent -= OnPickUpRemoved;

			RemovePickupFromField(pickup);
		}

		/// <summary>
		/// Copies all live pickups first, so removal, which can run OnPickUpRemoved and edit
		/// pickUpsInField, does not change the lists being iterated.
		/// </summary>
		public void ClearActivePickups()
		{
            List<PickUp> allPickups = new List<PickUp>();

			
			foreach (var kv in pickUpsInField)
			{
				allPickups.AddRange(kv.Value);
			}

			foreach (var pickup in allPickups)
			{
				pickup.Remove();
			}

        }

		/// <summary>
		/// Sums live counts across the given types; a type never spawned counts as 0, and no
		/// arguments give 0.
		/// </summary>
		public int GetNumberOfPickupsInTheField(params PickUpType[] types)
		{
			int numberOfPickup = 0;

			for (int i = 0; i < types.Length; ++i)
			{
				if (pickUpsInField.ContainsKey(types[i]))
				{
					numberOfPickup += pickUpsInField[types[i]].Count;
				}
			}

			return numberOfPickup;
		}

		private void AddPickupToField(PickUp pickUp)
		{
			if (!pickUpsInField.ContainsKey(pickUp.Type))
			{
				pickUpsInField.Add(pickUp.Type, new List<PickUp>());
			}

			pickUpsInField[pickUp.Type].Add(pickUp);
		}

		private void RemovePickupFromField(PickUp pickup)
		{
			// Ignores pickups that are not tracked, so a repeated removal event does no harm.
			if (pickUpsInField.ContainsKey(pickup.Type) && pickUpsInField[pickup.Type].Contains(pickup))
			{
				pickUpsInField[pickup.Type].Remove(pickup);
			}
		}

		public void HidePickups()
		{
			foreach (List<PickUp> pickups in pickUpsInField.Values)
			{
				for (int i = 0; i < pickups.Count; ++i)
				{
					pickups[i].OnFlickerHide();
				}
			}
		}

		public void ShowPickups()
		{
			foreach (List<PickUp> pickups in pickUpsInField.Values)
			{
				for (int i = 0; i < pickups.Count; ++i)
				{
					pickups[i].OnFlickerShow();
				}
			}
		}

		public void AddPickupMultiplier(PickUpType pickUpType, int multiplier)
		{
			pickUpMultiplier.Add(new PickupMultiplierReference { Type = pickUpType, Amount = multiplier });
		}

		/// <summary>
		/// Removes a single entry matching both type and amount, so callers must pass the same
		/// amount they added. With no match, nothing changes.
		/// </summary>
		public void RemovePickupMultiplier(PickUpType pickUpType, int amount)
		{
			for (int i = 0; i < pickUpMultiplier.Count; i++)
			{
				PickupMultiplierReference pickupMultiplierReference = pickUpMultiplier[i];

				if (pickupMultiplierReference.Type != pickUpType || pickupMultiplierReference.Amount != amount)
					continue;

				pickUpMultiplier.Remove(pickupMultiplierReference);

				break;
			}
		}

		public void ToggleCoinMagnet(bool state)
		{
			usingMagnetAbility = state;
		}

		/// <summary>
		/// Value type: List.Remove compares field values and removes the first equal entry, which
		/// is the one the loop found.
		/// </summary>
		private struct PickupMultiplierReference
		{
			public PickUpType Type;
			public int Amount;
		}

	}

}
