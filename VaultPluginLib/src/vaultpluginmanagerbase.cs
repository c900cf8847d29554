using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;

using System.Web;
using System.Web.Services;

namespace VaultPluginLib
{
	/// <summary>
	/// Summary description for VaultPluginManagerBase.
	/// </summary>
	public abstract class VaultPluginManagerBase
	{
		#region protected members

		/// <summary>
		/// Volatile so that a flag set by ShutdownManager on one thread is seen without a lock by
		/// other threads reading StopPluginManagerServicesFlag.
		/// </summary>
		protected volatile bool _bStopPluginManagerServices = false;

		#endregion protected members

		#region public properties

		public bool StopPluginManagerServicesFlag
		{
			get { return _bStopPluginManagerServices; }
		}


		#endregion public properties

		#region public methods

		public VaultPluginManagerBase()
		{
		}

		public virtual void ShutdownManager()
		{
			_bStopPluginManagerServices = true;
		}

		//
		// GetPluginsByName
		//
		// Description:
		//  Retrieve a list of plugins that match a certain Name (webname in the database)
		//
		// Input Parameters:
		//  strName     - Name of the plugin to look for.
		//
		// Output Parameters:
		//  listPluginInfo - List of plugin info structures for each plugin that
		//                   matches the specified criteria
		//
		// Return Code:
		//  0     - The operation was a success.
		//  Non-0 - Some error occurred trying to retrieve the plugins.
		//
		public static int GetPluginsByName(PluginSQLConn conn,
											string strName,
											out List<VaultPluginInfo> pluginInfo)
		{
			// This code is returned unchanged when conn is null, and pluginInfo stays null.
			int nReturn = 1100;
			pluginInfo = null;

			if (conn == null)
			{
				return nReturn;
			}
      

			SqlCommand command = conn.CreateSqlStoredProc("spgetpluginbyname");
			SqlParameter sqlName = new SqlParameter("name",
													SqlDbType.NVarChar,
													64);
			sqlName.Value = strName;
			command.Parameters.Add(sqlName);

			SqlDataReader reader = null;
			try
			{
				// Column 0 is read as the URL and column 1 as the type, so the stored procedure
				// must return them in that order. GetString throws on a NULL column.
				reader = command.ExecuteReader(CommandBehavior.SingleResult);
				nReturn = (reader!=null) ? 0 : 1104;
				if (nReturn == 0)
				{
					pluginInfo = new List<VaultPluginInfo>();

					while (reader.Read())
					{
						VaultPluginInfo info = new VaultPluginInfo();

						info.URL = reader.GetString(0);
						info.Type = reader.GetString(1);

						pluginInfo.Add(info);
					}
				}
			}
			finally
			{
				// The reader is closed in finally so the connection can run its next command even
				// if Read or GetString threw.
				if (reader != null)
				{
					reader.Close();
				}
			}

			return nReturn;
		}


		//
		// GetPluginURL
		//
		// Description:
		//  Retrieve the URL to connect to based upon the name (webname in db)
		//
		// Input Parameters:
		//  strName     - Name of the plugin to look for.
		//  strDefault  - A default URL to use if the plugin cannot be found.
		//
		// Output Parameters:
		//  strURL        - URL that was configured for the plugin.
		//
		// Return Code:
		//  0     - The operation was a success.
		//  Non-0 - Some error occurred trying to retrieve the URLS.
		//
		public static int GetPluginURL(PluginSQLConn conn,
										string strName,
										out string strURL,
										string strDefault)
		{
			// strDefault is kept when no row matches. When several rows match, only the first
			// row's URL is used.
			strURL = strDefault;

			List<VaultPluginInfo> listPluginInfo;
			int nReturn = GetPluginsByName(conn, strName, out listPluginInfo);
			// Any nonzero result, including a null conn, throws instead of falling back to
			// strDefault.
			if (nReturn != 0)
			{
				throw new Exception(string.Format("GetPluginURL() returned error {0}", nReturn));
			}

			if (listPluginInfo != null && listPluginInfo.Count > 0)
			{
				foreach (VaultPluginInfo info in listPluginInfo)
				{
					strURL = info.URL;
					break; // we only use the first
				}
			}

			return nReturn;
		}

		#endregion public methods
	}
}
