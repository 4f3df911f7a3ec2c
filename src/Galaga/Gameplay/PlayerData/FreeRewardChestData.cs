/*
 * Tracks the free reward chest: when it was obtained, as local DateTime ticks set on construction
 * and replaceable through ObtainedTime, and how many times it was claimed, counted up by
 * RewardClaimed.
 */
using System;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.PlayerData
{
	public class FreeRewardChestData
	{
		[SerializeField]
		private long obtainedTime;
		[SerializeField]
		private int claimed;

		public FreeRewardChestData()
		{
			obtainedTime = DateTime.Now.Ticks;
		}

		public int Claimed
		{
			get { return claimed; }
		}

		public long ObtainedTime
		{
			get { return obtainedTime; }
			set { obtainedTime = value; }
		}

		public void RewardClaimed()
		{
			++claimed;
		}
	}
}
