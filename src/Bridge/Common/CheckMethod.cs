using System;
using System.Text.RegularExpressions;

namespace lorrevia.com.Bridge.Common
{
	/// <summary>
	/// Comparisons and pattern checks.
	/// </summary>
	public static class CheckMethod
	{
		public static bool CompareBytes(byte[] inBytes1, byte[] inBytes2)
		{
			return inBytes1.AsSpan().SequenceEqual(inBytes2);
		}

		/// <summary>
		/// True when inPattern, a regular expression, matches somewhere in inValue.
		/// </summary>
		/// <param name="inValue"></param>
		/// <param name="inPattern"></param>
		/// <param name="inIgnoreCase"></param>
		public static bool RegularExpression(string inValue, string inPattern, bool inIgnoreCase)
		{
			return Regex.IsMatch(inValue, inPattern, inIgnoreCase ? RegexOptions.IgnoreCase : RegexOptions.None);
		}

		/// <summary>
		/// Turns a Windows file mask into an anchored regular expression: * is any run of
		/// characters and ? one character, so "app*.log" becomes "^app.*\.log$".
		/// </summary>
		/// <param name="inWildCard"></param>
		public static string GetWildCard2Regular(string inWildCard)
		{
			return "^" + Regex.Escape(inWildCard).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
		}
	}
}
