/*
 * Unity component that owns one Currency and zeroes it whenever the stage event bus raises game
 * start. It subscribes in Start and unsubscribes in OnDestroy, so the bus keeps no handler for a
 * destroyed component.
 */
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.Pickups;
using UnityEngine;
using Pelsara.Framework.Core.ServiceLocator;

namespace Pelsara.Galaga.Metagame.Currency
{
	public class InGameCurrencyController : MonoBehaviour
	{
		private readonly ServiceReference<StageEventBusService> stageServiceReference = new ServiceReference<StageEventBusService>();
		
		private Currency currency = new Currency();

		public Currency Currency 
		{
			get { return currency; }
		}

		private void Start()
		{
			stageServiceReference.Reference.OnGameStartEvent += OnGameStart;
		}

		private void OnDestroy()
		{
			stageServiceReference.Reference.OnGameStartEvent -= OnGameStart;
		}

		void OnGameStart()
		{
			currency.ResetAmount();
		}
		
	}
}
