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

		static APCryptography()
		{
			if (PlayerPrefs.HasKey("ALPHA_KEY"))
			{
				APCryptography.key = PlayerPrefs.GetString("ALPHA_KEY");
			}
			else
			{
				byte[] array = new byte[8];
				RandomNumberGenerator randomNumberGenerator = RandomNumberGenerator.Create();
				randomNumberGenerator.GetBytes(array);
				for (int i = 0; i < array.Length; i++)
				{
					array[i] = (byte)(97 + array[i] % 26);
				}
				APCryptography.key = Encoding.ASCII.GetString(array);
				PlayerPrefs.SetString("ALPHA_KEY", APCryptography.key);
				PlayerPrefs.Save();
			}
		}

		public static string Encrypt(string text)
		{
			DESCryptoServiceProvider dESCryptoServiceProvider = new DESCryptoServiceProvider();
			dESCryptoServiceProvider.Mode = CipherMode.ECB;
			dESCryptoServiceProvider.Padding = PaddingMode.PKCS7;
			dESCryptoServiceProvider.Key = Encoding.ASCII.GetBytes(APCryptography.key);
			string result;
			using (MemoryStream memoryStream = new MemoryStream())
			{
				using (CryptoStream cryptoStream = new CryptoStream(memoryStream, dESCryptoServiceProvider.CreateEncryptor(), CryptoStreamMode.Write))
				{
					byte[] bytes = Encoding.UTF8.GetBytes(text);
					cryptoStream.Write(bytes, 0, bytes.Length);
					cryptoStream.FlushFinalBlock();
					string text2 = Convert.ToBase64String(memoryStream.ToArray());
					result = text2;
				}
			}
			return result;
		}

		public static string Decrypt(string encrypted)
		{
			DESCryptoServiceProvider dESCryptoServiceProvider = new DESCryptoServiceProvider();
			dESCryptoServiceProvider.Mode = CipherMode.ECB;
			dESCryptoServiceProvider.Padding = PaddingMode.PKCS7;
			dESCryptoServiceProvider.Key = Encoding.ASCII.GetBytes(APCryptography.key);
			string result;
			using (MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(encrypted)))
			{
				using (CryptoStream cryptoStream = new CryptoStream(memoryStream, dESCryptoServiceProvider.CreateDecryptor(), CryptoStreamMode.Read))
				{
					using (StreamReader streamReader = new StreamReader(cryptoStream, Encoding.UTF8))
					{
						string text = streamReader.ReadToEnd();
						result = text;
					}
				}
			}
			return result;
		}
	}
}
