using System;
using System.Globalization;

namespace lorrevia.com.Bridge.Common
{
	/// <summary>
	/// A point in time held in UTC.
	/// </summary>
	public class UTCDateTime
	{
		private DateTime m_DateTime;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="inDateTime">A UTC time, or a local one, which is converted.</param>
		public UTCDateTime(DateTime inDateTime)
		{
			m_DateTime = inDateTime.ToUniversalTime();
		}

		public static UTCDateTime NowDateTime
		{
			get { return new UTCDateTime(System.DateTime.UtcNow); }
		}

		public DateTime DateTime
		{
			get { return m_DateTime; }
		}

		/// <summary>
		/// The time as yyyy/MM/dd HH:mm:ss.fff, in UTC or converted to local time.
		/// </summary>
		/// <param name="inIsLocalTime"></param>
		public string ToDisplayDateTimeWithMillisec(bool inIsLocalTime)
		{
			DateTime dateTime = inIsLocalTime ? m_DateTime.ToLocalTime() : m_DateTime;
			return dateTime.ToString("yyyy/MM/dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
		}
	}
}
