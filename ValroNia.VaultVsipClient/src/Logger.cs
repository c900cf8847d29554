/*
 * A process-wide logger built on SimpleLogger, created once in the static constructor and
 * registered with the base class through SetInstance, then reached through Log. It keeps a
 * separate indent level for each managed thread id. Indent and Unindent change the calling
 * thread's level under a lock on that dictionary, and RealWriteLine prefixes each message with
 * four spaces per level of the writing thread.
 */
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace ValroNia.VaultVsipClient
{
	internal class Logger : VaultLib.SimpleLogger
	{
		static Logger()
		{
			string logFilePath = null;

			bool enable = false;

			bool includeStackTraces = false;
			bool includeThreadInfo = false;

			// The instance starts with a null file path and logging disabled.
			_log = new Logger(logFilePath, enable, includeStackTraces, includeThreadInfo);
			VaultLib.SimpleLogger.SetInstance(_log);
		}

		public static Logger Log
		{
			get { return _log; }
		}

		private static readonly Logger _log;

		/// <summary>
		/// Maintains the indent level for each thread.
		/// </summary>
		private readonly Dictionary<int, uint> _indentLevels = new Dictionary<int, uint>();

		private Logger
		(
			string logFilePath,
			bool enable,
			bool includeStackTraces,
			bool includeThreadInfo
		)
			: base(logFilePath, enable, includeStackTraces, includeThreadInfo)
		{
		}

		public void Indent()
		{
			lock (_indentLevels)
			{
				int tid = System.Threading.Thread.CurrentThread.ManagedThreadId;
				if (_indentLevels.ContainsKey(tid))
					_indentLevels[tid]++;
				else
					_indentLevels.Add(tid, 1);
			}
		}

		public void Unindent()
		{
			lock (_indentLevels)
			{
				int tid = System.Threading.Thread.CurrentThread.ManagedThreadId;
				// A level never drops below zero, and a thread that never called Indent is left
				// untouched.
				if (_indentLevels.ContainsKey(tid) && _indentLevels[tid] > 0)
					_indentLevels[tid]--;
			}
		}

		protected override void RealWriteLine(string logClass, string message)
		{
			int tid = System.Threading.Thread.CurrentThread.ManagedThreadId;
			if (_indentLevels.ContainsKey(tid) && _indentLevels[tid] > 0)
			{
				// Capacity is the message length plus four per level; at level 2, "x" is written
				// as eight spaces followed by "x".
				StringBuilder sb = new StringBuilder(message.Length + (int)(_indentLevels[tid] * 4));
				for (int i = 0; i < (int)_indentLevels[tid]; i++)
				{
					sb.Append("    ");
				}
				sb.Append(message);
				base.RealWriteLine(logClass, sb.ToString());
			}
			else
				base.RealWriteLine(logClass, message);
		}
	}

}
