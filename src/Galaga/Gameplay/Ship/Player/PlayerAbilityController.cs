/*
 * Runs the player's pickup-driven special ability. A pickup starts a routine that moves the
 * highlighted ability slot forward a random number of times, waiting longer between steps, and
 * then deploys the ability of the slot it lands on to every player ship. Deployment watches the
 * timed ability with the longest duration. When that ability deactivates, the slots are reset and
 * the end event is raised; if no deployed ability is timed, this happens at once. Hyperspace, a
 * new pickup and a game reset stop the selection and clear the slots, while player death only
 * stops the routine. activeSlotIndex is the shared state, and -1 means no slot is highlighted.
 */
using SpawnPool = Pelsara.Galaga.Pooling.SimplePool;
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Framework.Routines;
using Pelsara.Galaga.Data;
using Pelsara.Galaga.Gameplay.Abilities;
using Pelsara.Galaga.StateMachine.Game;
using Pelsara.Galaga.UI.InGame;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Ship.Player
{
    /// <summary>
    /// Needs Player on the same object; Awake reads it and subscribes to its death event.
    /// </summary>
    [RequireComponent(typeof(Player))]
    public class PlayerAbilityController : MonoBehaviour
    {
        /// <summary>
        /// Slots in selection order. The random routine wraps around this array, and
        /// activeSlotIndex also indexes each ship config's AbilityTypes, so both arrays must cover
        /// the same indices.
        /// </summary>
        [SerializeField] private AbilitySlot[] abilitySlots;
        /// <summary>
        /// Handed to each ship on deployment; the ship spawns it under itself and despawns it after
        /// one second.
        /// </summary>
        [SerializeField] private GameObject activateAbilityEffect;
        /// <summary>
        /// Passed to Player.HighlightShips after every activation that gets past the null-slot
        /// check.
        /// </summary>
        [SerializeField] private Color activateAbilityColorHighlight = Color.white;

        // Services
        private ServiceReference<ConfigService> configService = new ServiceReference<ConfigService>();
        private ServiceReference<GameplayController> gameplayService = new ServiceReference<GameplayController>();
        protected ServiceReference<MessageDisplayController> messageDisplayService = new ServiceReference<MessageDisplayController>();
        private ServiceReference<ILocalizationService> localizationService = new ServiceReference<ILocalizationService>();
        private ServiceReference<AbilityUpgradeFactory> abilityUpgradeFactory = new ServiceReference<AbilityUpgradeFactory>();
        private ServiceReference<GameDataController> gameDataController = new ServiceReference<GameDataController>();

        // Fields
        private Player player;
        /// <summary>
        /// Kept so that a new pickup, hyperspace or death can stop the running selection.
        /// </summary>
        private Routine selectSlotRoutine;
        private ServiceReference<GameStateMachine> gameStateMachine = new ServiceReference<GameStateMachine>();
        private ServiceReference<IAudioService> audioService = new ServiceReference<IAudioService>();

        /// <summary>
        /// Index of the highlighted slot; -1 or any out-of-range value means none, because GetSlot
        /// returns null for it.
        /// </summary>
        private int activeSlotIndex = -1;

        /// <summary>
        /// Tint for the activation message shown for the first timed ability.
        /// </summary>
        private Color MESSAGE_COLOR = new Color32(94, 252, 39, 255);

        // Events
        public delegate void AbilitiesActivatedDelegate(int abilitySlot, List<BaseAbility> abilities);
        /// <summary>
        /// Raised after deployment with the slot index and only those abilities that have an
        /// auto-deactivate timer.
        /// </summary>
        public event AbilitiesActivatedDelegate OnAbilitiesActivatedEvent;
        public delegate void VoidDelegate();
        /// <summary>
        /// Raised when the longest timed ability deactivates, or at once when none of the deployed
        /// abilities is timed.
        /// </summary>
        public event VoidDelegate OnAbilitiesEndEvent;

        // Properties
        private AbilitySlot ActiveSlot
        {
            get { return GetSlot(activeSlotIndex); }
        }

        private void Awake()
        {
            // Fetched first because the death subscription below uses it.
            player = GetComponent<Player>();

            gameStateMachine.Reference.GetTransition<ResetGameTransition>().OnStartTransitionEvent += OnRestartGame;

            gameplayService.Reference.PlayStateMachine.GetTransition<StateMachine.Play.ToHyperspacePlayTransition>().OnStartTransitionEvent += OnStartTransitionToHyperspace;
            player.OnPlayerDiedEvent += OnPlayerDied;
        }

        private void OnStartTransitionToHyperspace()
        {
            StopRandomAbilitySelectionRoutine();
        }

        /// <summary>
        /// Stops any running selection and then clears every slot, so no highlight is left on a
        /// slot the routine abandoned.
        /// </summary>
        private void StopRandomAbilitySelectionRoutine()
        {
            if (selectSlotRoutine != null)
                selectSlotRoutine.Stop();

            ResetSlots();
        }

        private void OnRestartGame()
        {
            ResetSlots();
        }

        /// <summary>
        /// Each pickup restarts the roll. The old routine is stopped and the slots are cleared, so
        /// activeSlotIndex is -1 and the next roll always starts at slot 0.
        /// </summary>
        public void AddPickup()
        {
            StopRandomAbilitySelectionRoutine();
            selectSlotRoutine = Routine.Start(RandomSelectSlotRoutine(), this);
        }

        /// <summary>
        /// Moves the highlight one slot at a time and deploys the last slot reached.
        /// </summary>
        private IEnumerator RandomSelectSlotRoutine()
        {
            // The wait after each step grows from 0.05 to 0.25 seconds.
            float[] timeJump = new float[] { 0.05f, 0.05f, 0.05f, 0.05f, 0.1f, 0.1f, 0.2f, 0.2f, 0.2f, 0.2f, 0.25f, 0.25f };

            // Random.Range with ints excludes the upper bound, which gives 8 to 11 steps. Only
            // jumps - 1 waits happen, so intervalCount reaches at most 9 and stays inside the 12
            // entries.
            int jumps = Random.Range(8, timeJump.Length);
            int intervalCount = 0;

            int activeIndex = activeSlotIndex;
            while (jumps > 0)
            {
                // Example with three slots and 8 jumps starting at -1: the indices are
                // 0,1,2,0,1,2,0,1, so slot 1 is deployed after waits totalling 0.6 seconds.
                activeIndex = (activeIndex + 1) % abilitySlots.Length;
                SetActiveSlot(activeIndex);
                jumps--;

                // There is no wait after the final step, so activation follows the last highlight
                // immediately.
                if (jumps > 0)
                    yield return new WaitForSeconds(timeJump[intervalCount]);
                intervalCount++;
            }

            ActivateAbility();
        }

        private void OnPlayerDied()
        {
            // Only stops the routine; unlike the hyperspace path, it does not reset the slots.
            if (selectSlotRoutine != null) selectSlotRoutine.Stop();
        }

        /// <summary>
        /// Deploys the active slot's ability on every player ship and returns the timed ones.
        /// Returns null when no slot is active.
        /// </summary>
        public List<BaseAbility> ActivateAbility()
        {
            if (ActiveSlot == null)
                return null;

            List<BaseAbility> deployedAbilities = new List<BaseAbility>();

            bool firstAbility = true;

            BaseAbility longestDurationAbility = null;
            // MinValue makes the first timed ability the initial longest.
            float longestDuration = float.MinValue;

            for (int i = 0; i < player.PlayerShips.Count; i++)
            {
                var deployedAbility = player.PlayerShips[i].AbilityContainer.DeploySpecialAbility(activeSlotIndex, activateAbilityEffect);

                // Abilities without an auto-deactivate timer are skipped: they are not added to
                // the returned list, cannot become the longest and show no message.
                if (deployedAbility.AutoDeactivateTimer == null)
                    continue;

                // The comparison is strict, so on a tie the earlier ship's ability is kept.
                if (deployedAbility.AutoDeactivateTimer.Duration > longestDuration)
                {
                    longestDuration = deployedAbility.AutoDeactivateTimer.Duration;
                    longestDurationAbility = deployedAbility;
                }

                deployedAbilities.Add(deployedAbility);

                // At most one activation message per deployment, taken from the first timed
                // ability's ship.
                if (firstAbility)
                {
                    ShowAbilityActivationText(player.PlayerShips[i], deployedAbility);
                    firstAbility = false;
                }
            }

            // The whole activation ends with the longest timer. For example, with durations of 5
            // and 8 seconds it ends when the 8-second ability deactivates.
            if (longestDurationAbility != null)
                longestDurationAbility.OnDeactivatedEvent += OnLongestAbilityDeactivated;
            else
                AbilityEnded();

            DispatchAbilitiesActivated(activeSlotIndex, deployedAbilities);
            player.HighlightShips(activateAbilityColorHighlight);

            return deployedAbilities;
        }

        private void ShowAbilityActivationText(PlayerShip playerShip, BaseAbility targetAbility)
        {
            // Looks up the ability upgrade by ship type and ability type to get its localized
            // activation text, shown at this object's position with unit scale.
            var ability = abilityUpgradeFactory.Reference.GetAbility(playerShip.PlayerShipConfig.PlayerShipType, targetAbility.AbilityType);
            var messageDisplay = messageDisplayService.Reference.Show(transform.position, new Vector3(1, 1, 1), MessageType.StraightMessage, 0, new string[] { localizationService.Reference.GetString(ability.AbilityConfig.ActivationText) });
            messageDisplay.ChangeColor(MESSAGE_COLOR);
        }

        private void OnLongestAbilityDeactivated(BaseAbility baseAbility)
        {
            // Unsubscribes first so this runs only once per activation.
            baseAbility.OnDeactivatedEvent -= OnLongestAbilityDeactivated;
            AbilityEnded();
        }

        private void AbilityEnded()
        {
            // Clears the slots before telling listeners that the abilities ended.
            ResetSlots();
            DispatchOnAbilitiesEndEvent();
        }

        private void DispatchOnAbilitiesEndEvent()
        {
            if (OnAbilitiesEndEvent != null)
                OnAbilitiesEndEvent();
        }

        private void DispatchAbilitiesActivated(int slotIndex, List<BaseAbility> activatedAbilities)
        {
            if (OnAbilitiesActivatedEvent != null)
                OnAbilitiesActivatedEvent(slotIndex, activatedAbilities);
        }

        public AbilitySlot GetSlot(int index)
        {
            // Bounds-checked lookup: -1 or any out-of-range index returns null instead of
            // throwing.
            if (index >= 0 && index < abilitySlots.Length)
                return abilitySlots[index];
            return null;
        }

        private void SetActiveSlot(int slot)
        {
            // Turns off the old slot before switching the index, so at most one slot is lit.
            if (ActiveSlot != null)
                ActiveSlot.Activate(false);

            activeSlotIndex = slot;

            if (ActiveSlot != null)
                ActiveSlot.Activate(true);
        }

        /// <summary>
        /// Selects a slot directly and deploys it at once, without the random roll.
        /// </summary>
        public void OverwriteActiveSlot(int targetSlot)
        {
            SetActiveSlot(targetSlot);
            ActivateAbility();
        }

        private void ResetSlots()
        {
            // Clears the active index first, then resets each slot.
            SetActiveSlot(-1);
            for (int i = 0; i < abilitySlots.Length; i++)
            {
                abilitySlots[i].Reset();
            }
        }

        private void OnDestroy()
        {
            // Removes the same three handlers that Awake added, going through CachedReference.
            gameStateMachine.CachedReference.GetTransition<ResetGameTransition>().OnStartTransitionEvent -= OnRestartGame;

            gameplayService.CachedReference.PlayStateMachine.GetTransition<StateMachine.Play.ToHyperspacePlayTransition>().OnStartTransitionEvent -= OnStartTransitionToHyperspace;
            player.OnPlayerDiedEvent -= OnPlayerDied;
        }
    }
}
