/*
 * Wraps a SQL Server connection with its command timeout, resource table of database names and at
 * most one pending local transaction. Callers obtain a MantisSqlConn from MantisSqlBase, open it,
 * and build every command through CreateSqlCommand or CreateSqlStoredProc so that each command
 * picks up the shared timeout and, when one is active, the current transaction. Stored procedure
 * and parameter names come from the resource table through GetDbResource rather than from
 * literals. The remaining classes hold column sizes, database status codes and a 0/1 to bool
 * converter used when reading and writing integer flag columns.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Resources;
using System.Reflection;
using System.Collections.Specialized;

namespace MantisSQLService
{
	/// <summary>
	/// Holds one connection and the single transaction begun on it; every command built here shares
	/// that state, so begin, commit or roll back through this object rather than on the raw
	/// connection.
	/// </summary>
	public class MantisSqlConn
	{
		protected SqlConnection			_conn;
		protected ResourceManager		_rm;
		protected SqlTransaction		_tran;
		protected HybridDictionary		_keywordDelimiters = new HybridDictionary();
		protected int					_nCmdTimeout = 300;

		/// <summary>
		/// A null resource manager falls back to the assembly's embedded MantisServiceDB string
		/// table.
		/// </summary>
		public MantisSqlConn( SqlConnection conn,
							  int nCommandTimeout,
							  ResourceManager rm )
		{
			_conn = conn;
			_nCmdTimeout = nCommandTimeout;

			if( rm != null )
			{
				_rm = rm;
			}
			else
			{
				_rm = new ResourceManager( "MantisSQLService.StringResources.MantisServiceDB", Assembly.GetExecutingAssembly() );
			}
		}

		public SqlConnection SqlConn
		{
			get
			{
				return( _conn );
			}
			set
			{
				_conn = value;
			}
		}

		public int CommandTimeout
		{
			get
			{
				return( _nCmdTimeout );
			}
			set
			{
				_nCmdTimeout = value;
			}
		}

		public SqlTransaction CurrentTransaction
		{
			get
			{
				return(_tran);
			}
		}

		public HybridDictionary KeywordDelimiters
		{
			get
			{
				return( _keywordDelimiters );
			}
			set
			{
				_keywordDelimiters = value;
			}
		}

		/// <summary>
		/// Maps a logical key to the database name or text stored under it.
		/// </summary>
		public string GetDbResource( string strResource )
		{
			return( _rm.GetString( strResource ) );
		}

		/// <summary>
		/// Any pending transaction is rolled back before closing; the finally block clears the
		/// transaction and closes the connection even if the rollback throws.
		/// </summary>
		public void CloseConn()
		{
			if( _conn != null && _conn.State == ConnectionState.Open )
			{
				try
				{
					RollbackTransaction();
				}
				finally
				{
					_tran = null;
					_conn.Close();
				}
			}
		}

		public void OpenConn()
		{
			if( _conn != null )
			{
				_conn.Open();
			}
		}

		/// <summary>
		/// When a transaction is active the command is bound to it, because SqlClient rejects
		/// commands on a connection with a pending local transaction unless that transaction is set
		/// on the command.
		/// </summary>
		public SqlCommand CreateSqlCommand( string strSQL )
		{
			SqlCommand cmd = null;

			if( _tran != null )
			{
				cmd = new SqlCommand( strSQL, _conn, _tran );
			}
			else
			{
				cmd = new SqlCommand( strSQL, _conn );
			}

			cmd.CommandTimeout = _nCmdTimeout;
			cmd.CommandType = CommandType.Text;

			return( cmd );
		}

		public SqlCommand CreateSqlStoredProc( string strStoredProc )
		{
			SqlCommand cmd = CreateSqlCommand( strStoredProc );
			cmd.CommandType = CommandType.StoredProcedure;

			return( cmd );
		}

		public bool BeginTransaction()
		{
			return( BeginTransaction( IsolationLevel.Unspecified ) );
		}

		/// <summary>
		/// Returns false without starting anything when there is no connection or a transaction is
		/// already active, so transactions never nest.
		/// </summary>
		public bool BeginTransaction( IsolationLevel iso )
		{
			bool bRet = false;

			if( _conn != null && _tran == null )
			{
				try
				{
					if( iso != IsolationLevel.Unspecified )
						_tran = _conn.BeginTransaction( iso );
					else
						_tran = _conn.BeginTransaction();

					bRet = true;
				}
				catch( System.Exception )
				{
					throw;
				}
			}

			return( bRet );
		}

		/// <summary>
		/// If Commit throws, the rethrow skips the reset below, so the transaction stays set and
		/// the caller can still roll it back.
		/// </summary>
		public void CommitTransaction()
		{
			if( _tran != null )
			{
				try
				{
					_tran.Commit();
				}
				catch( System.Exception )
				{
					throw;
				}
			}

			_tran = null;
		}

		public void RollbackTransaction()
		{
			if( _tran != null )
			{
				try
				{
					_tran.Rollback();
				}
				catch( System.Exception )
				{
					throw;
				}
			}

			_tran = null;
		}
	}

	public sealed class MantisSqlBase
	{
		public enum MantisDbTypes
		{
			DRAGNETDB = 1,
			MASTERDB  = 2
		};

		private MantisSqlBase() {}
		
		/// <summary>
		/// Returns null for a null or empty connection string; the connection is created but not
		/// opened.
		/// </summary>
		public static MantisSqlConn CreateSqlConnection( string strConn,
														 int    nCommandTimeout,
														 ResourceManager rm )
		{
			MantisSqlConn conn = null;

			if( strConn != null && strConn.Length > 0 )
			{
				conn = new MantisSqlConn( new SqlConnection( strConn ), nCommandTimeout, rm );
			}

			return( conn );
		}

		/// <summary>
		/// Acts only when conn is null: it creates and opens a connection and returns true; an
		/// existing conn is left untouched and false is returned.
		/// </summary>
		public static bool OpenSqlConnection( string strConn,
											  int    nCommandTimeout,
											  ResourceManager rm,
											  ref MantisSqlConn conn )
		{
			bool bRet = false;

			if( conn == null )
			{
				conn = MantisSqlBase.CreateSqlConnection( strConn, nCommandTimeout, rm );

				try
				{
					conn.OpenConn();

					bRet = true;
				}
				catch( System.Exception )
				{
					throw;
				}
			}

			return( bRet );
		}
	}


	//
	// Static classes
	//

	public sealed class MantisSqlDefines
	{
		public const int AuthTokenLength					= 256;
		public const int DescriptionLength					= 512;
		public const int EmailLength						= 256;
		public const int FileNameLength						= 256;
		public const int LabelLength						= 128;
		public const int LoginLength						= 128;
		public const int NameLength							= 128;
		public const int PasswordLength						= 768;
		public const int PrefValueLength					= 3584;	// nchar (NOT nvarchar)
		public const int QueryTokenLength					= 256;
		public const int ShortDescriptionLength				= 256;
		public const int SerialNumberLength					= 64;
		public const int KeywordLength						= 256;
		public const int QueryItemSortLegth					= 2048;
		public const int FilterListLength					= 3072;
		public const int SplitListIntLength					= 8000;
		public const int DbObjectLength						= 64;	// MS SQL Svr 2000=sysname,  MS SQL Svr 7.0=varchar

		private MantisSqlDefines() {}
	}

	/// <summary>
	/// Return values from stored procedures; the service methods translate these into their own
	/// 1xxx result codes.
	/// </summary>
	public sealed class DbStatusCode
	{
		public const int DbSuccess													= 0;
		public const int DbFailure													= 1;
		public const int DbIncorrectPassword										= 51001;
		public const int DbInvalidAuthToken											= 51006;
		public const int DbProjectPermissionDenied									= 51009;
		public const int DbItemsDependOnThisValue									= 51010;
		public const int DbConflictingDeletedSystemValueUndeletedInstead			= 51011;
		public const int DbNoDeleteSystemItem										= 51107;
		public const int DbNameConflict												= 51108;
		public const int DbIDNotFound												= 51401;
		public const int DbItemIDNotFound											= 51402;
		public const int DbMsgIDNotFound											= 51403;
		public const int DbAttIDNotFound											= 51404;
		public const int DbGroupIDNotFound											= 51405;
		public const int DbUserIDNotFound											= 51406;
		public const int DbProjectIDNotFound										= 51407;
		public const int DbFailOpenItemModifiedToInactiveMilestoneID				= 51702;
		public const int DbFailMilestonesAssignedToOpenItems						= 51802;

		private DbStatusCode() {}
	}

	public sealed class BitAndIntConverter
	{
		/// <summary>
		/// Only exactly 1 maps to true, so 2 or -1 both give false.
		/// </summary>
		public static bool ConvertToBool( int nStatus )
		{
			return nStatus == 1 ? true : false;
		}

		public static int ConvertToInt( bool bStatus )
		{
			return bStatus == true ? 1 : 0;
		}
	}
}
