using System.Globalization;

namespace lorrevia.com.Bridge.Common
{
	/// <summary>
	/// One key of an INIFile, read and written as a single value. A missing or unreadable value
	/// reads as the default passed.
	/// </summary>
	public class INIFileEntry
	{
		private INIFile m_INIFile;
		private string m_Key;

		internal INIFileEntry(INIFile inINIFile, string inKey)
		{
			m_INIFile = inINIFile;
			m_Key = inKey;
		}

		public string GetStringSingleValue(string inDefaultValue)
		{
			string value = m_INIFile.GetValue(m_Key);
			return value == null ? inDefaultValue : value;
		}

		public void SetStringSingleValue(string inValue)
		{
			m_INIFile.SetValue(m_Key, inValue);
		}

		public int GetIntSingleValue(int inDefaultValue)
		{
			int value;
			return int.TryParse(m_INIFile.GetValue(m_Key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : inDefaultValue;
		}

		public void SetIntSingleValue(int inValue)
		{
			m_INIFile.SetValue(m_Key, inValue.ToString(CultureInfo.InvariantCulture));
		}

		public bool GetBoolSingleValue(bool inDefaultValue)
		{
			bool value;
			return bool.TryParse(m_INIFile.GetValue(m_Key), out value) ? value : inDefaultValue;
		}

		public void SetBoolSingleValue(bool inValue)
		{
			m_INIFile.SetValue(m_Key, inValue.ToString());
		}
	}
}
