using System;
using System.IO;
using System.Threading;
using MantisServiceAPI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The service's file log (set up from App.config on the first MantisServiceAPI call). Stops the
/// log thread when the tests are done, so the runner can exit.
/// </summary>
public class ServiceLog : IDisposable
{
	public ServiceLog()
	{
		MantisServiceAPI.MantisServiceAPI.CanLoggerWriteThisType(MantisLib.DNLogEntryType.Error);
		Manager = MantisServiceAPICache.CreateMantisServiceAPICache().LogManager;
	}

	public DNLogManager_File Manager { get; private set; }

	/// <summary>
	/// The log text once it contains strText (waits up to 10 s for the log thread).
	/// </summary>
	public string WaitFor(string strText)
	{
		string str = string.Empty;
		for (int i = 0; i < 100; i++)
		{
			if (File.Exists(Manager.LogFile))
			{
				using (StreamReader sr = new StreamReader(new FileStream(Manager.LogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
				{
					str = sr.ReadToEnd();
				}
				if (str.Contains(strText))
				{
					break;
				}
			}
			Thread.Sleep(100);
		}
		return str;
	}

	public void Dispose()
	{
		if (Manager != null && Manager.ThreadProc != null)
		{
			Manager.SetExitFlag();
		}
	}
}

[CollectionDefinition("ServiceLog")]
public class ServiceLogCollection : ICollectionFixture<ServiceLog>
{
}
