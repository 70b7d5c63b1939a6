namespace lorrevia.com.Bridge.Common
{
	/// <summary>
	/// Error level of a monitored line
	/// </summary>
	public enum ErrorLevelTypeCode
	{
		/// <summary>
		/// No condition marks the line
		/// </summary>
		Normal = 100,
		/// <summary>
		/// Minor error: the line becomes a monitor file
		/// </summary>
		MinorError = 300,
	}
}
