/*
 * Unity component that registers its CommandHandler-marked methods with the debug console's
 * CommandHandlers in Awake and unregisters them in OnDestroy, so the commands exist only while
 * this object is alive. Each handler takes no arguments and forwards to one method of the static
 * Cheat class. Where the Cheat method needs a value, the handler fixes it itself, as with the slot
 * index or the score amount. The Description strings are the labels for the commands, and some
 * restate Cheat's constants.
 */
using Opencoding.CommandHandlerSystem;
using Pelsara.Galaga.Gameplay.Cheat;
using UnityEngine;
using Cheat = Pelsara.Galaga.Gameplay.Cheat.Cheat;

namespace Pelsara.Galaga.Gameplay
{
	public class DebugConsoleCommands : MonoBehaviour
	{
		/// <summary>
		/// Pairs with OnDestroy so that a destroyed instance does not stay registered with the
		/// console.
		/// </summary>
		private void Awake()
		{
			CommandHandlers.RegisterCommandHandlers(this);
		}
		
		private void OnDestroy()
		{
			CommandHandlers.UnregisterCommandHandlers(this);
		}

		/// <summary>
		/// If publish permissions are missing, the first run only starts a Facebook login; run the
		/// command again once it completes.
		/// </summary>
		[CommandHandler(Description = "Erase Facebook Score")]
		void ClearScore()
		{
			Cheat.Cheat.ClearFacebookScore();
		}
		
		[CommandHandler(Description = "Reset player data")]
		void ResetPlayerData()
		{
			Cheat.Cheat.ResetPlayerData();
		}
		
		[CommandHandler(Description = "Give player invulnerability")]
		void PlayerInvulnerability()
		{
			Cheat.Cheat.MakePlayerInvulnerable();
		}
		
		[CommandHandler(Description = "Give player vulnerability")]
		void PlayerVulnerability()
		{
			Cheat.Cheat.MakePlayerVulnerable();
		}
		
        [CommandHandler(Description = "Give charge for ability")]
		void GiveCharge()
		{
			Cheat.Cheat.GiveAbilityPickup();
		}
		
		[CommandHandler(Description = "Increase shots from cannon")]
		void IncreaseShots()
		{
			Cheat.Cheat.IncreaseShots();
		}
		
		[CommandHandler(Description = "Increase fire rate")]
		void IncreaseFireRate()
		{
			Cheat.Cheat.IncreaseFireRate();
		}
		
		[CommandHandler(Description = "Add 5000 coins")]
		void AddCoins()
		{
			Cheat.Cheat.AddCoins();
		}

		[CommandHandler(Description = "Add 100 warp capsules")]
		void AddWarpCapsules()
		{
			Cheat.Cheat.AddWarpCapsules();
		}
		
		[CommandHandler(Description = "SpeedUp")]
		void SpeedUp()
		{
			Cheat.Cheat.SpeedUp();
		}
		
		/// <summary>
		/// Sets the time scale back to 1, whatever SpeedUp or anything else set before.
		/// </summary>
		[CommandHandler(Description = "SpeedDown")]
		void SpeedDown()
		{
			Cheat.Cheat.SpeedDown();
		}
		
		[CommandHandler(Description = "Purchase all the ships")]
		void PurchaseAllTheShips()
		{
			Cheat.Cheat.PurchaseAllTheShips();
		}
		
		[CommandHandler(Description = "Purchase coin doubler")]
		void PurchaseCoinDoubler()
		{
			Cheat.Cheat.PurchaseCoinDoubler();
		}
		
		[CommandHandler(Description = "Purchase starter [ack")]
		void PurchaseStarterPack()
		{
			Cheat.Cheat.PurchaseStarterPack();
		}
		
		[CommandHandler(Description = "SpawnTwin")]
		void SpawnTwin()
		{
			Cheat.Cheat.SpawnTwin();
		}
		
		[CommandHandler(Description = "GetFreeChestIn10Sec")]
		void GetFreeChestIn10Sec()
		{
			Cheat.Cheat.GetFreeChestIn10Sec();
		}
		
		/// <summary>
		/// Handler names count from 0 and the labels count from 1; the value passed on is the
		/// zero-based index.
		/// </summary>
		[CommandHandler( Description = "Set Active Slot to 1" )]
		void SetActiveSlot0()
		{
            Cheat.Cheat.SetActivePowerup( 0 );
		}

		[CommandHandler( Description = "Set Active Slot to 2" )]
		void SetActiveSlot1()
		{
            Cheat.Cheat.SetActivePowerup( 1 );
		}

		[CommandHandler( Description = "Set Active Slot to 3" )]
		void SetActiveSlot2()
		{
			Cheat.Cheat.SetActivePowerup( 2 );
		}

		[CommandHandler( Description = "Set Active Slot to 4" )]
		void SetActiveSlot3()
		{
			Cheat.Cheat.SetActivePowerup( 3 );
		}

		[CommandHandler( Description = "UnlockAllSectors" )]
		void UnlockAllSectors()
		{
			Cheat.Cheat.UnlockAllSectors();
		}
		
		[CommandHandler( Description = "CompleteMission" )]
		void CompleteMission()
		{
			Cheat.Cheat.CompleteMission();
		}

		/// <summary>
		/// Adds a fixed 1000 points through Cheat.AddScore.
		/// </summary>
		[CommandHandler( Description = "Add1000Score" )]
		void Add1000Score()
		{
			Cheat.Cheat.AddScore( 1000 );
		}
	}
}
