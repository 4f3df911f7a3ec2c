/*
 * Unity component that exposes the Config asset assigned in the inspector through a read-only
 * property.
 */
using Pelsara.Galaga.Data;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay
{
	public class ConfigService : MonoBehaviour
	{
		[SerializeField]
		private Config config;
		
		public Config Config
		{
			get
			{
				return config;
			}
		}
	}
}
