using System;
using System.Diagnostics;
using System.Globalization;

namespace ClassicService
{
	/// <summary>
	/// The bridge's log: each message is written as a timestamped line to the trace listeners
	/// (the server's log when it hooks one up).
	/// </summary>
	public sealed class Log
	{
		private Log()
		{
		}

		/// <summary>
		/// Writes one line to the log.
		/// </summary>
		public static void Message(string strMessage)
		{
			Trace.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + " ClassicService: " + strMessage);
		}

		/// <summary>
		/// Writes one line to the log, formatted as string.Format does.
		/// </summary>
		public static void Message(string strFormat, params object[] args)
		{
			Message(string.Format(strFormat, args));
		}
	}
}
