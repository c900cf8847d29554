using System.IO;
using VaultServiceBase;

namespace VaultServiceBase.Tests
{
	/// <summary>
	/// The process-wide log manager (log level 0: errors and forced information only), registered
	/// where VaultLogManager.Instance finds it.
	/// </summary>
	static class TestLog
	{
		public static readonly string LogFile = Path.Combine(Path.GetTempPath(), "vsb-tests-" + System.Guid.NewGuid().ToString("N"), "server.log");
		static readonly object _lock = new object();

		public static VaultLogManager Manager
		{
			get
			{
				lock (_lock)
				{
					VaultLogManager mgr = VaultLogManager.CreateVaultLogManager(LogFile, 0, 0, true, false, null);
					ApplicationState.Instance["LogManager"] = mgr;
					return mgr;
				}
			}
		}
	}
}
