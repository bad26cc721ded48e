/*
 * Encrypts and decrypts strings with DES in ECB mode with PKCS7 padding, using one eight-letter
 * key that the static constructor creates once and keeps in PlayerPrefs. Encrypt turns UTF-8 text
 * into Base64 ciphertext and Decrypt reverses it. The two only agree while the stored key stays
 * the same: a newly generated key cannot read older ciphertext back.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using UnityEngine;

namespace Alpha
{
	public static class APCryptography
	{
		private static string key;

		/// <summary>
		/// Runs before the first Encrypt or Decrypt call, so both methods see the same key.
		/// </summary>
		static APCryptography()
		{
			if (PlayerPrefs.HasKey("ALPHA_KEY"))
			{
				key = PlayerPrefs.GetString("ALPHA_KEY");
			}
			else
			{
				byte[] keyBytes = new byte[8];
				RandomNumberGenerator random = RandomNumberGenerator.Create();
				random.GetBytes(keyBytes);
				for (int i = 0; i < keyBytes.Length; i++)
				{
					// Maps each random byte to a lowercase letter, so the ASCII key is exactly the
					// eight bytes DES needs; for example, 200 % 26 = 18 gives 's'.
					keyBytes[i] = (byte)('a' + keyBytes[i] % 26);
				}
				key = Encoding.ASCII.GetString(keyBytes);
				PlayerPrefs.SetString("ALPHA_KEY", key);
				PlayerPrefs.Save();
			}
		}

		public static string Encrypt(string text)
		{
			DESCryptoServiceProvider des = new DESCryptoServiceProvider();
			des.Mode = CipherMode.ECB;
			des.Padding = PaddingMode.PKCS7;
			des.Key = Encoding.ASCII.GetBytes(key);
			using (MemoryStream memoryStream = new MemoryStream())
			{
				using (CryptoStream cryptoStream = new CryptoStream(memoryStream, des.CreateEncryptor(), CryptoStreamMode.Write))
				{
					byte[] bytes = Encoding.UTF8.GetBytes(text);
					cryptoStream.Write(bytes, 0, bytes.Length);
					cryptoStream.FlushFinalBlock();
					return Convert.ToBase64String(memoryStream.ToArray());
				}
			}
		}

		public static string Decrypt(string encrypted)
		{
			DESCryptoServiceProvider des = new DESCryptoServiceProvider();
			des.Mode = CipherMode.ECB;
			des.Padding = PaddingMode.PKCS7;
			des.Key = Encoding.ASCII.GetBytes(key);
			using (MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(encrypted)))
			{
				using (CryptoStream cryptoStream = new CryptoStream(memoryStream, des.CreateDecryptor(), CryptoStreamMode.Read))
				{
					using (StreamReader streamReader = new StreamReader(cryptoStream, Encoding.UTF8))
					{
						return streamReader.ReadToEnd();
					}
				}
			}
		}
	}
}
