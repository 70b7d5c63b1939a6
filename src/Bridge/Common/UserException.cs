using System;
using System.Text;

namespace lorrevia.com.Bridge.Common
{
	/// <summary>
	/// An error whose message is meant for the user, such as an invalid setting.
	/// </summary>
	public class UserException : Exception
	{
		public UserException(string inMessage)
			: base(inMessage)
		{
		}

		/// <summary>
		/// The type and message of the exception and of each inner one, a line each.
		/// </summary>
		/// <param name="inException"></param>
		public static string GetExceptionMessage(Exception inException)
		{
			StringBuilder sb = new StringBuilder();
			for(Exception exception = inException; exception != null; exception = exception.InnerException)
			{
				if(sb.Length != 0) sb.Append(Environment.NewLine);
				sb.Append(exception.GetType().Name);
				sb.Append(" : ");
				sb.Append(exception.Message);
			}
			return sb.ToString();
		}
	}
}
