// Stands in for SQL Server: listens on 127.0.0.1 for TDS clients (System.Data.SqlClient) and serves each on its own thread.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServer
{
	/// <summary>
	/// Entry point of the SQL Server stand-in.
	/// </summary>
	internal static class Program
	{
		static int Main(string[] args)
		{
			Settings settings;
			try
			{
				settings = Settings.Parse(args);
			}
			catch (Exception ex)
			{
				Console.Error.WriteLine(ex.Message);
				return 2;
			}
			TcpListener listener = new TcpListener(IPAddress.Loopback, settings.Port);
			listener.Start();
			Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + settings.Port + ", PostgreSQL " + settings.PgConnectionString.Split(';')[0]);
			for (;;)
			{
				TcpClient client = listener.AcceptTcpClient();
				TdsConnection conn = new TdsConnection(client, settings);
				Thread t = new Thread(conn.Serve) { IsBackground = true, Name = "tds" };
				t.Start();
			}
		}
	}
}
