using System;
using System.Data;
using System.Data.SqlClient;
using System.Resources;
using VaultLib;

namespace VaultServiceSQL
{
	/// <summary>
	/// Base class for all objects that derive broadly from the SQL class.
	/// Contains utility API shared by all services.
	/// </summary>
	public partial class VaultSqlBase
	{
		public VaultSqlBase()
		{
		}

		/// <summary>
		/// helper for adding an output parameter to the current sql command
		/// </summary>
		/// <param name="cmd">The current sql command</param>
		/// <param name="type">The requested data type of the parameter</param>
		/// <param name="paramResource">The name of the parameter's resource</param>
		/// <returns>The added parameter object</returns>
		public static SqlParameter AddOutputParam(SqlCommand cmd, SqlDbType type, string paramResource)
		{
			// The parameter is bound with the requested type and no starting value.
			SqlParameter sqlP = AddParam(cmd, paramResource, type, (object)DBNull.Value);
			sqlP.Direction = ParameterDirection.Output;
			return sqlP;
		}

		public static SqlParameter AddOutputParam(SqlCommand cmd, string paramResource)
		{
			// Output parameters are bound as Int with 0 as the starting value sent to the server.
			SqlParameter sqlP = AddParam(cmd, paramResource, SqlDbType.Int, (object)0);
			sqlP.Direction = ParameterDirection.Output;
			return sqlP;
		}

		public static SqlParameter AddReturnParam(SqlCommand cmd)
		{
			// A ReturnValue parameter receives the stored procedure's RETURN code. Its name is
			// fixed so GetReturnValue can find it later.
			SqlParameter sqlP = cmd.Parameters.Add("@@errval", SqlDbType.Int);
			sqlP.Direction = ParameterDirection.ReturnValue;
			return sqlP;
		}

		public static object GetReturnValue(SqlCommand cmd)
		{
			// The value is only filled in after the command has run. It throws if AddReturnParam
			// was not called on this command.
			return cmd.Parameters["@@errval"].Value;
		}

		/// <summary>
		/// helper for adding parameters to the current sql command
		/// </summary>
		/// <param name="cmd">The current sql command</param>
		/// <param name="paramResource">The name of the parameter's resource</param>
		/// <param name="type">The sql data type of the parameter</param>
		/// <param name="val">Values to bind for the parameter</param>
		/// <returns></returns>
		public static SqlParameter AddParam(SqlCommand cmd, string paramResource, SqlDbType type, object val)
		{
			// The value is stored as given, with no conversion. Size and length are left for
			// ADO.NET to infer.
			SqlParameter sqlP = cmd.Parameters.Add(paramResource, type);
			sqlP.Value = val;
			return sqlP;		
		}

		/// <summary>
		/// helper for adding VaultDateTime parameters to the current sql command,
		/// overload of AddParam.  The value is bound as a universal date time.
		/// </summary>
		/// <param name="cmd">The current sql command</param>
		/// <param name="paramResource">The name of the parameter's resource</param>
		/// <param name="type">The sql data type of the parameter</param>
		/// <param name="vdtVal">Value to bind for this parameter</param>
		/// <returns></returns>
		public static SqlParameter AddParam(SqlCommand cmd, string paramResource, SqlDbType type, VaultDateTime vdtVal)
		{
			SqlParameter sqlP = cmd.Parameters.Add(paramResource, type);
			// The value is sent as UTC so the stored time does not depend on the server's local
			// time zone.
			sqlP.Value = vdtVal.ToUniversalDateTime();
			return sqlP;
		}

		/// <summary>
		/// helper for adding 32 bit integer parameters to the current sql command,
		/// overload of AddParam
		/// </summary>
		/// <param name="cmd">The current sql command</param>
		/// <param name="paramResource">The name of the parameter's resource</param>
		/// <param name="val">Value to bind for this parameter</param>
		/// <returns></returns>
		public static SqlParameter AddParam(SqlCommand cmd, string paramResource, int val)
		{
			return AddParam(cmd, paramResource, SqlDbType.Int, (object)val);
		}

		/// <summary>
		/// helper for adding 16 bit integer parameters to the current sql command
		/// overload of AddParam
		/// </summary>
		/// <param name="cmd">The current sql command</param>
		/// <param name="paramResource">The name of the parameter's resource</param>
		/// <param name="val">Value to bind for this parameter</param>
		/// <returns></returns>
		public static SqlParameter AddParam(SqlCommand cmd, string paramResource, short val)
		{
			return AddParam(cmd, paramResource, SqlDbType.SmallInt, (object)val);
		}

		/// <summary>
		/// helper for adding boolean parameters to the current sql command,
		/// overload of AddParam.  Note, this method adds a bit type.
		/// </summary>
		/// <param name="cmd">The current sql command</param>
		/// <param name="paramResource">The name of the parameter's resource</param>
		/// <param name="val">Value to bind for this parameter</param>
		/// <returns></returns>
		public static SqlParameter AddParam(SqlCommand cmd, string paramResource, bool val)
		{
			// A bool is bound as 1 or 0 to match the SQL bit type.
			return AddParam(cmd, paramResource, SqlDbType.Bit, (object)(val ? 1 : 0));
		}

		/// <summary>
		/// helper for adding VaultDateTime parameters to the current sql command,
		/// overload of AddParam.  Note, this method adds a DateTime 
		/// type (as a universal date time)
		/// </summary>
		/// <param name="cmd">The current sql command</param>
		/// <param name="paramResource">The name of the parameter's resource</param>
		/// <param name="vdtVal">Value to bind for this parameter</param>
		/// <returns></returns>
		public static SqlParameter AddParam(SqlCommand cmd, string paramResource, VaultDateTime vdtVal)
		{
			return AddParam(cmd, paramResource, SqlDbType.DateTime, vdtVal);
		}

		/// <summary>
		/// helper for adding string parameters to the current sql command,
		/// overload of AddParam.  Determines length of string value by itself.
		/// </summary>
		/// <param name="cmd">The current sql command</param>
		/// <param name="paramResource">The name of the parameter's resource</param>
		/// <param name="val">Value to bind for this parameter</param>
		/// <returns></returns>
		public static SqlParameter AddParam(SqlCommand cmd, string paramResource, string val)
		{
			// Null is bound as an empty string rather than DBNull, so the procedure never receives
			// a NULL for this parameter.
			if (val == null)
				val = "";
			// The declared size comes from the value itself, so an empty or null string gives a
			// size of zero.
			SqlParameter sqlP = cmd.Parameters.Add(paramResource, SqlDbType.NVarChar, val.Length);
			sqlP.Value = val;
			return sqlP;		
		}

		/// <summary>
		/// helper for adding string parameters to the current sql command, 
		/// overload of AddParam.  Explicit specify variable data type length.
		/// </summary>
		/// <param name="cmd">The current sql command</param>
		/// <param name="paramResource">The name of the parameter's resource</param>
		/// <param name="val">Value to bind for this parameter</param>
		/// <param name="length">Maximum possible string length</param>
		/// <returns></returns>
		public static SqlParameter AddParam(SqlCommand cmd, string paramResource, string val, int length)
		{
			if (val == null)
				val = "";
			// The caller supplies the size. Without it, the size would vary with each value's
			// length, as in the overload above.
			SqlParameter sqlP = cmd.Parameters.Add(paramResource, SqlDbType.NVarChar, length);
			sqlP.Value = val;
			return sqlP;		
		}

		/// <summary>
		/// creates a sqlconnection wrapper object for use in making sql calls
		/// </summary>
		/// <param name="strConn">connect string for the database instance we are connecting to</param>
		/// <param name="nCommandTimeout">the length of time in seconds to run the command before timing out</param>
		/// <param name="rm">register the caller's resource manager with the sql control</param>
		/// <returns></returns>
		public static VaultSqlConn CreateSqlConnection(string strConn, int nCommandTimeout, ResourceManager rm)
		{
			VaultSqlConn conn = null;
			// The wrapper is created but not opened. Opening it is left to the caller or to
			// OpenSqlConnection.
			if (strConn != null && strConn.Length > 0)
				conn =
					new VaultSqlConn(new SqlConnection(strConn), nCommandTimeout, rm);
			return conn;
		}

		/// <summary>
		/// creates a sqlconnection wrapper object and opens the connection
		/// </summary>
		/// <param name="strConn">connect string for the database instance we are connecting to</param>
		/// <param name="nCommandTimeout">the length of time in seconds to run the command before timing out</param>
		/// <param name="rm">register the caller's resource manager with the sql control</param>
		/// <param name="conn">the connection object will be returned in this param if successful</param>
		/// <returns>true is the connection succeeds</returns>
		public bool OpenSqlConnection(string strConn, int nCommandTimeout, ResourceManager rm, out VaultSqlConn conn)
		{
			bool success = false;
			conn = conn = CreateSqlConnection(strConn, nCommandTimeout, rm);

			try
			{
				// A null or empty connect string yields no wrapper, and the method then returns
				// false without logging anything.
				if (conn != null)
				{
					// Only InvalidOperationException and SqlException are caught. Any other
					// exception still runs the cleanup in finally and then propagates to the
					// caller.
					conn.OpenConn();
					success = true;
				}
			}
			catch (InvalidOperationException ioex)
			{
				// The connection can only be non-null here, because these exceptions can only come
				// from OpenConn, which runs after the null check.
				conn.LogException(ioex);
			}
			catch (SqlException ex)
			{
				conn.LogException(ex);
			}
			finally
			{
				// On any failure the wrapper is closed and the out parameter is reset to null, so
				// callers only ever receive an opened connection when the method returns true.
				if (!success)
				{
					if (conn != null)
						conn.CloseConn();
					conn = null;
				}
			}
			return success;
		}

	}
}
