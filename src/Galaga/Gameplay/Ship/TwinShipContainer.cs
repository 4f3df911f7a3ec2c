/*
 * Turns an enemy into a carrier of a captive twin ship. On each spawn it parents a pooled twin
 * visual at pickupOffset, shows a friend image and loops help messages with a sound. When the
 * enemy is removed, destruction lets the twin escape, leaving the field despawns it, and any cause
 * stops the help loop. The enemy event is hooked once in OnPool and unhooked in OnDestroy, so it
 * stays live across pool reuse.
 */
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core;
using Pelsara.Framework.Localization;
using Pelsara.Framework.Routines;
using Pelsara.Framework.Time;
using Pelsara.Galaga.Gameplay.Ship.Enemy;
using Pelsara.Galaga.Gameplay.Ship.Player;
using Pelsara.Galaga.Pooling;
using Pelsara.Galaga.UI.InGame;
using System.Collections;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Ship
{
    [RequireComponent(typeof(EnemyShip))]
    public class TwinShipContainer : MonoBehaviour, IOnDespawn, IOnPool, IOnSpawn
    {
        [SerializeField] Vector3 pickupOffset;
        [SerializeField] private AudioContext helpAudio;

        private const string HELP_TEXT_KEY = "HelpText";

        private ServiceReference<GameplayController> gameplayService = default(ServiceReference<GameplayController>);
        private ServiceReference<IAudioService> audioService = default(ServiceReference<IAudioService>);
        private ServiceReference<MessageDisplayController> messageService = default(ServiceReference<MessageDisplayController>);
        private ServiceReference<ConfigService> configService = default(ServiceReference<ConfigService>);
        private ServiceReference<ILocalizationService> localizationService = default(ServiceReference<ILocalizationService>);

        private EnemyShip enemyShip;
        private Routine askForHelpRoutine;
        private TwinShipVisual twinShipVisual;

        public void OnPool()
        {
            enemyShip = GetComponent<EnemyShip>();
            enemyShip.OnShipDestroyedEvent += OnShipDied;
        }

        public void OnSpawn()
        {
            SpawnShip();
            gameplayService.Reference.DisplayRandomFriendImage.DisplayFriend(enemyShip);
            // Stops a loop left over from a previous spawn so that each spawn has exactly one.
            askForHelpRoutine?.Stop();
            askForHelpRoutine = Routine.Start(AskForHelpCoroutine(), this);
        }

        private void OnDestroy()
        {
            enemyShip.OnShipDestroyedEvent -= OnShipDied;
        }

        public void OnDespawn()
        {
            askForHelpRoutine?.Stop();
        }

        private void SpawnShip()
        {
            var shipType = configService.Reference.Config.TwinShipSpawnConfig.GetAndReturnPlayerShipFromBag();
            twinShipVisual = SimplePool.SpawnType(shipType, transform.position).GetComponent<TwinShipVisual>();
            twinShipVisual.gameObject.SetActive(true);
            // Parented so the captive twin travels with the enemy, placed at pickupOffset in local
            // space.
            twinShipVisual.transform.SetParent(transform);
            twinShipVisual.transform.localPosition = pickupOffset;
            twinShipVisual.SetInCaptivity();

        }

        private IEnumerator AskForHelpCoroutine()
        {
            // Runs until despawn or the enemy's removal stops it. Each pass waits 0.2 to 0.6
            // seconds and shows the localized help text at a random uniform scale between 0.8 and
            // 1.4.
            while (true)
            {
                yield return new WaitForSeconds(Random.Range(0.2f, 0.6f));
                float randomSize = Random.Range(0.8f, 1.4f);
                messageService.Reference.Show(transform.position, new Vector3(randomSize, randomSize, randomSize), MessageType.Points, Random.Range(0f, 0.3f), new string[] { localizationService.Reference.GetString(HELP_TEXT_KEY) });
                audioService.Reference.PlaySound(helpAudio);
            }
        }

        private void OnShipDied(EnemyShip enemyShip, Enemy.Enemy.RemoveCause removeCause)
        {
            // Any other remove cause leaves the twin visual as it is; only the help loop is
            // stopped.
            if (removeCause == Enemy.Enemy.RemoveCause.Destroyed)
            {
                twinShipVisual.Escape();
            }
            if (removeCause == Enemy.Enemy.RemoveCause.LeftField)
            {
                twinShipVisual.Stop();
            }
            askForHelpRoutine?.Stop();
            enemyShip.ShowListeners();
        }
    }
}
