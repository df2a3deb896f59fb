/*
 * Returns the MD5 hash of the string's UTF-8 bytes as lowercase hexadecimal, two digits per byte.
 */
using UnityEngine;
using System;
using System.Text;
using System.Security.Cryptography;

[NotConverted]
[NotRenamed]
public static class MD5Wrapper
{
	[NotRenamed]
	public static string Md5Sum(string strToEncrypt)
	{
		UTF8Encoding utf8encoding = new UTF8Encoding();
		byte[] bytes = utf8encoding.GetBytes(strToEncrypt);
		MD5CryptoServiceProvider md5CryptoServiceProvider = new MD5CryptoServiceProvider();
		byte[] array = md5CryptoServiceProvider.ComputeHash(bytes);
		string text = string.Empty;
		for (int i = 0; i < array.Length; i++)
		{
			// Pads single-digit bytes, so 0x0A becomes "0a" rather than "a".
			text += Convert.ToString(array[i], 16).PadLeft(2, '0');
		}
		// The 16 bytes already give 32 characters, so this padding never changes the result.
		return text.PadLeft(32, '0');
	}
}
