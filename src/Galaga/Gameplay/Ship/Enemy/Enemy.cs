/*
 * Groups the enemy kind enum and the cause enum that tells kills apart from ships leaving the
 * field.
 */
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Ship.Enemy
{
	public class Enemy
	{
		public enum RemoveCause
		{
			Destroyed,
			LeftField
		}

		public enum Type
		{
			Bee				 = 1,
			Butterfly		 = 2,
			Commander		 = 3,
			Scorpion		 = 4,
			Stingray		 = 5,
			Alien			 = 6,
			Maple			 = 7,
			Dragonfly		 = 8,
			SpecialCommander = 9,
			ScorpionEngineer = 10,
		}
	}
}
