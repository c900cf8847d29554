// Stands in for SQL Server: the stand-in's settings (TDS port, PostgreSQL connection string) from the command line.
using System;
using System.Globalization;

namespace SqlServer
{
	/// <summary>
	/// Settings: --port N (default 1433), --pg "Npgsql connection string", --verbose.
	/// </summary>
	internal sealed class Settings
	{
		public const string DefaultPgConnectionString = "Host=127.0.0.1;Port=5432;Database=vault;Username=vault;Password=vault";

		public int Port = 1433;
		public string PgConnectionString = DefaultPgConnectionString;
		public bool Verbose;

		public static Settings Parse(string[] args)
		{
			Settings s = new Settings();
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
					case "--port":
					case "-p":
						s.Port = int.Parse(args[++i], CultureInfo.InvariantCulture);
						break;
					case "--pg":
						s.PgConnectionString = args[++i];
						break;
					case "--verbose":
					case "-v":
						s.Verbose = true;
						break;
					default:
						throw new ArgumentException("unknown argument " + args[i] + "; usage: SqlServer.exe [--port N] [--pg \"Npgsql connection string\"] [--verbose]");
				}
			}
			return s;
		}
	}
}
