/*
 * Serializable counter for one currency. It supports add, remove, reset and a balance check, and
 * each change raises OnCurrencyChanged with the new amount. RemoveAmount does not check the
 * balance, and it also grows a running spent total that ResetAmount leaves as it is.
 */
using System;
using Pelsara.Galaga.Data;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.Pickups;
using Pelsara.Framework.Core.ServiceLocator;

namespace Pelsara.Galaga.Metagame.Currency
{
	[Serializable]
	public class Currency {
		public delegate void CurrencyChangedDelegate(int newAmount);
		public event CurrencyChangedDelegate OnCurrencyChanged;

		[UnityEngine.SerializeField]
		private int amount = 0;
		/// <summary>
		/// Not marked SerializeField, so unlike amount it is not kept by Unity serialization.
		/// </summary>
		private int spent = 0;

		public int Spent
		{
			get { return spent;}
		}

		public int Amount 
		{
			get { return amount; }
		}
		
		private void DispatchCurrencyChanged()
		{
			if (OnCurrencyChanged != null)
			{
				OnCurrencyChanged(amount);
			}
		}

		public void ResetAmount()
		{
			amount = 0;
			DispatchCurrencyChanged();
		}

		public bool HasAmount(int amount)
		{
			return this.amount >= amount;
		}

		public void AddAmount(int amount)
		{
		    ChangeAmountBy(amount);
		}

		public void RemoveAmount(int amount)
		{
			spent += amount;
		    ChangeAmountBy(-amount);
		}

		private void ChangeAmountBy(int amount)
		{
			this.amount += amount;
			DispatchCurrencyChanged();
		}
	}
}
