using System;
using System.Security.Cryptography;

namespace lorrevia.com.Bridge.Common
{
	/// <summary>
	/// Conversions of byte arrays.
	/// </summary>
	public static class ConvertMethod
	{
		public static byte[] GetSHA512(byte[] inBinary)
		{
			return SHA512.HashData(inBinary);
		}

		/// <summary>
		/// The bytes as upper-case hex digits, two per byte.
		/// </summary>
		/// <param name="inBinary"></param>
		public static string Byte2HexString(byte[] inBinary)
		{
			return Convert.ToHexString(inBinary);
		}
	}
}
