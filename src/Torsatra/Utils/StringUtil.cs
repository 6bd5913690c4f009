/*
 * Returns the SHA-256 hash of the string's UTF-8 bytes as 64 lowercase hex characters; a null
 * string throws.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Torsatra.Utils
{
	public static class StringUtil
	{
		public static string GetStringSha256Hash(string text)
		{
			return Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(text)));
		}
	}
}
