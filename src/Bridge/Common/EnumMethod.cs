using System;

namespace lorrevia.com.Bridge.Common
{
	/// <summary>
	/// Enum helpers.
	/// </summary>
	public static class EnumMethod
	{
		/// <summary>
		/// Parses a member of T by name (or number); false for a value that names no member.
		/// </summary>
		/// <param name="inValue"></param>
		/// <param name="inIgnoreCase"></param>
		/// <param name="outValue"></param>
		public static bool TryParse<T>(string inValue, bool inIgnoreCase, out T outValue) where T : struct, Enum
		{
			return Enum.TryParse(inValue, inIgnoreCase, out outValue) && Enum.IsDefined(outValue);
		}
	}
}
