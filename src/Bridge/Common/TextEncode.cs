using System.Text;

namespace lorrevia.com.Bridge.Common
{
	/// <summary>
	/// Text encodings that .NET provides only through the code-page provider.
	/// </summary>
	public static class TextEncode
	{
		static TextEncode()
		{
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
		}

		/// <summary>
		/// Shift_JIS (code page 932)
		/// </summary>
		public static Encoding Shift_JIS
		{
			get { return Encoding.GetEncoding(932); }
		}
	}
}
