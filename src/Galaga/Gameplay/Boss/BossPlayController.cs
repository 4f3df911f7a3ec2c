/*
 * Builds boss configuration from three balance tables and runs the boss gameplay event. Start
 * parses bursts first, then burst sequences that reference bursts by ID, then per-sector boss data
 * that references sequences by key, so the order matters. The boss is introduced when the next
 * sector event is a boss and started when the event starts. It is stopped if the player dies in
 * the boss state and restarted on revive. The event completes once the boss is defeated and gone.
 */
using System.Collections.Generic;
using System.Linq;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Extensions;
using Pelsara.Galaga.Gameplay.Sector;
using Pelsara.Galaga.Gameplay.Ship.Player;
using Pelsara.Galaga.StateMachine.Play;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Boss
{
    /// <summary>
    /// One row of burst balance data copied into plain fields. The constructor does no validation
    /// or conversion.
    /// </summary>
    public class Burst
    {
        public float length;
        public float startRotation;
        public float endRotation;
        public int amountOfShootPoints;
        public float angleBetweenShootPoints;
        public float fireRate;
        public float bulletSpeed;
        public float coolDown;

        public Burst(BurstBalanceData burstBalanceData)
        {
            length = burstBalanceData.Length;
            startRotation = burstBalanceData.Startrotation;
            endRotation = burstBalanceData.Endrotation;
            amountOfShootPoints = burstBalanceData.Amountofshootpoints;
            angleBetweenShootPoints = burstBalanceData.Anglebetweenshootpoints;
            fireRate = burstBalanceData.Firerate;
            bulletSpeed = burstBalanceData.Bulletspeed;
            coolDown = burstBalanceData.Cooldown;
        }
    }

    public class BurstSequence
    {
        public Burst[] burstSequence;
    }

    /// <summary>
    /// Pairs a cannon ID with the burst sequence it fires, one pair per entry in a boss row.
    /// </summary>
    public class CannonBurstSequence
    {
        public string cannonID;
        public BurstSequence burstSequence;
    }

    public class BossPlayController : GameEvent
    {
        [SerializeField] private Boss boss;
        [SerializeField] private BossBalance bossBalance;
        [SerializeField] private BurstSequenceBalance burstSequenceBalance;
        [SerializeField] private BurstBalance burstBalance;

        private ServiceReference<GameplayController> gameplayService = new ServiceReference<GameplayController>();

        public Boss Boss
        {
            get { return boss; }
        }

        private Dictionary<string, Burst> burstByID;
        private Dictionary<string, BurstSequence> burstSequenceByKey;
        /// <summary>
        /// Keyed by sector number. GetBossData reads it only after Start has filled it.
        /// </summary>
        private Dictionary<int, BossData> bossDataPerSector;

        private void Start()
        {
            ParseBurstBalanceData();
            ParseBurstSequenceBalanceData();
            ParseBossBalanceData();
            gameplayService.Reference.Player.OnPlayerRevivedEvent += OnRevive;
            gameplayService.Reference.Player.OnPlayerDiedEvent += OnPlayerDied;
            gameplayService.Reference.SectorController.OnStartNextGameplayEvent += OnStartNextGameplayEvent;
            // Every subscription made here is removed in OnDestroy.
            gameplayService.Reference.PlayStateMachine.GetState<BossPlayState>().OnExitEvent += OnBossPlayStateExit;
        }
        
        
        /// <summary>
        /// Looks up the current sector's data. When the sector is missing, it logs an error and
        /// falls back to the first entry in the dictionary's value order, which needs at least one
        /// boss row.
        /// </summary>
        private BossData GetBossData()
        {
            int sectorNumber = gameplayService.Reference.SectorController.SectorNumber;
            BossData bossData;
            if (bossDataPerSector.TryGetValue(sectorNumber, out bossData) == false)
            {
                var bossDataList = bossDataPerSector.Values.ToList();
                bossData = bossDataList[0];
                Debug.LogError("No boss data found for sector " + sectorNumber + " using " + bossData.sector + " instead");
            }

            return bossData;
        }

        protected override void StartGameEvent()
        {
            StartBossGamePlay();
        }

        private void OnBossPlayStateExit()
        {
            boss.ResetBoss();
        }
        
        private void OnPlayerDied()
        {
            // Reacts only while the boss state is current. Unsubscribing here pairs with the
            // resubscribe in StartBossGamePlay on revive, so each death and revive cycle leaves a
            // single subscription.
            if (gameplayService.Reference.PlayStateMachine.GetState<BossPlayState>().IsCurrentState)
            {
                boss.QuitGameplay();
                boss.OnBossDefeatedAndGoneEvent -= OnBossDefeated;
            }
        }
        
        private void OnRevive()
        {
            if (gameplayService.Reference.PlayStateMachine.GetState<BossPlayState>().IsCurrentState)
            {
                StartBossGamePlay();
            }
        }

        private void StartBossGamePlay()
        {
            // Data is set again from the current sector before each start, so a restart after
            // revive uses that sector's values.
            boss.SetBossData(GetBossData());
            boss.StartGamePlay();
            boss.OnBossDefeatedAndGoneEvent += OnBossDefeated;
        }

        private void OnBossDefeated(Boss boss)
        {
            Complete();
            // Unsubscribes so that a later StartBossGamePlay adds exactly one handler again.
            boss.OnBossDefeatedAndGoneEvent -= OnBossDefeated;
        }

        private void OnStartNextGameplayEvent(GameplayEvent gameplayEvent)
        {
            // Looks one event ahead. When the next event is a boss, the boss gets its data and its
            // introduction now, before StartGameEvent begins it.
            GameplayEvent nextGameplayEvent = gameplayService.Reference.SectorController.GetGameplayEventRelativeToCurrent(1);
            if (nextGameplayEvent == GameplayEvent.Boss)
            {
                boss.SetBossData(GetBossData());
                boss.Introduce();
            }
        }

        private void OnDestroy()
        {
            gameplayService.Reference.Player.OnPlayerRevivedEvent -= OnRevive;
            gameplayService.Reference.Player.OnPlayerDiedEvent -= OnPlayerDied;
            gameplayService.Reference.SectorController.OnStartNextGameplayEvent -= OnStartNextGameplayEvent;
            gameplayService.Reference.PlayStateMachine.GetState<BossPlayState>().OnExitEvent -= OnBossPlayStateExit;
        }

        private void ParseBurstBalanceData()
        {
            burstByID = new Dictionary<string, Burst>();
            for (int i = 0; i < burstBalance.dataArray.Length; i++)
            {
                Burst burst = new Burst(burstBalance.dataArray[i]);
                // Dictionary.Add throws on a duplicate burst key.
                burstByID.Add(burstBalance.dataArray[i].Key, burst);
            }
        }

        private void ParseBurstSequenceBalanceData()
        {
            burstSequenceByKey = new Dictionary<string, BurstSequence>();
            for (int i = 0; i < burstSequenceBalance.dataArray.Length; i++)
            {
                BurstSequence burstSequence = new BurstSequence();
                BurstSequenceBalanceData balanceData = burstSequenceBalance.dataArray[i];
                string[] burstIDs = balanceData.Burstsequence.ConvertGoogleSheetStringToArray();
                burstSequence.burstSequence = new Burst[burstIDs.Length];
                for (int j = 0; j < burstIDs.Length; j++)
                {
                    // An unknown burst ID leaves null in that slot, because TryGetValue sets the
                    // out value to default on failure.
                    burstByID.TryGetValue(burstIDs[j], out burstSequence.burstSequence[j]);
                }
                burstSequenceByKey.Add(balanceData.Key, burstSequence);
            }
        }

        private void ParseBossBalanceData()
        {
            bossDataPerSector = new Dictionary<int, BossData>();
            for (int i = 0; i < bossBalance.dataArray.Length; i++)
            {
                BossBalanceData balanceData = bossBalance.dataArray[i];
                BossData data = new BossData();
                data.key = balanceData.Key;
                data.sector = balanceData.Sector;
                data.tractorBeamStart = balanceData.Tractorbeamstart;
                data.tractorBeamDuration = balanceData.Tractorbeamduration;
                data.hitPartHP = balanceData.Hitpartshp;
                string[] burstSequenceIDs = balanceData.Burstsequences.ConvertGoogleSheetStringToArray();
                // The two lists are paired by position: entry j of Cannonpoint goes with entry j
                // of Burstsequences, so the cannon list needs at least as many entries. An unknown
                // sequence key throws from the dictionary indexer.
                string[] cannonPointIDs = balanceData.Cannonpoint.ConvertGoogleSheetStringToArray();
                data.cannonBurstSequences = new CannonBurstSequence[burstSequenceIDs.Length];
                for (int j = 0; j < data.cannonBurstSequences.Length; j++)
                {
                    data.cannonBurstSequences[j] = new CannonBurstSequence();
                    data.cannonBurstSequences[j].cannonID = cannonPointIDs[j];
                    data.cannonBurstSequences[j].burstSequence = burstSequenceByKey[burstSequenceIDs[j]];
                }

                // A second row for the same sector throws on Add.
                bossDataPerSector.Add(data.sector, data);
            }
        }
    }
}
