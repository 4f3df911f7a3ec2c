/*
 * Pass-through IDataEncryptor that returns strings unchanged in both directions.
 */
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.PlayerData
{
	public class NoDataEncryptor : IDataEncryptor
	{
		public NoDataEncryptor(){}

		public string EncryptString(string unEncryptedData)
		{
			return unEncryptedData;
		}

		public string DecryptString(string encryptedData)
		{
			return encryptedData;
		}
	}
}
