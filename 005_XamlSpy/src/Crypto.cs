using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

internal static class Crypto
{
	private static byte[] Key = new byte[32];

	private static byte[] IV = new byte[16];

	public static string Encrypt(string text)
	{
		if (text == null)
		{
			return null;
		}
		byte[] bytes = Encoding.UTF8.GetBytes(text);
		string result;
		using (RijndaelManaged rijndaelManaged = new RijndaelManaged())
		{
			using (ICryptoTransform cryptoTransform = rijndaelManaged.CreateEncryptor(Crypto.Key, Crypto.IV))
			{
				using (MemoryStream memoryStream = new MemoryStream())
				{
					using (CryptoStream cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write))
					{
						cryptoStream.Write(bytes, 0, bytes.Length);
						cryptoStream.FlushFinalBlock();
						result = Convert.ToBase64String(memoryStream.ToArray());
					}
				}
			}
		}
		return result;
	}

	public static string Decrypt(string text)
	{
		if (text == null)
		{
			return null;
		}
		byte[] array = Convert.FromBase64String(text);
		string @string;
		using (RijndaelManaged rijndaelManaged = new RijndaelManaged())
		{
			using (ICryptoTransform cryptoTransform = rijndaelManaged.CreateDecryptor(Crypto.Key, Crypto.IV))
			{
				using (MemoryStream memoryStream = new MemoryStream())
				{
					using (CryptoStream cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write))
					{
						cryptoStream.Write(array, 0, array.Length);
						cryptoStream.FlushFinalBlock();
						@string = Encoding.UTF8.GetString(memoryStream.ToArray());
					}
				}
			}
		}
		return @string;
	}
}
