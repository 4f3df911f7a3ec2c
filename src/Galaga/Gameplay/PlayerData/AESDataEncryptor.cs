/*
 * Encrypts and decrypts strings with Rijndael in CBC mode, carrying cipher text as Base64. The
 * 256-bit key is derived on each call from the pass phrase and a fixed salt with
 * Rfc2898DeriveBytes. Decryption therefore only recovers text encrypted under the same pass
 * phrase, salt and initialization vector.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.PlayerData
{
	public class AESDataEncryptor : IDataEncryptor
	{
		/// <summary>
		/// Its 16 characters become the 16-byte IV that matches Rijndael's default 128-bit block.
		/// </summary>
		private const string	initVector			= "dhmm5gs77jhbcnq3";
		/// <summary>
		/// In bits; divided by 8 to take 32 key bytes.
		/// </summary>
		private const int		keysize				= 256;

		private string			passPhrase;
		private byte[]			salt				= { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08 };

		public AESDataEncryptor(string passPhrase)
		{
			this.passPhrase								= passPhrase;
		}

		/// <summary>
		/// Default PKCS7 padding fills whole 16-byte blocks, so 20 bytes of UTF-8 become 32 cipher
		/// bytes and 44 Base64 characters.
		/// </summary>
		public string EncryptString(string unEncryptedData)
		{
			byte[] initVectorBytes						= Encoding.UTF8.GetBytes(initVector);
			byte[] unEncryptedDataBytes					= Encoding.UTF8.GetBytes(unEncryptedData);

			Rfc2898DeriveBytes derivedPassword			= new Rfc2898DeriveBytes(passPhrase, salt);
			byte[] keyBytes								= derivedPassword.GetBytes(keysize / 8);

			RijndaelManaged symmetricKey				= new RijndaelManaged();
			symmetricKey.Mode							= CipherMode.CBC;

			ICryptoTransform encryptor					= symmetricKey.CreateEncryptor(keyBytes, initVectorBytes);

			MemoryStream memoryStream					= new MemoryStream();
			CryptoStream cryptoStream					= new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);

			cryptoStream.Write(unEncryptedDataBytes, 0, unEncryptedDataBytes.Length);

			// Writes the final padded block; without it the last partial block would be missing
			// from the output.
			cryptoStream.FlushFinalBlock();

			byte[] cipherBytes							= memoryStream.ToArray();

			memoryStream.Close();
			cryptoStream.Close();

			return Convert.ToBase64String(cipherBytes);
		}

		public string DecryptString(string encryptedData)
		{
			byte[] initVectorBytes						= Encoding.ASCII.GetBytes(initVector);

			// Convert.FromBase64String throws FormatException when the input is not valid Base64.
			byte[] cipherBytes							= Convert.FromBase64String(encryptedData);

			Rfc2898DeriveBytes derivedPassword			= new Rfc2898DeriveBytes(passPhrase, salt);
			byte[] keyBytes								= derivedPassword.GetBytes(keysize / 8);

			RijndaelManaged symmetricKey				= new RijndaelManaged();
			symmetricKey.Mode							= CipherMode.CBC;

			ICryptoTransform decryptor					= symmetricKey.CreateDecryptor(keyBytes, initVectorBytes);

			MemoryStream memoryStream					= new MemoryStream(cipherBytes);
			CryptoStream cryptoStream					= new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);

			// Cipher text is never shorter than the plain text, so this buffer always fits the
			// result.
			byte[] unEncryptedDataBytes					= new byte[cipherBytes.Length];

			// Reads until the buffer is full or the stream ends, without throwing. The count
			// excludes the padding, so only real bytes are decoded.
			int unEncryptedByteCount					= cryptoStream.ReadAtLeast(unEncryptedDataBytes, unEncryptedDataBytes.Length, false);

			memoryStream.Close();
			cryptoStream.Close();

			return Encoding.UTF8.GetString(unEncryptedDataBytes, 0, unEncryptedByteCount);
		}

	}

}
