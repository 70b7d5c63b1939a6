using System;

namespace lorrevia.com.Bridge.Common
{
	/// <summary>
	/// Unique names.
	/// </summary>
	public static class GUID
	{
		/// <summary>
		/// A new GUID as 32 upper-case hex digits.
		/// </summary>
		public static string GetGUID()
		{
			return Guid.NewGuid().ToString("N").ToUpperInvariant();
		}
	}
}
