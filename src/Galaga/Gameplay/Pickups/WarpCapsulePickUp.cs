/*
 * Adds one capsule to the in-game warp capsule currency after the base pick-up handling. The
 * InGameWarpCapsulesController service must be available when the pickup is collected.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Metagame.Currency;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Pickups
{
	public class WarpCapsulePickUp : PickUp
	{
		private ServiceReference<InGameWarpCapsulesController> warpCapsulesController	= new ServiceReference<InGameWarpCapsulesController>();

		protected override void PickedUp()
		{
			base.PickedUp();

			warpCapsulesController.Reference.Currency.AddAmount(1);
		}
	}
}
