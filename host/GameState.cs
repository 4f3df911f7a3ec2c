using System.Linq;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.Abilities;
using Pelsara.Galaga.Gameplay.Pickups;
using Pelsara.Galaga.Gameplay.PlayerData;
using Pelsara.Galaga.Gameplay.Score;
using Pelsara.Galaga.Metagame.Currency;
using Pelsara.Galaga.StateMachine.Game;
using UnityEngine;

namespace Host
{
    /// <summary>The `state` command: the game's own objects, read through the services they register.</summary>
    public static class GameState
    {
        /// <summary>
        /// Returns one line per item, joined with the platform's newline, or the single line "game:
        /// not started".
        /// </summary>
        public static string Describe()
        {
            ServiceLocator locator = ServiceLocator.Instance;
            var gameStates = locator.GetService<GameStateMachine>();
            var gameplay = locator.GetService<GameplayController>();
            // Both services register only once the game is up; until then nothing below can be
            // read, so this is the only early exit.
            if (gameStates == null || gameplay == null)
            {
                return "game: not started";
            }

            var saveData = locator.GetService<IPlayerSaveDataService>().GetPlayerSaveData();
            var player = gameplay.Player;
            return string.Join(System.Environment.NewLine,
                "game: " + Name(gameStates.CurrentState) + ", play: " + Name(gameplay.PlayStateMachine.CurrentState),
                "sector: " + gameplay.SectorController.Sector + ", stage: " + (gameplay.StageFlow.CurrentStageConfig == null ? "-" : gameplay.StageFlow.CurrentStageConfig.Balance.Name),
                "score: " + locator.GetService<ScoreController>().Score
                + ", run coins: " + locator.GetService<InGameCoinsController>().Currency.Amount
                + ", run capsules: " + locator.GetService<InGameWarpCapsulesController>().Currency.Amount,
                "wallet: " + saveData.Coins.Amount + " coins, " + saveData.WarpCapsules.Amount + " capsules",
                "ships: " + (player.IsAlive ? string.Join(", ", player.PlayerShips.Select(s => s.PlayerShipConfig.PlayerShipType)) : "none (dead)"),
                "enemies: " + gameplay.EnemyManager.AliveEnemiesCount,
                "pickups: " + string.Join(", ", Object.FindObjectsOfType<PickUp>().Select(p => p.Type)),
                "abilities: " + string.Join(", ", Object.FindObjectsOfType<BaseAbility>().Select(a => a.AbilityType)));
        }

        /// <summary>
        /// A null state shows as "-"; otherwise the state's class name, without namespace.
        /// </summary>
        private static string Name(object state)
        {
            return state == null ? "-" : state.GetType().Name;
        }
    }
}
