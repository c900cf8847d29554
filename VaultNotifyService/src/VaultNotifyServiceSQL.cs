/*
 * Reads and writes notification data for IVaultNotifyDataStore through stored procedures in
 * several SQL Server databases. One shared instance holds four connection strings (notification,
 * source control, work item and master) and a default command timeout. Each call opens its own
 * connection, binds typed parameters plus a ReturnValue parameter, maps the rows into
 * notification, digest or subscription objects, and closes the connection in a finally block.
 * AddNotificationEvent records an event and GenerateApplicationNotifications fans it out per user.
 * GetNotificationItems reads a user's notifications back and sends each row to a
 * GetNotificationItemDetails overload by event type, and MarkEventProcessed closes the event. Some
 * failures throw VaultDbException carrying an int code; others are only logged and returned as
 * that code, so callers must handle both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Web;
using VaultLib;
using VaultPluginLib;
using BitAndIntConverter = MantisLib.BitAndIntConverter;

namespace VaultNotifyService
{
	/// <summary>
	/// Sealed data store whose only constructor is private, so every instance comes from
	/// CreateVaultNotifyServiceSQL and all callers share one set of connection strings.
	/// </summary>
	public sealed class VaultNotifyServiceSQL : IVaultNotifyDataStore
	{
        #region Private Fields and Default Constructor
        /// <summary>
        /// Default command timeout passed to every connection this class opens. GetSqlNotifyConn
        /// and GetSqlVaultConn also fall back to it when the caller passes a negative timeout.
        /// </summary>
        private int _nSqlCmdTimeout = 0;
        /// <summary>
        /// Connection string for the notification database. Most methods use it: events,
        /// application notifications, subscriptions, digests and the deleted-event value store.
        /// </summary>
        private string _strNtfyConn = string.Empty;
        /// <summary>
        /// Connection string for the source-control database. It is used for transaction items,
        /// lock-change details, watchers, security rights and repository checks.
        /// </summary>
        private string _strSccConn = string.Empty;
        /// <summary>
        /// Connection string for the work-item database. It is used for item, comment and
        /// attachment lookups and the public-access check.
        /// </summary>
        private string _strWiConn = string.Empty;
        /// <summary>
        /// Connection string for the master database. It is used for the login lookup, sending
        /// email, the digest schedule and the server URL.
        /// </summary>
        private string _strMstrConn = string.Empty;
        /// <summary>
        /// Only stores its arguments and opens nothing, so a bad connection string shows up only
        /// when a method first tries to connect.
        /// </summary>
        private VaultNotifyServiceSQL( string strNtfyConnection, 
                                       string strSccConnection, 
                                       string strWiConnection,
                                       string strMstrConnection,
                                       int nCmdTimeout )
        {
            _strNtfyConn = strNtfyConnection;
            _strSccConn = strSccConnection;
            _strWiConn = strWiConnection;

            // sgmaster database has global Vault settings (path to web server & connection to SMTP email server)
            _strMstrConn = strMstrConnection;

            _nSqlCmdTimeout = nCmdTimeout;
        }
        #endregion

        #region Singleton
        /// <summary>
        /// Lock object that serializes the first creation of the shared instance.
        /// </summary>
        private static Object _objInstanceLock = new Object();
        /// <summary>
        /// The shared instance; it stays null until the first CreateVaultNotifyServiceSQL call and
        /// is never reset afterwards.
        /// </summary>
        private static VaultNotifyServiceSQL _instance = null;

        /// <summary>
        /// Creates singleton instance of data store.
        /// </summary>
        public static VaultNotifyServiceSQL CreateVaultNotifyServiceSQL( string strNtfyConnection,
                                                                         string strSccConnection, 
                                                                         string strWiConnection,
                                                                         string strMstrConnection,
                                                                         int nCmdTimeout )
        {
            // The lock keeps two threads from each constructing an instance on first use.
            // Arguments of any later call are ignored: a second call with different connection
            // strings gets the first instance unchanged.
            lock( _objInstanceLock )
            {
                if (_instance == null)
                {
                    _instance = new VaultNotifyServiceSQL( strNtfyConnection, strSccConnection, strWiConnection, strMstrConnection, nCmdTimeout );
                }
            }
            // The reference is returned after the lock is released; it is never set back to null,
            // so the value read here stays valid.
            return _instance;
        }
        #endregion

        /// <summary>
        /// Open a direct DataBase connection based on the connection string received in notification connection
        /// </summary>
        /// <returns>DataBase connection object</returns>
        public PluginSQLConn GetSqlNotifyConn(int nCmdTimeout)
        {
            // A negative timeout selects the stored default, e.g. -1 becomes _nSqlCmdTimeout,
            // while 0 or 30 are passed through as given. The connection is handed to the caller,
            // who must close it; the other methods here close their own connections.
            PluginSQLConn SqlConn = null;
            PluginSQLConn.OpenSqlConnection(_strNtfyConn, nCmdTimeout < 0 ? _nSqlCmdTimeout : nCmdTimeout, (System.Resources.ResourceManager)null, out SqlConn);
            return SqlConn;
        }

        /// <summary>
        /// Same as GetSqlNotifyConn but against the source-control connection string, with the same
        /// negative-timeout fallback and the same duty on the caller to close the result.
        /// </summary>
        public PluginSQLConn GetSqlVaultConn(int nCmdTimeout)
        {
            PluginSQLConn SqlConn = null;
            PluginSQLConn.OpenSqlConnection(_strSccConn, nCmdTimeout < 0 ? _nSqlCmdTimeout : nCmdTimeout, (System.Resources.ResourceManager)null, out SqlConn);
            return SqlConn;
        }

        /// <summary>
        /// Verify the provided session id with user id is valid and set the valid flag if the session is indeed valid, 
        /// as determined by web services.
        /// </summary>
        /// <param name="nUserID">The ID of the user.</param>
        /// <param name="strSessionID">The user's session ID.</param>
        /// <returns>VaultReplErrors enum value.</returns>
        /// <seealso cref="VaultReplErrors"/>
        public int CompareVaultSessionIDToLogin( int nUserID, string strSessionID, out bool bValidSessionID )
        {
            // ret starts at 1101; the method returns that code unchanged when no connection opens
            // or the query throws.
            int ret = (int)1101;

            PluginSQLConn SqlConn = null;
            Exception exSql = null;
            // The overload with an exception out parameter reports failure as a null connection
            // and puts the cause in exSql, which the else branch logs.
            PluginSQLConn.OpenSqlConnection(_strNtfyConn, _nSqlCmdTimeout, null, false, out SqlConn, out exSql );
            // The out flag is cleared before any other step, so every exit path leaves it false
            // unless a returned row says otherwise.
            bValidSessionID = false;
            SqlCommand SqlCmd = null;
            SqlDataReader SqlReader = null;
            if( SqlConn != null )
            {
                SqlCmd = SqlConn.CreateSqlStoredProc( "spvalidatevaultloginsession" );

                SqlParameter nuid = new SqlParameter( "@userid", SqlDbType.Int );
                nuid.Value = nUserID;
                SqlCmd.Parameters.Add( nuid );

                SqlParameter ssid = new SqlParameter( "@sessionid", SqlDbType.NVarChar, 256 );
                ssid.Value = strSessionID;
                SqlCmd.Parameters.Add( ssid );

            	// The ReturnValue parameter is bound but never read here; the result comes only
            	// from the first column of the returned row.
            	SqlParameter spRet = new SqlParameter( "@errval", SqlDbType.Int );
            	spRet.Direction = ParameterDirection.ReturnValue;
            	SqlCmd.Parameters.Add( spRet );

                try
                {
                    // SingleResult and SingleRow limit the read to one row, and only its first
                    // column is used as the session-valid flag.
                    SqlReader = SqlCmd.ExecuteReader( CommandBehavior.SingleResult | CommandBehavior.SingleRow );

                    // When the procedure returns no row, bValidSessionID stays false, the same as
                    // an explicit false.
                    if (SqlReader.Read())
                    {
                        bValidSessionID = SqlReader.GetBoolean(0);
                    }

                    // A mismatch is logged, but ret still becomes ERROR_SUCCESS below, because
                    // success here only means the lookup ran; callers must check bValidSessionID
                    // to learn whether the session matched.
                    if( !bValidSessionID )
                    {
                        SimpleLogger.Log.WriteLine( null, "Failed to match login {0} to session ID.", nUserID );
                    }

                    ret = (int)VaultReplErrors.ERROR_SUCCESS;
                }
                catch( Exception ex )
                {
                    SimpleLogger.Log.WriteLine( null, String.Format( "Exception {0}:  Failed to access Vault session table to match login {1} to session ID.", ex.Message.ToString(), nUserID ) );
                    ret = 1101;
                }
                finally
                {
                    // The reader is closed before the connection so the finally block leaves no
                    // open reader on a closed connection.
                    if (SqlReader != null && !SqlReader.IsClosed)
                    {
                        SqlReader.Close();
                    }
                    SqlConn.CloseConn();
                }
            }
            else
            {
                SimpleLogger.Log.WriteLine( null, exSql );
            }
            return ret;
        }

        /// <summary>
        /// Records an event identified by one 64-bit native ID. It sends no change comment (flag 0,
        /// message 0) and returns the procedure's return value, with the new event ID in
        /// nNotificationEventID.
        /// </summary>
        public int AddNotificationEvent( int nEventType, long nNativeID, VaultDateTime dtEvent, out int nNotificationEventID )
        {
            int ret = ( int )1101;
            // The event ID stays -1 unless the procedure sets its output parameter, but every
            // failure path below throws, so callers only see -1 together with an exception.
            nNotificationEventID = -1;

            PluginSQLConn SqlConn = null;
            Exception exSql = null;
            PluginSQLConn.OpenSqlConnection( _strNtfyConn, _nSqlCmdTimeout, null, false, out SqlConn, out exSql );
            if( SqlConn != null )
            {
                SqlCommand SqlCmd = null;

                try
                {
                    SqlCmd = SqlConn.CreateSqlStoredProc( "spaddnotificationevent" );

                    SqlParameter evt = new SqlParameter( "@eventtype", SqlDbType.Int );
                    evt.Value = nEventType;
                    SqlCmd.Parameters.Add( evt );

                    SqlParameter nid = new SqlParameter("@nativeid", SqlDbType.BigInt);
                    nid.Value = nNativeID;
                    SqlCmd.Parameters.Add(nid);

                    SqlParameter dt = new SqlParameter( "@eventdate", SqlDbType.DateTime );
                    // Event times are stored as UTC; the read paths convert them back with
                    // ToLocalTime.
                    dt.Value = dtEvent.ToUniversalDateTime();
                    SqlCmd.Parameters.Add( dt );

                    // A 0 bit and a 0 message ID tell the procedure that no change comment goes
                    // with this event; the overload taking nChgCommentMsgID sends 1 and a real ID
                    // instead.
                    SqlParameter chgid = new SqlParameter("@chgcommentexists", SqlDbType.Bit);
                    chgid.Value = 0;
                    SqlCmd.Parameters.Add( chgid );

                    SqlParameter msgid = new SqlParameter("@msgid", SqlDbType.Int);
                    msgid.Value = 0;
                    SqlCmd.Parameters.Add( msgid );

                    // Output parameter through which the procedure hands back the ID of the event
                    // row it created.
                    SqlParameter evid = new SqlParameter( "@notificationeventid", SqlDbType.Int );
                    evid.Direction = ParameterDirection.Output;
                    SqlCmd.Parameters.Add( evid );

                    SqlParameter spRet = new SqlParameter( "@errval", SqlDbType.Int );
                    spRet.Direction = ParameterDirection.ReturnValue;
                    SqlCmd.Parameters.Add( spRet );

                    // Output and return values can be read only after ExecuteNonQuery completes,
                    // which is why the two reads below come after it.
                    SqlCmd.ExecuteNonQuery();

                    // Casting the output value to int throws if the procedure leaves it null; that
                    // exception is caught below and turned into VaultDbException(1111).
                    nNotificationEventID = ( int )evid.Value;
                    ret = ( int )spRet.Value;
                }
                catch( Exception ex )
                {
                    // The exception is logged, then any failure becomes VaultDbException with code
                    // 1111, so a failed insert never returns normally.
                    SimpleLogger.Log.WriteLine( null, ex );
                    ret = 1111;
                    throw new VaultDbException( ret );
                }
                finally
                {
                    SqlConn.CloseConn();
                }
            }
            else
            {
                SimpleLogger.Log.WriteLine( null, exSql );
                // A connection that fails to open also throws, carrying the initial code 1101.
                throw new VaultDbException( ret );
            }

            return ret;
        }

        public int AddNotificationEvent( int nEventType, int [] nCoListIDs, VaultDateTime dtEvent, out int nNotificationEventID )
        {
            int ret = ( int )1101;
            nNotificationEventID = -1;

            PluginSQLConn SqlConn = null;
            Exception exSql = null;
            PluginSQLConn.OpenSqlConnection( _strNtfyConn, _nSqlCmdTimeout, null, false, out SqlConn, out exSql );
            if( SqlConn != null )
            {
                SqlCommand SqlCmd = null;

                try
                {
                    SqlCmd = SqlConn.CreateSqlStoredProc( "spaddnotificationevent" );

                    SqlParameter evt = new SqlParameter( "@eventtype", SqlDbType.Int );
                    evt.Value = nEventType;
                    SqlCmd.Parameters.Add( evt );

                    // Here @nativeid is bound as Int rather than BigInt because it carries the
                    // array length, not an ID.
                    SqlParameter nid = new SqlParameter("@nativeid", SqlDbType.Int);
                    nid.Value = nCoListIDs.Length;
                    SqlCmd.Parameters.Add(nid);

                    SqlParameter dt = new SqlParameter( "@eventdate", SqlDbType.DateTime );
                    dt.Value = dtEvent.ToUniversalDateTime();
                    SqlCmd.Parameters.Add( dt );

                    // csv list of coids
                    StringBuilder sbCsvCoids = new StringBuilder();
                    // A comma is written between entries but not after the last one, because of
                    // the i + 1 check.
                    for (int i = 0; i < nCoListIDs.Length; ++i )
                    {
                        sbCsvCoids.Append( nCoListIDs[ i ] );
                        if( i + 1 != nCoListIDs.Length )
                            sbCsvCoids.Append( "," );
                    }
                    // The parameter is declared with size -1, which means nvarchar(max), so long
                    // lists such as 40 six-digit IDs (279 characters) are sent whole.
                    SqlParameter coids = new SqlParameter( "@listids", SqlDbType.NVarChar, -1 );
                    coids.Value = sbCsvCoids.ToString();
                    SqlCmd.Parameters.Add( coids );

                    SqlParameter chgid = new SqlParameter( "@chgcommentexists", SqlDbType.Bit );
                    chgid.Value = 0;
                    SqlCmd.Parameters.Add( chgid );

                    SqlParameter msgid = new SqlParameter( "@msgid", SqlDbType.Int );
                    msgid.Value = 0;
                    SqlCmd.Parameters.Add( msgid );

                    SqlParameter evid = new SqlParameter( "@notificationeventid", SqlDbType.Int );
                    evid.Direction = ParameterDirection.Output;
                    SqlCmd.Parameters.Add( evid );

                    SqlParameter spRet = new SqlParameter( "@errval", SqlDbType.Int );
                    spRet.Direction = ParameterDirection.ReturnValue;
                    SqlCmd.Parameters.Add( spRet );

                    SqlCmd.ExecuteNonQuery();

                    nNotificationEventID = ( int )evid.Value;
                    ret = ( int )spRet.Value;
                }
                catch( Exception )
                {
                    ret = 1111;
                    throw new VaultDbException( ret );
                }
                finally
                {
                    SqlConn.CloseConn();
                }
            }
            else
            {
                SimpleLogger.Log.WriteLine( null, exSql );
                throw new VaultDbException( ret );
            }

            return ret;
        }

        public int AddNotificationEvent( int nEventType, long nNativeID, VaultDateTime dtEvent, int nChgCommentMsgID, out int nNotificationEventID )
        {
            int ret = ( int )1101;
            nNotificationEventID = -1;

            PluginSQLConn SqlConn = null;
            Exception exSql = null;
            PluginSQLConn.OpenSqlConnection( _strNtfyConn, _nSqlCmdTimeout, null, false, out SqlConn, out exSql );
            if( SqlConn != null )
            {
                SqlCommand SqlCmd = null;

                try
                {
                    SqlCmd = SqlConn.CreateSqlStoredProc( "spaddnotificationevent" );

                    SqlParameter evt = new SqlParameter( "@eventtype", SqlDbType.Int );
                    evt.Value = nEventType;
                    SqlCmd.Parameters.Add( evt );

                    SqlParameter nid = new SqlParameter("@nativeid", SqlDbType.BigInt);
                    nid.Value = nNativeID;
                    SqlCmd.Parameters.Add(nid);

                    SqlParameter dt = new SqlParameter( "@eventdate", SqlDbType.DateTime );
                    dt.Value = dtEvent.ToUniversalDateTime();
                    SqlCmd.Parameters.Add( dt );

                    SqlParameter chgid = new SqlParameter("@chgcommentexists", SqlDbType.Bit);
                    // A bit of 1 tells the procedure that @msgid names a real comment message.
                    chgid.Value = 1;
                    SqlCmd.Parameters.Add( chgid );

                    SqlParameter msgid = new SqlParameter("@msgid", SqlDbType.Int);
                    msgid.Value = nChgCommentMsgID;
                    SqlCmd.Parameters.Add( msgid );

                    SqlParameter evid = new SqlParameter( "@notificationeventid", SqlDbType.Int );
                    evid.Direction = ParameterDirection.Output;
                    SqlCmd.Parameters.Add( evid );

                    SqlParameter spRet = new SqlParameter( "@errval", SqlDbType.Int );
                    spRet.Direction = ParameterDirection.ReturnValue;
                    SqlCmd.Parameters.Add( spRet );

                    SqlCmd.ExecuteNonQuery();

                    nNotificationEventID = ( int )evid.Value;
                    ret = ( int )spRet.Value;
                }
                catch( Exception ex )
                {
                    SimpleLogger.Log.WriteLine( null, ex );
                    ret = 1111;
                    throw new VaultDbException( ret );
                }
                finally
                {
                    SqlConn.CloseConn();
                }
            }
            else
            {
                SimpleLogger.Log.WriteLine( null, exSql );
                throw new VaultDbException( ret );
            }

            return ret;
        }

        /// <summary>
        /// Records an event and then stores the XML of the deleted item's values under the new
        /// event ID. Both procedures run in order on one connection, and the second depends on the
        /// ID returned by the first.
        /// </summary>
        public int AddNotificationEvent( int nEventType, long nNativeID, VaultDateTime dtEvent, string strDeletedEventValuesXml, out int nNotificationEventID )
        {
            int ret = (int)1101;
            nNotificationEventID = -1;

            PluginSQLConn SqlConn = null;
            Exception exSql = null;
            PluginSQLConn.OpenSqlConnection( _strNtfyConn, _nSqlCmdTimeout, null, false, out SqlConn, out exSql );
            if( SqlConn != null )
            {
				// The command is declared inside each try block, so the two procedure calls use
				// separate SqlCommand objects on the same open connection.
				try
				{
					SqlCommand SqlCmd = SqlConn.CreateSqlStoredProc( "spaddnotificationevent" );

					SqlParameter evt = new SqlParameter( "@eventtype", SqlDbType.Int );
					evt.Value = nEventType;
					SqlCmd.Parameters.Add( evt );

					SqlParameter nid = new SqlParameter("@nativeid", SqlDbType.BigInt);
					nid.Value = nNativeID;
					SqlCmd.Parameters.Add(nid);

					SqlParameter dt = new SqlParameter( "@eventdate", SqlDbType.DateTime );
					dt.Value = dtEvent.ToUniversalDateTime();
					SqlCmd.Parameters.Add( dt );

					SqlParameter chgid = new SqlParameter("@chgcommentexists", SqlDbType.Bit);
					chgid.Value = 0;
					SqlCmd.Parameters.Add( chgid );

					SqlParameter msgid = new SqlParameter("@msgid", SqlDbType.Int);
					msgid.Value = 0;
					SqlCmd.Parameters.Add( msgid );

					SqlParameter evid = new SqlParameter( "@notificationeventid", SqlDbType.Int );
					evid.Direction = ParameterDirection.Output;
					SqlCmd.Parameters.Add( evid );

					SqlParameter spRet = new SqlParameter( "@errval", SqlDbType.Int );
					spRet.Direction = ParameterDirection.ReturnValue;
					SqlCmd.Parameters.Add( spRet );

					SqlCmd.ExecuteNonQuery();

					nNotificationEventID = ( int )evid.Value;
					// This return code decides whether the second procedure runs: only
					// ERROR_SUCCESS lets it go ahead.
					ret = ( int )spRet.Value;
				}
				catch( Exception ex )
				{
					SimpleLogger.Log.WriteLine( null, ex );
					ret = 1111;
					throw new VaultDbException( ret );
				}
				finally
				{
					// On success the connection is deliberately left open for
					// spsavedeletedeventvalues and is closed by the second block's finally. A
					// non-success return code closes it here, the second step is skipped, and that
					// code is returned.
					if (ret != (int)VaultReplErrors.ERROR_SUCCESS)
					{
						SqlConn.CloseConn();
					}
				}

				// An exception in the first block has already thrown, so this point is reached
				// only after the first procedure completed with some return code.
				if( ret == ( int ) VaultReplErrors.ERROR_SUCCESS )
				{
					try
					{
						SqlCommand SqlCmd = SqlConn.CreateSqlStoredProc("spsavedeletedeventvalues");

						SqlParameter evid = new SqlParameter( "@eventid", SqlDbType.Int );
						// The event ID from the first procedure links the saved XML to the event
						// just created.
						evid.Value = nNotificationEventID;
						SqlCmd.Parameters.Add( evid );

						// The XML is bound as NText, so its length is not capped by a declared
						// parameter size.
						SqlParameter xml = new SqlParameter( "@xml", SqlDbType.NText );
						xml.Value = strDeletedEventValuesXml;
						SqlCmd.Parameters.Add( xml );

						SqlParameter spRet = new SqlParameter( "@errval", SqlDbType.Int );
						spRet.Direction = ParameterDirection.ReturnValue;
						SqlCmd.Parameters.Add( spRet );

						SqlCmd.ExecuteNonQuery();

						// The method returns the second procedure's code. nNotificationEventID
						// keeps the first procedure's ID even when this second code is not
						// ERROR_SUCCESS.
						ret = ( int )spRet.Value;
					}
					catch( Exception ex )
					{
						SimpleLogger.Log.WriteLine( null, ex );
						ret = 1111;
						throw new VaultDbException( ret );
					}
					finally
					{
						SqlConn.CloseConn();
					}
				}
            }
            else
            {
                SimpleLogger.Log.WriteLine( null, exSql );
                throw new VaultDbException( ret );
            }

            return ret;
        }

        /// <summary>
        /// Asks the notification database to create per-user application notifications for one
        /// recorded event and returns the procedure's return value. All errors throw
        /// VaultDbException.
        /// </summary>
        public int GenerateApplicationNotifications( int nNotificationEventID, 
                                                     int nNotificationEventType, 
                                                     VaultDateTime dtNotificationEventDateTime,
                                                     int nEventUserID,
                                                     string strAuthTokenUserXml )
        {
            int ret = (int)1101;

            PluginSQLConn SqlConn = null;
            Exception exSql = null;
            PluginSQLConn.OpenSqlConnection( _strNtfyConn, _nSqlCmdTimeout, null, false, out SqlConn, out exSql );
            if( SqlConn != null )
            {
                try
                {
					SqlCommand SqlCmd = null;
                	// Only the two undo-checkout event types use the "withsecurity" procedure;
                	// every other type uses the plain one. Both receive the same five parameters.
                	if( nNotificationEventType == (int)NotificationEventType.eEventTypeSCCItemUndoCheckout ||
                    	nNotificationEventType == (int)NotificationEventType.eEventTypeSCCChecksumUndoCheckout )
                	{
                    	SqlCmd = SqlConn.CreateSqlStoredProc( "spgenerateapplicationnotificationswithsecurity" );
                	}
                	else
                	{
                    	SqlCmd = SqlConn.CreateSqlStoredProc("spgenerateapplicationnotifications");
					}

                    SqlParameter evid = new SqlParameter( "@notificationeventid", SqlDbType.Int );
                    evid.Value = nNotificationEventID;
                    SqlCmd.Parameters.Add( evid );

					SqlParameter evtype = new SqlParameter( "@notificationeventtype", SqlDbType.Int );
					evtype.Value = nNotificationEventType;
					SqlCmd.Parameters.Add( evtype );

					SqlParameter evdt = new SqlParameter("@notificationeventdatetime", SqlDbType.DateTime);
					// The event time is sent as UTC, like the times written by
					// AddNotificationEvent.
					evdt.Value = dtNotificationEventDateTime.ToUniversalDateTime();
					SqlCmd.Parameters.Add(evdt);

					SqlParameter evui = new SqlParameter( "@eventuserid", SqlDbType.Int );
					evui.Value = nEventUserID;
					SqlCmd.Parameters.Add( evui );

                    // XML describing the authorizing user, bound as NText so long documents are
                    // not truncated by a parameter size.
                    SqlParameter xml = new SqlParameter( "@xml", SqlDbType.NText );
                    xml.Value = strAuthTokenUserXml;
                    SqlCmd.Parameters.Add( xml );

                    SqlParameter spRet = new SqlParameter( "@errval", SqlDbType.Int );
                    spRet.Direction = ParameterDirection.ReturnValue;
                    SqlCmd.Parameters.Add( spRet );

                    SqlCmd.ExecuteNonQuery();

                    ret = ( int )spRet.Value;
                }
                catch( Exception)
                {
                    ret = 1111;
                    throw new VaultDbException( ret );
                }
                finally
                {
                    SqlConn.CloseConn();
                }
            }
            else
            {
                SimpleLogger.Log.WriteLine( null, exSql );
                throw new VaultDbException( ret );
            }
            return ret;
        }

        /// <summary>
        /// Lists the 64-bit IDs attached to a notification event, in the order the procedure
        /// returns them. On any failure the method throws, so callers never see the out list
        /// unassigned.
        /// </summary>
        public int GetCOListIDs( int nNotificationEventID, out List<long> listCOListIDs )
        {
            int ret = ( int )1101;

            PluginSQLConn SqlConn = null;
            Exception exSql = null;
            PluginSQLConn.OpenSqlConnection( _strNtfyConn, _nSqlCmdTimeout, null, false, out SqlConn, out exSql );
            if( SqlConn != null )
            {
                SqlDataReader SqlReader = null;
                try
                {
                    SqlCommand SqlCmd = null;

                    SqlCmd = SqlConn.CreateSqlStoredProc( "spgetcolistids" );

                    SqlParameter evid = new SqlParameter( "@notificationeventid", SqlDbType.Int );
                    evid.Value = nNotificationEventID;
                    SqlCmd.Parameters.Add( evid );

                    SqlParameter spRet = new SqlParameter( "@errval", SqlDbType.Int );
                    spRet.Direction = ParameterDirection.ReturnValue;
                    SqlCmd.Parameters.Add( spRet );

                    // SingleResult reads only the first result set; the return value is bound but
                    // this method reports ERROR_SUCCESS rather than reading it.
                    SqlReader = SqlCmd.ExecuteReader( CommandBehavior.SingleResult );
                    ret = 1104;

                    listCOListIDs = new List<long>();
                    if( SqlReader != null )
                    {
                        while( SqlReader.Read() )
                        {
                            // Each row contributes its first column read as a 64-bit value, so a
                            // non-bigint or null column throws and ends up as
                            // VaultDbException(1111).
                            listCOListIDs.Add( ( ( long )SqlReader.GetInt64( 0 ) ) );
                        }
                    }

                    ret = ( int )VaultReplErrors.ERROR_SUCCESS;
                }
                catch( Exception)
                {
                    ret = 1111;
                    throw new VaultDbException( ret );
                }
                finally
                {
                    SqlConn.CloseConn();
                }
            }
            else
            {
                SimpleLogger.Log.WriteLine( null, exSql );
                throw new VaultDbException( ret );
            }

            return ret;
        }
        /// <summary>
        /// Attempt to convert some of the common HTML tags to apply reasonable formatting
        /// </summary>
        private string ConvertHtmlToText( string strHtml )
        {
        	// A null or empty input skips the scan and returns the decoded empty string, "".
        	StringBuilder sb = new StringBuilder();
            if( !String.IsNullOrEmpty( strHtml ) )
            {
                // ix marks the first character not yet copied; nStart is the next '<' at or after
                // it.
                int ix = 0;
                int nStart = strHtml.IndexOf( '<', ix );
                int nEnd = -1;

                // Tag lengths are taken from the literals so that only an exact "<br>" or "<p>"
                // matches, not variants with attributes or a closing slash.
                int nBRTagLength = "<br>".Length;
                int nPTagLength = "<p>".Length;

                // A paragraph tag becomes two line breaks, a "<br>" becomes one.
                String closingParagraph = String.Format("{0}{0}", Environment.NewLine);

                if( nStart >= 0 )	// at least 1 tag in html string
                {
                    // Trace for "a<br>b<p>c<i>d</i>": "a" is copied, "<br>" adds a newline, "b" is
                    // copied, "<p>" adds two newlines, "c" is copied, "<i>" is dropped, "d" is
                    // copied and "</i>" is dropped, giving "a", newline, "b", two newlines, "cd".
                    while( nStart >= 0 )
                    {
                        if( ix < nStart )	// copy text prior to tag
                        {
                            sb.Append( strHtml.Substring( ix, nStart - ix ) );
                        }

                        nEnd = strHtml.IndexOf( '>', nStart );
                        // The scan stops at the first '<' with no later '>'.
                        if( nEnd < 0 )	// no closing > bail out
                            break;

                        // Tag length counts both brackets, e.g. "<br>" at index 1 with '>' at
                        // index 4 gives 4 - 1 + 1 = 4.
                        int nTagLength = nEnd - nStart + 1;

                        // String.Compare with ignoreCase false is case-sensitive, so "<BR>" or
                        // "<Br>" are dropped like any other unhandled tag rather than turned into
                        // a newline.
                        if( nTagLength == nBRTagLength && String.Compare( "<br>", strHtml.Substring( nStart, nBRTagLength ), false ) == 0 )
                        {
                            sb.Append( Environment.NewLine );
                        }
                        else if( nTagLength == nPTagLength && String.Compare( "<p>", strHtml.Substring( nStart, nPTagLength ), false ) == 0 )
                        {
                            sb.Append( closingParagraph );
                        }
                        // ignore other unhandled tags - no append

                        ix = nStart + nTagLength;
                        // The search resumes just past the '>' of the tag just handled, so text
                        // between tags is copied on the next pass.
                        nStart = strHtml.IndexOf( '<', ix );
                    }
                } // end at least 1 tag in html string
                // Copies whatever follows the last tag; when the string has no tags at all, ix is
                // still 0 and the whole input is copied.
                sb.Append( strHtml.Substring( ix ) );
            }

            // Decoding runs after tag removal, so an encoded "&lt;br&gt;" ends up as the literal
            // text "<br>" instead of a newline.
            return HttpUtility.HtmlDecode( sb.ToString() );
        }

        /// <summary>
        /// Fills a changeset notification in two phases: the transaction's repository, user,
        /// comment and items come from the source-control database, then the notification database
        /// says which items this notification covers. Only items it lists are kept, and a "..."
        /// entry is added when the list was cut at nDetailThreshold.
        /// </summary>
        private int GetNotificationItemDetails( int nUserID, int nNotificationID, int nDetailThreshold, ref NotifySCCChangeSet nscccs )
        {
            PluginSQLConn SqlConn = null;
            Exception exSql = null;
            PluginSQLConn.OpenSqlConnection( _strSccConn, _nSqlCmdTimeout, null, false, out SqlConn, out exSql );
            int ret = 1101;

            // The detail list is built before the connection opens so the second phase can filter
            // it; it is set to null when the first phase fails.
            List<VaultTxDetailHistoryItem> listDetails = new List<VaultTxDetailHistoryItem>();
            if( SqlConn != null )
            {
                SqlDataReader SqlReader = null;
                VaultDateTime dtTx = VaultDate.EmptyDate();
                VaultDateTime dtCreate = VaultDate.EmptyDate();

                try
                {
                    // get details for changeset
                    nscccs.ChangeSetComment = null;
                    SqlCommand Sql1Cmd = SqlConn.CreateSqlStoredProc( "sgvault.dbo.spgettxitemsbytxid" );

                    SqlParameter txid = new SqlParameter( "@txid", SqlDbType.BigInt );
                    txid.Value = nscccs.TxID;
                    Sql1Cmd.Parameters.Add( txid );

                    // The return-value parameter name comes from the connection's resource lookup
                    // instead of a literal "@errval".
                    SqlParameter spRet = new SqlParameter( SqlConn.GetDbResource( "ErrValParam" ), SqlDbType.Int );
                    spRet.Direction = ParameterDirection.ReturnValue;
                    Sql1Cmd.Parameters.Add( spRet );

                    SqlReader = Sql1Cmd.ExecuteReader( CommandBehavior.Default );
                    // ret stays 1104 unless the reader gets as far as the third result set;
                    // reaching that set counts as success even when it holds no rows.
                    ret = 1104;
                    if( SqlReader != null )
                    {
                        // Result set one holds repository ID and name. The name may be null, in
                        // which case Repository keeps its earlier value.
                        if( SqlReader.Read() )      // first recordset is the Repository ID and name
                        {
                            nscccs.RepID = SqlReader.GetInt32( 0 );
                            if( !SqlReader.IsDBNull( 1 ) )
                            {
                                nscccs.Repository = SqlReader.GetString( 1 );
                            }

                            if( SqlReader.NextResult() )
                            {
                                if( SqlReader.Read() )		// second recordset is the Tx date & user info
                                {
                                    DateTime dTx = SqlReader.GetDateTime( 0 );
                                    // Dates come back as UTC and are converted to local time
                                    // before being wrapped as VaultDateTime values.
                                    dtTx = new VaultDateTime( dTx.ToLocalTime(), VaultDateTime.LocalKind );
                                    DateTime dCreate = SqlReader.GetDateTime( 1 );
                                    dtCreate = new VaultDateTime( dCreate.ToLocalTime(), VaultDateTime.LocalKind );
                                    nscccs.UserID = SqlReader.GetInt32( 2 );
                                    nscccs.UserLogin = SqlReader.GetString( 3 );
                                    // The user name from this row is copied onto every detail item
                                    // below rather than onto the changeset itself.
                                    string strUserName = SqlReader.GetString( 4 );
                                    if( !SqlReader.IsDBNull( 5 ))
                                    {
                                        nscccs.ChangeSetComment = SqlReader.GetString( 5 );
                                    }

                                    if( SqlReader.NextResult() )    // third recordset contains all the details
                                    {
                                        VaultTxDetailHistoryItem vtdhi = null;
                                        while( SqlReader.Read() )
                                        {
                                            vtdhi = new VaultTxDetailHistoryItem();
                                            vtdhi.TxItem = SqlReader.GetInt32( 0 );
                                            vtdhi.ID = SqlReader.GetInt64( 1 );
                                            vtdhi.Version = SqlReader.GetInt64( 2 );
                                            vtdhi.ObjVerID = SqlReader.GetInt64( 3 );
                                            vtdhi.ObjectType = (ushort)SqlReader.GetInt16( 4 );
                                            // Type keeps only the low two bits of ObjectType, e.g.
                                            // ObjectType 6 (binary 110) gives Type 2.
                                            vtdhi.Type = (ushort)(vtdhi.ObjectType & 0x0003);
                                            vtdhi.RequestType = SqlReader.GetByte( 5 );
                                            vtdhi.ItemPath1 = SqlReader.GetString( 6 );
                                            vtdhi.ItemPath2 = SqlReader.GetString( 7 );
                                            if( !SqlReader.IsDBNull( 8 ) )
                                            {
                                                vtdhi.Comment = SqlReader.GetString( 8 );
                                            }
                                            vtdhi.Name = SqlReader.GetString( 9 );
                                            if( !SqlReader.IsDBNull( 10 ) )
                                            {
                                                vtdhi.OtherObjVerID = SqlReader.GetInt64( 10 );
                                            }
                                            DateTime dtModDate = SqlReader.GetDateTime( 11 );
                                            vtdhi.ModDate = new VaultDateTime( dtModDate.ToLocalTime(), VaultDateTime.LocalKind );
                                            vtdhi.Mergeable = SqlReader.GetInt16( 12 );
                                            // A non-positive EOL value is replaced by 1, e.g. 0
                                            // becomes 1 while 2 stays 2.
                                            if( SqlReader.GetInt16( 13 ) > 0 )
                                            {
                                                vtdhi.EOL = SqlReader.GetInt16( 13 );
                                            }
                                            else
                                            {
                                                vtdhi.EOL = 1;
                                            }
                                            if( !SqlReader.IsDBNull( 14 ) )
                                            {
                                                vtdhi.OtherID = SqlReader.GetInt64( 14 );
                                            }
                                            if( !SqlReader.IsDBNull( 15 ) )
                                            {
                                                vtdhi.OtherVersion = SqlReader.GetInt64( 15 );
                                            }
                                            // Transaction date, login and user name are copied
                                            // onto each item so every item can be shown without
                                            // the changeset.
                                            vtdhi.TxDate = dtTx;
                                            vtdhi.UserLogin = nscccs.UserLogin;
                                            vtdhi.UserName = strUserName;

                                            listDetails.Add( vtdhi );
                                        }

                                        ret = ( int )VaultReplErrors.ERROR_SUCCESS;
                                    }
                                }
                            }
                        }
                    }
                }
                catch( Exception )
                {
                    // Any read error, such as a null in a column read without an IsDBNull check,
                    // throws VaultDbException(1104) and skips the second phase.
                    ret = 1104;
                    throw new VaultDbException( ret );
                }
                finally
                {
                    if( SqlReader != null && !SqlReader.IsClosed )
                    {
                        SqlReader.Close();
                    }
                    SqlConn.CloseConn();
                }

                // When the three result sets were not all reached, the partial data is discarded
                // so the filtering phase below cannot run on it.
                if( ret != ( int )VaultReplErrors.ERROR_SUCCESS )
                {
                    dtTx = VaultDate.EmptyDate();
                    nscccs.ChangeSetComment = null;
                    listDetails = null;
                }
            }
            else
            {
                SimpleLogger.Log.WriteLine( null, exSql );
            }

            // The second phase runs only after a complete first phase. ret is reset to 1101 so
            // that a failed open in this phase is what gets returned.
            if( ret == ( int )VaultReplErrors.ERROR_SUCCESS )
            {
                PluginSQLConn SqlNofifyConn = null;
                Exception exNotifySql = null;
                PluginSQLConn.OpenSqlConnection( _strNtfyConn, _nSqlCmdTimeout, null, false, out SqlNofifyConn, out exNotifySql );
                ret = 1101;
                if( SqlNofifyConn != null )
                {
                    bool bOverThresholdItemsFound = false;
                    SqlDataReader SqlReader = null;
                    try
                    {
                        // The procedure name is qualified with the sgnotify database and runs on
                        // the notification connection; it returns the transaction item IDs covered
                        // by this notification.
                        SqlCommand SqlCmd = SqlNofifyConn.CreateSqlStoredProc( "sgnotify.dbo.spgetnotificationdetails" );

                        SqlParameter evid = new SqlParameter( "@notificationid", SqlDbType.Int );
                        evid.Value = nNotificationID;
                        SqlCmd.Parameters.Add( evid );

                        SqlParameter thresh = new SqlParameter( "@threshold", SqlDbType.Int );
                        thresh.Value = nDetailThreshold;
                        SqlCmd.Parameters.Add( thresh );

                        SqlParameter spRet = new SqlParameter( "@errval", SqlDbType.Int );
                        spRet.Direction = ParameterDirection.ReturnValue;
                        SqlCmd.Parameters.Add( spRet );

                        SqlReader = SqlCmd.ExecuteReader( CommandBehavior.SingleResult );
                        ret = 1104;

                        List<int> listSubItemIDs = new List<int>();
                        if( SqlReader != null )
                        {
                            while( SqlReader.Read() )
                            {
                                // After nDetailThreshold IDs have been taken, each further row
                                // adds -1 instead of its ID. With threshold 2 and rows 11, 12, 13,
                                // 14 the list is 11, 12, -1, -1 and the over-threshold flag is
                                // set.
                                if( listSubItemIDs.Count == nDetailThreshold )
                                {
                                    bOverThresholdItemsFound = true;
                                    listSubItemIDs.Add( -1 );
                                }
                                else
                                {
                                    // The 64-bit column is narrowed to int so it can be compared
                                    // with each item's TxItem.
                                    listSubItemIDs.Add( ( int )SqlReader.GetInt64( 0 ) );
                                }
                            }
                        }

                        List<VaultTxDetailHistoryItem> listSubItems = new List<VaultTxDetailHistoryItem>();
                        bool bFilter = false;
                        // Items whose TxItem is not in the list are collected first and removed in
                        // a second loop, because removing from listDetails while enumerating it
                        // would throw.
                        foreach( VaultTxDetailHistoryItem vtdhi in listDetails )
                        {
                            if( !listSubItemIDs.Contains( vtdhi.TxItem ) )
                            {
                                bFilter = true;
                                listSubItems.Add( vtdhi );
                            }
                        }
                        if( bFilter )
                        {
                            foreach( VaultTxDetailHistoryItem vtdhi in listSubItems )
                            {
                                listDetails.Remove( vtdhi );
                            }
                        }

                        // One placeholder item whose ItemPath1 is "..." is appended to mark that
                        // more items existed than were kept.
                        if( bOverThresholdItemsFound )
                        {
                            VaultTxDetailHistoryItem vtdhi = new VaultTxDetailHistoryItem();
                            vtdhi.ItemPath1 = "...";
                            listDetails.Add( vtdhi );
                        }

                        // ChangeSetItems is assigned only when something remains, so an empty
                        // result leaves the object's existing value.
                        if( listDetails.Count > 0 )
                        {
                            nscccs.ChangeSetItems = listDetails.ToArray();
                        }

                        ret = ( int )VaultReplErrors.ERROR_SUCCESS;
                    }
                    catch( Exception )
                    {
                        ret = 1104;
                        throw new VaultDbException( ret );
                    }
                    finally
                    {
                        if( SqlReader != null && !SqlReader.IsClosed )
                        {
                            SqlReader.Close();
                        }
                        SqlNofifyConn.CloseConn();
                    }
                }
                else
                {
                    SimpleLogger.Log.WriteLine( null, exNotifySql );
                }
            }

            return ret;
        }

        /// <summary>
        /// Fills a lock-change notification with one detail entry per returned row. Rows past
        /// nDetailThreshold become placeholders with FileID 0. User and repository are taken from
        /// the first row only when the caller left them unset (UserID 0, RepID -1).
        /// </summary>
        public int GetNotificationItemDetails(long nCOListID, int nNotificationID, bool bForDisplay, Int32 nDetailThreshold, ref NotifySCCLockChange nscclc )
        {
            PluginSQLConn SqlConn = null;

            Exception exSql = null;
            PluginSQLConn.OpenSqlConnection( _strSccConn, _nSqlCmdTimeout, null, false, out SqlConn, out exSql );
            int ret = 1101;

            if( SqlConn != null )
            {
                // Collects every row, placeholders included, and becomes SCCLockDetails once the
                // reader is exhausted.
                var details = new List<NotifySCCLockChangeDetailItem>();
                SqlDataReader SqlReader = null;
                try
                {
                    var count = 0;
                    // The procedure name is qualified with the sgnotify database although it is
                    // run on the source-control connection; the qualified name tells the server
                    // which database holds it.
                    var SqlCmd = SqlConn.CreateSqlStoredProc( "sgnotify.dbo.spgetscclockchangedetails" );
                    
                    var coid = new SqlParameter( "@colistid", SqlDbType.BigInt);
                    coid.Value = nCOListID;
                    SqlCmd.Parameters.Add( coid );

                    var nid = new SqlParameter( "@notificationid", SqlDbType.Int );
                    nid.Value = nNotificationID;
                    SqlCmd.Parameters.Add( nid );

                    var ysn = new SqlParameter( "@fordisplay", SqlDbType.Bit );
                    ysn.Value = bForDisplay;
                    SqlCmd.Parameters.Add( ysn );

                    SqlParameter thresh = new SqlParameter( "@threshold", SqlDbType.Int );
                    thresh.Value = nDetailThreshold;
                    SqlCmd.Parameters.Add( thresh );

                    // The return-value parameter name comes from the connection's resource lookup,
                    // as in the changeset overload.
                    var spRet = new SqlParameter( SqlConn.GetDbResource( "ErrValParam" ), SqlDbType.Int );
                    spRet.Direction = ParameterDirection.ReturnValue;
                    SqlCmd.Parameters.Add( spRet );

                    // ret becomes 1104 once the reader opens and ERROR_SUCCESS only after every
                    // row was read, so a null reader returns 1104.
                    SqlReader = SqlCmd.ExecuteReader( CommandBehavior.Default );
                    ret = 1104;
                    if( SqlReader != null )
                    {
                        NotifySCCLockChangeDetailItem nscclcdi = null;        // we only display files for lock change related notifications
                        while( SqlReader.Read() )
                        {
                            nscclcdi = new NotifySCCLockChangeDetailItem();
                            
                            if( count == nDetailThreshold )    // we've reached the item "threshold", over this will be omitted with a ... message in the email as to the presence of more items
                            {
                                nscclcdi.FileID = 0; // mark these items ignored by the message composition code
                            }
                            else    // process the item
                            {
                                nscclcdi.FileID = SqlReader.GetInt64( 0 ); // column spec is file id
                                nscclcdi.RepositoryPath = SqlReader.GetString( 1 );
                                nscclcdi.LockChangeType = SqlReader.GetByte( 2 );
                                // When the caller passed a non-zero UserID, each item gets only
                                // its own user name from column 4. Otherwise the first row
                                // supplies UserID and UserLogin, which makes UserID non-zero, so
                                // later rows take the first branch.
                                if( nscclc.UserID != 0 )
                                {
                                    nscclcdi.UserName = SqlReader.GetString( 4 );
                                }
                                else
                                {
                                    nscclc.UserID = SqlReader.GetInt32( 3 );
                                    nscclc.UserLogin = nscclcdi.UserName = SqlReader.GetString( 4 );
                                }
                                // Repository ID and name are taken from the first row only while
                                // RepID is still -1; later rows do not change them.
                                if( nscclc.RepID == -1 )
                                {
                                    nscclc.RepID = SqlReader.GetInt32( 5 );
                                    nscclc.Repository = SqlReader.GetString( 6 );
                                }
                                // Each row with a non-null column 7 overwrites ItemDateTime, so
                                // the last such row among those under the threshold decides the
                                // value.
                                if( !SqlReader.IsDBNull( 7 ) )
                                {
                                    DateTime dtOthers = SqlReader.GetDateTime( 7 );
                                    nscclc.ItemDateTime = new VaultDateTime( dtOthers.ToLocalTime(), VaultDateTime.LocalKind );
                                }
                            }
                            details.Add( nscclcdi );
                            ++count;
                        }

                        // Placeholder entries stay in the array, so its length equals the number
                        // of rows returned, e.g. 5 rows with threshold 3 give 3 real entries and 2
                        // with FileID 0.
                        nscclc.SCCLockDetails = details.ToArray();
                        ret = ( int )VaultReplErrors.ERROR_SUCCESS;
                    }
                }
                catch( Exception )
                {
                    ret = 1104;
                    throw new VaultDbException( ret );
                }
                finally
                {
                    if( SqlReader != null && !SqlReader.IsClosed )
                    {
                        SqlReader.Close();
                    }
                    SqlConn.CloseConn();
                }
            }
            else
            {
                SimpleLogger.Log.WriteLine( null, exSql );
            }

            return ret;
        }

        /// <summary>
        /// Looks up a login name in the master database and stores it with the given user ID on the
        /// notification item. The item is changed only when a row with a non-null login comes back.
        /// </summary>
        private int GetNotificationItemDetails( int nUserID, ref NotificationItem ni )
        {
            PluginSQLConn SqlConn = null;
            Exception exSql = null;
            PluginSQLConn.OpenSqlConnection( _strMstrConn, _nSqlCmdTimeout, null, false, out SqlConn, out exSql );
            int ret = 1101;

            if( SqlConn != null )
            {
                SqlDataReader SqlReader = null;
                try
                {
                    SqlCommand SqlCmd = SqlConn.CreateSqlStoredProc( "dbo.spgetlogin" );

                    SqlParameter evid = new SqlParameter( "@userid", SqlDbType.Int );
                    evid.Value = nUserID;
                    SqlCmd.Parameters.Add( evid );

                    SqlParameter spRet = new SqlParameter( SqlConn.GetDbResource( "ErrValParam" ), SqlDbType.Int );
                    spRet.Direction = ParameterDirection.ReturnValue;
                    SqlCmd.Parameters.Add( spRet );

                    SqlReader = SqlCmd.ExecuteReader( CommandBehavior.SingleResult );
                    // After the reader opens ret is 1104; this method has no step that changes it
                    // to ERROR_SUCCESS.
                    ret = 1104;
                    if( SqlReader != null )
                    {
                        // A missing row or a null login leaves ni's UserID and UserLogin as they
                        // were.
                        if( SqlReader.Read() && !SqlReader.IsDBNull( 0 ) )
                        {
                            ni.UserID = nUserID;
                            ni.UserLogin = SqlReader.GetString( 0 );
                        }
                    }
                }
                catch( Exception )
                {
                    ret = 1104;
                    throw new VaultDbException( ret );
                }
                finally
                {
                    if( SqlReader != null && !SqlReader.IsClosed )
                    {
                        SqlReader.Close();
                    }
                    SqlConn.CloseConn();
                }
            }
            else
            {
                SimpleLogger.Log.WriteLine( null, exSql );
            }

            return ret;
        }

        /// <summary>
        /// Fills a work-item notification from the work-item database: item fields from the first
        /// result set, description and details from the second. It then picks the acting user by
        /// event kind, and for a modification reads the change comment from the notification
        /// database. Exceptions are logged, not thrown, and show up only in the return code.
        /// </summary>
        public int GetNotificationItemDetails(int nUserID, int nNotificationEventID, ref NotifyWITItem nwiti)
        {
            // ret starts at ERROR_SUCCESS and is set to 1101 only once the connection is open and
            // the query is about to run.
            int ret = (int)VaultReplErrors.ERROR_SUCCESS;

            SqlDataReader SqlReader = null;
            PluginSQLConn SqlConn = null;
            Exception exSql = null;
            PluginSQLConn.OpenSqlConnection( _strWiConn, _nSqlCmdTimeout, null, false, out SqlConn, out exSql );

            if( SqlConn != null )
            {
                try
                {
                    // If the query throws, ret stays 1101, the exception is only logged, and the
                    // change-comment step below is skipped.
                    ret = 1101;
                    SqlCommand SqlCmd = SqlConn.CreateSqlStoredProc("splistitem");

                    SqlParameter itemid = new SqlParameter("@itemid", SqlDbType.Int);
                    itemid.Value = nwiti.ItemID;
                    SqlCmd.Parameters.Add(itemid);

                    SqlParameter authuid = new SqlParameter("@authuid", SqlDbType.Int);
                    authuid.Value = nUserID;
                    SqlCmd.Parameters.Add(authuid);

                    SqlParameter spRet = new SqlParameter("@@errval", SqlDbType.Int);
                    spRet.Direction = ParameterDirection.ReturnValue;
                    SqlCmd.Parameters.Add(spRet);

                    SqlReader = SqlCmd.ExecuteReader(CommandBehavior.Default);
                    if(SqlReader != null)
                    {
                        // Fields are read by fixed column positions; skipped positions are columns
                        // this method does not use.
                        if(SqlReader.Read())
                        {
                           	nwiti.ItemID = SqlReader.GetInt32(0);
                            nwiti.TypeID = SqlReader.GetInt32(2);
                            nwiti.Type = SqlReader.GetString(3);
                            nwiti.AccessType = SqlReader.GetInt32(4);
                            nwiti.Status = SqlReader.GetString(6);
                            nwiti.AssigneeID = SqlReader.GetInt32(7);
                            nwiti.Assignee = SqlReader.GetString(8);
                            nwiti.ResolverID = SqlReader.GetInt32(9);
                            nwiti.Resolver = SqlReader.GetString(10);
                            nwiti.ProjectID = SqlReader.GetInt32(11);
                            nwiti.Project = SqlReader.GetString(12);
                            nwiti.Category = SqlReader.GetString(14);
                            nwiti.Milestone = SqlReader.GetString(16);
                            nwiti.Priority = SqlReader.GetString(18);
                            nwiti.Platform = SqlReader.GetString(20);
							// TimeEstimate is set only when both value and unit are non-null,
							// formatted as "value unit", e.g. 3 and "Hours" give "3 Hours".
							if( !SqlReader.IsDBNull( 21 ) && 
								!SqlReader.IsDBNull( 23 ) )
							{
					           	nwiti.TimeEstimate = String.Format( "{0} {1}", SqlReader.GetInt32( 21 ),
								                                               SqlReader.GetString( 23 ) );
							}
							if (!SqlReader.IsDBNull(22))
							{
								nwiti.TimeEstimateUnitID = SqlReader.GetInt32(22);
							}
                            nwiti.ReporterID = SqlReader.GetInt32(25);
                            nwiti.Reporter = SqlReader.GetString(26);
                            // Created and the other dates are converted from the stored UTC to
                            // local time.
                            nwiti.Created = new VaultDateTime( SqlReader.GetDateTime(27).ToLocalTime(), VaultDateTime.LocalKind );

                            nwiti.LastModifiedUserID = SqlReader.GetInt32(28);
                            // A zero last-modified user ID means nobody has modified the item, so
                            // the name and date columns are not read; the same rule applies to the
                            // last-commented columns below.
                            if(nwiti.LastModifiedUserID != 0)
                            {
                                nwiti.LastModifiedUser = SqlReader.GetString(29);
                                nwiti.LastModified = new VaultDateTime( SqlReader.GetDateTime( 30 ).ToLocalTime(), VaultDateTime.LocalKind );
                            }
                            nwiti.LastCommentedUserID = SqlReader.GetInt32(31);
                            if(nwiti.LastCommentedUserID != 0)
                            {
                                nwiti.LastCommentedUser = SqlReader.GetString(32);
                                nwiti.LastCommented = new VaultDateTime( SqlReader.GetDateTime(33).ToLocalTime(), VaultDateTime.LocalKind );
                            }

                            if(!SqlReader.IsDBNull(34))
                                nwiti.Version = SqlReader.GetString(34);

                            if(!SqlReader.IsDBNull(35))
                                nwiti.Custom1 = SqlReader.GetString(35);

                            if(!SqlReader.IsDBNull(36))
                                nwiti.Custom2 = SqlReader.GetString(36);

                            if(!SqlReader.IsDBNull(37))
                                nwiti.DueDate = new VaultDateTime( SqlReader.GetDateTime( 37 ).ToLocalTime(), VaultDateTime.LocalKind );

                            if( !SqlReader.IsDBNull( 39 ) )
                            {
                                nwiti.Tags = SqlReader.GetString( 39 );
                            }

                            // The second result set holds the description and body text. Column 5
                            // decides the body handling: when it equals eDBFALSE the text is used
                            // as stored, and any other value sends it through ConvertHtmlToText.
                            if(SqlReader.NextResult() && SqlReader.Read())
                            {
                                int MessageID = SqlReader.GetInt32(0); // don't need... have it from eventid lookup
                                // A null description becomes an empty string rather than leaving
                                // the field unset.
                                nwiti.Description = (SqlReader[4] != DBNull.Value) 
                                	? SqlReader.GetString(4) : String.Empty;
                                if(SqlReader.GetInt32(5) == (int)Misc.HTMLIsSelQueryNotificationValue.eDBFALSE)
                                {
                                    nwiti.Details = SqlReader.GetString(6);
                                }
                                else
                                {
                                    nwiti.Details = this.ConvertHtmlToText(SqlReader.GetString(6));
                                }
                            }
                        }
                        // The reader is closed before the return value is read, because SqlClient
                        // fills ReturnValue parameters only after the reader is closed.
                        SqlReader.Close();
                        try
                        {
                            // The empty catch means a return value that cannot be cast to int
                            // leaves ret at 1101.
                            if( spRet.Value != null ) ret = ( int )spRet.Value;
                        }
                        catch
                        {
                        }
                    }
                }
                catch (Exception ex)
                {
                    SimpleLogger.Log.WriteLine( null, String.Format( "An exception was encountered retrieving work item notifications for user {0}.", nUserID ), ex );
                }
                finally
                {
                    if( SqlReader != null && !SqlReader.IsClosed )
                    {
                        SqlReader.Close();
                    }
                    SqlConn.CloseConn();
                }

                // The acting user depends on the event: a created or deleted item uses the
                // reporter, and a modified item uses the last modifier. Any other event leaves
                // UserID and UserLogin unchanged.
                if( nwiti.ItemEvent == ( uint )NotificationEventType.eEventTypeWITItemCreated )
                {
                    nwiti.UserID = nwiti.ReporterID;
                    nwiti.UserLogin = nwiti.Reporter;
                }
                else if( nwiti.ItemEvent == ( uint )NotificationEventType.eEventTypeWITItemModified )
                {
                    nwiti.UserID = nwiti.LastModifiedUserID;
                    nwiti.UserLogin = nwiti.LastModifiedUser;
                }
                else if( nwiti.ItemEvent == ( uint )NotificationEventType.eEventTypeWITItemDelete )
                {
                    nwiti.UserID = nwiti.ReporterID;
                    nwiti.UserLogin = nwiti.Reporter;
                }
            }
            else
            {
                SimpleLogger.Log.WriteLine( null, exSql );
            }

            if( ret == ( int )VaultReplErrors.ERROR_SUCCESS )
            {
				// The change comment is fetched only for modifications, and only when the item
				// read ended with ERROR_SUCCESS.
				if( nwiti.ItemEvent == ( uint )NotificationEventType.eEventTypeWITItemModified )
				{
					PluginSQLConn SqlNotifyConn = null;
					Exception exNotifySql = null;
					PluginSQLConn.OpenSqlConnection( _strNtfyConn, _nSqlCmdTimeout, null, false, out SqlNotifyConn, out exNotifySql );
					if( SqlNotifyConn != null )
					{
						try
						{
							// ret is set back to 1101 so that a failed comment read is reported
							// even though the item itself was read.
							ret = 1101;
							SqlCommand SqlCmd = SqlNotifyConn.CreateSqlStoredProc( "spgetworkitemchangecomment" );

							SqlParameter eventid = new SqlParameter( "@eventid", SqlDbType.Int );
							eventid.Value = nNotificationEventID;
							SqlCmd.Parameters.Add( eventid );

							SqlParameter spRet = new SqlParameter( "@@errval", SqlDbType.Int );
							spRet.Direction = ParameterDirection.ReturnValue;
							SqlCmd.Parameters.Add( spRet );

							SqlReader = SqlCmd.ExecuteReader( CommandBehavior.Default );
							// A missing row leaves the change-comment fields unset; the return
							// value is still read after the reader closes.
							if( SqlReader != null && SqlReader.Read() )
							{
								nwiti.ChangeCommentSubject = SqlReader.GetString( 0 );
								nwiti.ChangeCommentContent = SqlReader.GetString( 1 );
							}
							SqlReader.Close();
							try
							{
								if( spRet.Value != null ) ret = ( int )spRet.Value;
							}
							catch
							{
							}
						}
						catch( Exception ex )
						{
							SimpleLogger.Log.WriteLine( null, String.Format( "An exception was encountered retrieving work item notifications for user {0}.", nUserID ), ex );
						}
						finally
						{
							if( SqlReader != null && !SqlReader.IsClosed )
							{
								SqlReader.Close();
							}
							SqlNotifyConn.CloseConn();
						}
					}
					else
					{
						SimpleLogger.Log.WriteLine( null, exNotifySql );
					}
				}
            }

            return ret;
        }

        /// <summary>
        /// Rebuilds a deleted work item from name/value rows that the notification database kept
        /// for the event. Each row names a field and carries an int and a string, and the switch
        /// copies whichever of them that field uses. nUserID is captured only for the log message.
        /// </summary>
        private int GetNotificationItemDetails(int nNotificationEventID, ref NotifyWITItem nwiti)
        {
            int ret = (int)VaultReplErrors.ERROR_SUCCESS;

			// The caller must set nwiti.UserID before calling; it is used in the log text and
			// stays the acting user unless a "Modified By" row replaces it.
			int nUserID = nwiti.UserID;

			SqlDataReader SqlReader = null;
			PluginSQLConn SqlConn = null;
			Exception exSql = null;
			PluginSQLConn.OpenSqlConnection( _strNtfyConn, _nSqlCmdTimeout, null, false, out SqlConn, out exSql );

			if( SqlConn != null )
			{
				try
				{
					ret = 1101;
					SqlCommand SqlCmd = SqlConn.CreateSqlStoredProc("spgetdeletedeventvalues");

					SqlParameter eventid = new SqlParameter("@eventid", SqlDbType.Int);
					eventid.Value = nNotificationEventID;
					SqlCmd.Parameters.Add(eventid);

					SqlParameter spRet = new SqlParameter("@@errval", SqlDbType.Int);
					spRet.Direction = ParameterDirection.ReturnValue;
					SqlCmd.Parameters.Add(spRet);

					SqlReader = SqlCmd.ExecuteReader(CommandBehavior.Default);
					if (SqlReader != null)
					{
						while (SqlReader.Read())
						{
							String strFieldName  = SqlReader.GetString(0);
							// Every row must have non-null int and string columns, since GetInt32
							// and GetString throw on null; such a failure is logged and ret stays
							// 1101.
							int    nValue        = SqlReader.GetInt32(1);
							String strValue      = SqlReader.GetString(2);

							switch (strFieldName)
							{
								case "Type":
									nwiti.TypeID = nValue;
									nwiti.Type = strValue;
									break;
								case "Access Type":
									nwiti.AccessType = nValue;
									break;
								case "Status":
									nwiti.Status = strValue;
									break;
								case "Assignee":
									nwiti.AssigneeID = nValue;
									nwiti.Assignee = strValue;
									break;
								case "Resolver":
									nwiti.ResolverID = nValue;
									nwiti.Resolver = strValue;
									break;
								case "Project":
									nwiti.ProjectID = nValue;
									nwiti.Project = strValue;
									break;
								case "Category":
									nwiti.Category = strValue;
									break;
								case "Milestone":
									nwiti.Milestone = strValue;
									break;
								case "Priority":
									nwiti.Priority = strValue;
									break;
								case "Platform":
									nwiti.Platform = strValue;
									break;
								case "Reporter":
									nwiti.ReporterID = nValue;
									nwiti.Reporter = strValue;
									break;
								// "Modified By" sets both the acting user and the last-modified
								// user from the same row.
								case "Modified By":
									nwiti.UserID = nValue;
									nwiti.UserLogin = strValue;
									nwiti.LastModifiedUserID = nValue;
									nwiti.LastModifiedUser = strValue;
									break;
								// These names are read and ignored, as is any name not listed in
								// the switch.
								case "Date Created":	// not used
                                case "TimeEstimateValue":
                                case "TimeEstimateUnit":
									break;
								case "Version":
									nwiti.Version = strValue;
									break;
								case "Description":
									nwiti.Description = strValue;
									break;
								case "Details":
									nwiti.Details = strValue;
									break;
								case "Tags":
									nwiti.Tags = strValue;
									break;
							}
						}
						SqlReader.Close();
						try
						{
							if (spRet.Value != null)	ret = (int)spRet.Value;
						}
						catch { }
					}
				}
				catch (Exception ex)
				{
					SimpleLogger.Log.WriteLine(null, String.Format("An exception was encountered retrieving work item notifications for user {0}.", nUserID), ex);
				}
				finally
				{
					if (SqlReader != null && !SqlReader.IsClosed)
					{
						SqlReader.Close();
					}
					SqlConn.CloseConn();
				}
			}
			else
			{
				SimpleLogger.Log.WriteLine(null, exSql);
			}

	        return ret;
        }

        /// <summary>
        /// Fills a work-item comment notification from the work-item database by message ID, as
        /// seen by nUserID. With bCheckLoginAgainstOrig set and a different current user, the shown
        /// login names both the comment-table user and the current one. It returns 1 when no
        /// connection opens and 1101 when the read fails silently.
        /// </summary>
        public int GetNotificationItemDetails(int nUserID, bool bCheckLoginAgainstOrig, ref NotifyWITComment nwitc )
        {
            int ret = 1;

            PluginSQLConn SqlConn = null;
            Exception exSql = null;
            PluginSQLConn.OpenSqlConnection( _strWiConn, _nSqlCmdTimeout, null, false, out SqlConn, out exSql );

            if( SqlConn != null )
            {
                SqlDataReader SqlReader = null;
                try
                {
                    ret = 1101;
                    SqlCommand SqlCmd = SqlConn.CreateSqlStoredProc("spgetmessagetext");

                    SqlParameter authUid = new SqlParameter("@authuid", SqlDbType.Int);
                    authUid.Value = nUserID;
                    SqlCmd.Parameters.Add(authUid);

                    SqlParameter msgid = new SqlParameter("@msgid", SqlDbType.Int);
                    msgid.Value = nwitc.MsgID;
                    SqlCmd.Parameters.Add(msgid);

                    SqlParameter spRet = new SqlParameter("@@errval", SqlDbType.Int);
                    spRet.Direction = ParameterDirection.ReturnValue;
                    SqlCmd.Parameters.Add(spRet);

                    // SequentialAccess requires columns to be read in rising order; the reads
                    // below go from 0 to 16 in order, and reading a lower column after a higher
                    // one would throw.
                    SqlReader = SqlCmd.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
                    int nUserIDInCommentTable = 0;
                    string strUserLoginInInCommentTable = string.Empty;
                    if(SqlReader != null)
                    {
                        if(SqlReader.Read())
                        {
                            nwitc.ItemID = SqlReader.GetInt32(0);
                            nwitc.ItemDescription = !SqlReader.IsDBNull( 1 ) ? SqlReader.GetString( 1 ) : String.Empty;

                            nwitc.ProjectID = SqlReader.GetInt32(2);
                            nwitc.Project = SqlReader.GetString(3);

                            nwitc.AssigneeID = SqlReader.GetInt32(4);
                            nwitc.Assignee = SqlReader.GetString(5);

                            nwitc.ResolverID = SqlReader.GetInt32(6);
                            nwitc.Resolver = SqlReader.GetString(7);

                            nwitc.AccessType = SqlReader.GetInt32(8);

                            nwitc.MsgID = SqlReader.GetInt32(9);
                            nwitc.MsgSubject = SqlReader.IsDBNull( 10 ) ? String.Empty : SqlReader.GetString(10);
                            // When column 11 equals eDBFALSE the comment text is used as stored;
                            // any other value sends it through ConvertHtmlToText.
                            if(SqlReader.GetInt32(11)==(int)Misc.HTMLIsSelQueryNotificationValue.eDBFALSE)
                            {
                                nwitc.Msg = SqlReader.GetString(12);
                            }
                            else
                            {
                                nwitc.Msg = this.ConvertHtmlToText(SqlReader.GetString(12));
                            }
							// Columns 13 and 14 hold the user recorded in the comment table,
							// columns 15 and 16 the user now shown on the comment; each pair is
							// read only when its ID column is non-null.
							if( !SqlReader.IsDBNull(13) )
							{
								nUserIDInCommentTable = SqlReader.GetInt32(13);
								strUserLoginInInCommentTable = SqlReader.GetString(14);
							}
							if( !SqlReader.IsDBNull(15) )
							{
								nwitc.UserID = SqlReader.GetInt32(15);
								nwitc.UserLogin = SqlReader.GetString(16);
							}
                            // When the two user IDs differ, the login becomes the comment-table
                            // login followed by the current one. For example, comment-table login
                            // "userA" with ID 5 and current login "userB" with ID 9 gives "userA
                            // (original comment by userB)".
                            if( bCheckLoginAgainstOrig && (nUserIDInCommentTable != nwitc.UserID) )
                            {
                                nwitc.UserLogin = strUserLoginInInCommentTable + " (original comment by " + nwitc.UserLogin + ")";
                            }
                        }
                        SqlReader.Close();
                        try
                        {
                            if( spRet.Value != null ) ret = ( int )spRet.Value;
                        }
                        catch
                        {
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    if( SqlReader != null && !SqlReader.IsClosed )
                    {
                        SqlReader.Close();
                    }
                    SqlConn.CloseConn();
                }
            }
            else
            {
                SimpleLogger.Log.WriteLine( null, exSql );
            }
            return ret;
        }

        /// <summary>
        /// Rebuilds a deleted comment from the event's saved name/value rows in the notification
        /// database. If that succeeds and an item ID was found, it fills in item description and
        /// project from the work-item database. Exceptions in either step are swallowed and show up
        /// only as the return code.
        /// </summary>
        public int GetNotificationItemDetails(int nUserID, int nNotificationEventID, ref NotifyWITComment nwitc)
        {
            int ret = 1;

            PluginSQLConn SqlConn = null;
            Exception exSql = null;
            PluginSQLConn.OpenSqlConnection( _strNtfyConn, _nSqlCmdTimeout, null, false, out SqlConn, out exSql );

            if( SqlConn != null )
            {
                SqlDataReader SqlReader = null;

                try
                {
                    ret = 1101;
                    SqlCommand SqlCmd = SqlConn.CreateSqlStoredProc("spgetdeletedeventvalues");

                    SqlParameter eventid = new SqlParameter("@eventid", SqlDbType.Int);
                    eventid.Value = nNotificationEventID;
                    SqlCmd.Parameters.Add(eventid);

                    SqlParameter spRet = new SqlParameter("@@errval", SqlDbType.Int);
                    spRet.Direction = ParameterDirection.ReturnValue;
                    SqlCmd.Parameters.Add(spRet);

                    SqlReader = SqlCmd.ExecuteReader(CommandBehavior.Default);
                    if(SqlReader != null)
                    {
                        while(SqlReader.Read())
                        {
                            String strFieldName = SqlReader.GetString(0);
                            int    nValue       = SqlReader.GetInt32(1);
                            String strValue     = SqlReader.GetString(2);

                            switch(strFieldName)
                            {
                                case "Subject":
                                    nwitc.MsgSubject = strValue;
                                break;
                                case "Comment":
                                    nwitc.Msg = strValue;
                                break;
                                case "UserLogin":
                                    nwitc.UserLogin = strValue;
                                break;
                                case "ItemID":
                                    nwitc.ItemID = nValue;
                                break;
                                case "Access Type":
                                    nwitc.AccessType = nValue;
                                break;
                                // Only the project ID is kept from this row; the project name and
                                // item description come from the work-item lookup below.
                                case "Project":
                                    nwitc.ProjectID = nValue;
                                break;
                                case "Assignee":
                                    nwitc.AssigneeID = nValue;
                                    nwitc.Assignee = strValue;
                                break;
                                case "Resolver":
                                    nwitc.ResolverID = nValue;
                                break;
                            }
                        }
                        SqlReader.Close();
                        try
                        {
                            if( spRet.Value != null )ret = (int)spRet.Value;
                        }
                        catch { }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    if( SqlReader != null && !SqlReader.IsClosed )
                    {
                        SqlReader.Close();
                    }
                    SqlConn.CloseConn();
                }

                // The second lookup needs a successful first read and a positive item ID. ret is
                // reset to 1 so that a failed open returns 1 rather than the first step's success.
                if(ret == (int)VaultReplErrors.ERROR_SUCCESS && nwitc.ItemID > 0)
                {
                    ret = 1;
                    PluginSQLConn SqlWiCmd = null;
                    Exception exWiSql = null;
                    PluginSQLConn.OpenSqlConnection(_strWiConn, _nSqlCmdTimeout, null, false, out SqlWiCmd, out exWiSql);
                    if( SqlWiCmd != null )
                    {
                        try
                        {
                            ret = 1101;
                            SqlCommand SqlCmd = SqlWiCmd.CreateSqlStoredProc("spgetworkitemdescandproject");

                            SqlParameter itemid = new SqlParameter("@itemid", SqlDbType.Int);
                            itemid.Value = nwitc.ItemID;
                            SqlCmd.Parameters.Add(itemid);

                            SqlParameter spRet = new SqlParameter("@@errval", SqlDbType.Int);
                            spRet.Direction = ParameterDirection.ReturnValue;
                            SqlCmd.Parameters.Add(spRet);

                            SqlReader = SqlCmd.ExecuteReader(CommandBehavior.Default);

                            if(SqlReader != null)
                            {
                                if(SqlReader.Read())
                                {
                                    // Description, project ID and project name replace whatever
                                    // the saved values set.
                                    nwitc.ItemDescription = SqlReader.GetString(0);
                                    nwitc.ProjectID = SqlReader.GetInt32(1);
                                    nwitc.Project = SqlReader.GetString(2);
                                }
                                SqlReader.Close();
                                try
                                {
                                    if( spRet.Value != null ) ret = ( int )spRet.Value;
                                }
                                catch
                                {
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                        finally
                        {
                            if( SqlReader != null && !SqlReader.IsClosed )
                            {
                                SqlReader.Close();
                            }
                            SqlWiCmd.CloseConn();
                        }
                    }
                    else
                    {
                        SimpleLogger.Log.WriteLine( null, exWiSql );
                    }
                }
            }
            else
            {
                SimpleLogger.Log.WriteLine( null, exSql );
            }

			return ret;
		}

        /// <summary>
        /// Fills an attachment notification from the work-item database by attachment ID, as seen
        /// by nUserID. It returns 1 when no connection opens and the procedure's return value
        /// otherwise, with read errors swallowed.
        /// </summary>
        public int GetNotificationItemDetails(int nUserID, ref NotifyWITAttachment nwita)
        {
            int ret = 1;

            PluginSQLConn SqlConn = null;
            Exception exSql = null;
            PluginSQLConn.OpenSqlConnection( _strWiConn, _nSqlCmdTimeout, null, false, out SqlConn, out exSql );

            if( SqlConn != null )
            {
                ret = 1101;
                // The command and its parameters are built before the try, so an exception here is
                // not caught by the empty catch below.
                SqlCommand SqlCmd = SqlConn.CreateSqlStoredProc("spgetattachmentinfo");

                SqlParameter authUid = new SqlParameter("@authuid", SqlDbType.Int);
                authUid.Value = nUserID;
                SqlCmd.Parameters.Add(authUid);

                SqlParameter attId = new SqlParameter("@attid", SqlDbType.Int);
                attId.Value = nwita.AttID;
                SqlCmd.Parameters.Add(attId);

                SqlParameter spRet = new SqlParameter("@@errval", SqlDbType.Int);
                spRet.Direction = ParameterDirection.ReturnValue;
                SqlCmd.Parameters.Add(spRet);

                SqlDataReader SqlReader = null;

                try
                {
                    // As in the comment overload, SequentialAccess means columns 0 through 14 must
                    // be read in rising order, which the reads below follow.
                    SqlReader = SqlCmd.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
                    if(SqlReader != null)
                    {
                        if(SqlReader.Read())
                        {
                            nwita.ItemID = SqlReader.GetInt32(0);
                            nwita.ItemDescription = SqlReader.IsDBNull( 1 ) ? String.Empty : SqlReader.GetString(1);

                            nwita.ProjectID = SqlReader.GetInt32(2);
                            nwita.Project = SqlReader.GetString(3);

                            nwita.AssigneeID = SqlReader.GetInt32(4);
                            nwita.Assignee = SqlReader.GetString(5);

                            nwita.ResolverID = SqlReader.GetInt32(6);
                            nwita.Resolver = SqlReader.GetString(7);

                            nwita.AccessType = SqlReader.GetInt32(8);

                            nwita.MsgID = SqlReader.GetInt32(9);

                            nwita.AttID = SqlReader.GetInt32(10);
                            nwita.AttDescription = SqlReader.IsDBNull( 11 ) ? String.Empty : SqlReader.GetString(11);
                            nwita.AttFileName = SqlReader.GetString(12);

                            // Column 13 null means no uploader is recorded; UserID and UserLogin
                            // then keep their earlier values.
                            if(!SqlReader.IsDBNull(13))
                            {
                                nwita.UserID = SqlReader.GetInt32(13);
                                nwita.UserLogin = SqlReader.GetString(14);
                            }
                        }
                        SqlReader.Close();
                        try
                        {
                            if( spRet.Value != null ) ret = ( int )spRet.Value;
                        }
                        catch
                        {
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    if( SqlReader != null && !SqlReader.IsClosed )
                    {
                        SqlReader.Close();
                    }
                    SqlConn.CloseConn();
                }
            }
            else
            {
                SimpleLogger.Log.WriteLine( null, exSql );
            }

            return ret;
        }

		/// <summary>
		/// Deleted-attachment counterpart of the deleted-comment overload: saved name/value rows
		/// from the notification database first, then item description and project from the
		/// work-item database when an item ID was found.
		/// </summary>
		public int GetNotificationItemDetails( int nUserID, int nNotificationEventID, ref NotifyWITAttachment nwita )
		{
			int ret = 1;

			PluginSQLConn SqlConn = null;
			Exception exSql = null;
			PluginSQLConn.OpenSqlConnection( _strNtfyConn, _nSqlCmdTimeout, null, false, out SqlConn, out exSql );

			if( SqlConn != null )
			{
				SqlDataReader SqlReader = null;

				try
				{
					ret = 1101;
					SqlCommand SqlCmd = SqlConn.CreateSqlStoredProc( "spgetdeletedeventvalues" );

					SqlParameter eventid = new SqlParameter( "@eventid", SqlDbType.Int );
					eventid.Value = nNotificationEventID;
					SqlCmd.Parameters.Add( eventid );

					SqlParameter spRet = new SqlParameter( "@@errval", SqlDbType.Int );
					spRet.Direction = ParameterDirection.ReturnValue;
					SqlCmd.Parameters.Add( spRet );

					SqlReader = SqlCmd.ExecuteReader( CommandBehavior.Default );
					if( SqlReader != null )
					{
						while( SqlReader.Read() )
						{
							String strFieldName = SqlReader.GetString( 0 );
							int nValue = SqlReader.GetInt32( 1 );
							String strValue = SqlReader.GetString( 2 );

							switch( strFieldName )
							{
								case "AttachmentName":
									nwita.AttFileName = strValue;
									break;
								case "AttachmentDesc":
									nwita.AttDescription = strValue;
									break;
								case "UserLogin":
									nwita.UserLogin = strValue;
									break;
								case "ItemID":
									nwita.ItemID = nValue;
									break;
								case "Access Type":
									nwita.AccessType = nValue;
									break;
								case "Project":
									nwita.ProjectID = nValue;
									break;
								case "Assignee":
									nwita.AssigneeID = nValue;
									nwita.Assignee = strValue;
									break;
								case "Resolver":
									nwita.ResolverID = nValue;
									break;
							}
						}
						SqlReader.Close();
						try
						{
							if( spRet.Value != null ) ret = ( int )spRet.Value;
						}
						catch
						{
						}
					}
				}
				catch( Exception  )
				{
				}
				finally
				{
					if( SqlReader != null && !SqlReader.IsClosed )
					{
						SqlReader.Close();
					}
					SqlConn.CloseConn();
				}

				// As for deleted comments, the work-item lookup needs a successful first step and
				// a positive item ID, and ret is reset to 1 for a failed open.
				if( ret == ( int )VaultReplErrors.ERROR_SUCCESS && nwita.ItemID > 0 )
				{
					ret = 1;
					PluginSQLConn SqlWiCmd = null;
					Exception exWiSql = null;
					PluginSQLConn.OpenSqlConnection( _strWiConn, _nSqlCmdTimeout, null, false, out SqlWiCmd, out exWiSql );
					if( SqlWiCmd != null )
					{
						try
						{
							ret = 1101;
							SqlCommand SqlCmd = SqlWiCmd.CreateSqlStoredProc( "spgetworkitemdescandproject" );

							SqlParameter itemid = new SqlParameter( "@itemid", SqlDbType.Int );
							itemid.Value = nwita.ItemID;
							SqlCmd.Parameters.Add( itemid );

							SqlParameter spRet = new SqlParameter( "@@errval", SqlDbType.Int );
							spRet.Direction = ParameterDirection.ReturnValue;
							SqlCmd.Parameters.Add( spRet );

							SqlReader = SqlCmd.ExecuteReader( CommandBehavior.Default );

							if( SqlReader != null )
							{
								if( SqlReader.Read() )
								{
									nwita.ItemDescription = SqlReader.GetString( 0 );
									nwita.ProjectID = SqlReader.GetInt32( 1 );
									nwita.Project = SqlReader.GetString( 2 );
								}
								SqlReader.Close();
								try
								{
									if( spRet.Value != null ) ret = ( int )spRet.Value;
								}
								catch
								{
								}
							}
						}
						catch( Exception  )
						{
						}
						finally
						{
							if( SqlReader != null && !SqlReader.IsClosed )
							{
								SqlReader.Close();
							}
							SqlWiCmd.CloseConn();
						}
					}
					else
					{
						SimpleLogger.Log.WriteLine( null, exWiSql );
					}
				}
			}
			else
			{
				SimpleLogger.Log.WriteLine( null, exSql );
			}

			return ret;
		}

        // URLs have the form: <server base URL>/<work item directory>/ShowItem.aspx?pid=1&itemid=9
        private string CreateItemURL( string strVaultServerBaseURL, int nProjectID, int nItemID )
        {
            // An empty base URL yields an empty string, so callers can always assign the result to
            // ItemURL.
            string strUrl = String.Empty; // just return blank URL if we can't assemble a proper one

            if( !String.IsNullOrEmpty( strVaultServerBaseURL ) )
            {
                // The base is used as given, followed by the branded work-item directory, e.g.
                // project 3 and item 42 give the query "pid=3&itemid=42".
                strUrl = String.Format("{0}/{1}/ShowItem.aspx?pid={2}&itemid={3}", strVaultServerBaseURL, Brander.VirtualWorkItemDirName, nProjectID, nItemID);
            }

            return strUrl;
        }

        /// <summary>
        /// Reads a user's notifications for the given session and turns each row into a typed item,
        /// chosen by event type, appended to listItems. Each detail call opens its own connections
        /// while this reader stays open, so every row uses at least one more connection. The return
        /// value is the listing procedure's return value.
        /// </summary>
        public int GetNotificationItems( int nUserID, string strSessionID, string strVaultServerBaseURL, int nDetailThreshold, ref List<NotificationItem> listItems )
        {
            int ret = 1101;

            PluginSQLConn SqlConn = null;
            Exception exSql = null;
            PluginSQLConn.OpenSqlConnection( _strNtfyConn, _nSqlCmdTimeout, null, false, out SqlConn, out exSql );

            if( SqlConn != null )
            {
                SqlDataReader SqlReader = null;
                try
                {
                    SqlCommand SqlCmd = SqlConn.CreateSqlStoredProc("spgetnotificationitems");
	                SqlParameter userid = new SqlParameter( "@userid", SqlDbType.Int );
					userid.Value = nUserID;
					SqlCmd.Parameters.Add( userid );
					SqlParameter session = new SqlParameter( "@sessionid", SqlDbType.NVarChar, 256 );
					session.Value = strSessionID;
					SqlCmd.Parameters.Add( session );
					SqlParameter spRet = new SqlParameter("@errval", SqlDbType.Int);
					spRet.Direction = ParameterDirection.ReturnValue;
					SqlCmd.Parameters.Add(spRet);

                    SqlReader = SqlCmd.ExecuteReader( CommandBehavior.SingleResult );
	                while(SqlReader.Read())
	                {
		                NotificationItem ni = null;
		                int nAppNotificationID		= SqlReader.GetInt32( 0 );
		                // The event type is read as int and widened to ulong; the cases compare
		                // against the enum values cast to uint.
		                ulong nEventType			= (ulong)SqlReader.GetInt32( 1 );
						VaultDateTime dtEvent		= new VaultDateTime( SqlReader.GetDateTime( 2 ).ToLocalTime(), VaultDateTime.LocalKind );
		                // Depending on the event, the native ID is a user, transaction, work item,
		                // message or attachment ID.
		                long lEventNativeID			= SqlReader.GetInt64( 3 );
		                long lNotificationEventID	= SqlReader.GetInt64( 4 );
		                // The sixth column is passed as the notification ID to the changeset and
		                // lock-change detail calls.
		                int  nOtherID				= SqlReader.GetInt32( 5 );
		                switch(nEventType)
		                {
			                case (uint)NotificationEventType.eEventTypeSCCItemAdded:
				                ni = new NotificationItem(NotificationItem.NotificationSource.eItemChange, (uint)NotificationEventType.eEventTypeSCCItemAdded, dtEvent);
								// Added and checked-in items pass the native ID to the private
								// login lookup as the user ID.
								ret = GetNotificationItemDetails( (int)lEventNativeID, ref ni );
				                break;
			                case (uint)NotificationEventType.eEventTypeSCCItemCheckin:
				                ni = new NotificationItem(NotificationItem.NotificationSource.eItemChange, (uint)NotificationEventType.eEventTypeSCCItemCheckin, dtEvent);
								ret = GetNotificationItemDetails((int)lEventNativeID, ref ni );
				                break;
			                case (uint)NotificationEventType.eEventTypeSCCItemUndoCheckout:
				                NotifySCCChangeSet nscccs = new NotifySCCChangeSet(dtEvent);
				                nscccs.TxID = lEventNativeID;
				                // The detail call's code lands in ret, but ret is overwritten by
				                // the listing procedure's return value once all rows are read.
				                ret = GetNotificationItemDetails(nUserID, nOtherID, nDetailThreshold, ref nscccs);
				                ni = nscccs;
				                break;
			                case (uint)NotificationEventType.eEventTypeSCCChecksumUndoCheckout:
				                NotifySCCLockChange nscclc = new NotifySCCLockChange(dtEvent);
				                // The lock-change lookup receives the event's notification event
				                // ID as its list ID argument.
				                ret = GetNotificationItemDetails( lNotificationEventID, nOtherID, true, nDetailThreshold, ref nscclc );
				                ni = nscclc;
				                break;
			                case (uint)NotificationEventType.eEventTypeWITItemCreated:
				                NotifyWITItem nwitiCreated = new NotifyWITItem((uint)NotificationEventType.eEventTypeWITItemCreated, dtEvent);
				                nwitiCreated.ItemID = (int)lEventNativeID;        
				                // The work-item detail calls' return codes are ignored, so the URL
				                // is built from whatever ProjectID and ItemID hold after a failed
				                // lookup.
				                GetNotificationItemDetails(nUserID, nAppNotificationID, ref nwitiCreated);
				                nwitiCreated.ItemURL = CreateItemURL( strVaultServerBaseURL, nwitiCreated.ProjectID, nwitiCreated.ItemID );
					            ni = nwitiCreated;
				                break;
			                case (uint)NotificationEventType.eEventTypeWITItemModified:
				                NotifyWITItem nwitiModified = new NotifyWITItem((uint)NotificationEventType.eEventTypeWITItemModified, dtEvent);
				                nwitiModified.ItemID = (int)lEventNativeID;        
				                GetNotificationItemDetails(nUserID, nAppNotificationID, ref nwitiModified);
				                nwitiModified.ItemURL = CreateItemURL( strVaultServerBaseURL, nwitiModified.ProjectID, nwitiModified.ItemID );
					            ni = nwitiModified;
				                break;
			                case (uint)NotificationEventType.eEventTypeWITItemDelete:
				                NotifyWITItem nwitiDeleted = new NotifyWITItem((uint)NotificationEventType.eEventTypeWITItemDelete, dtEvent);
				                nwitiDeleted.ItemID = (int)lEventNativeID;
								// UserID is preset to the requesting user before the deleted-item
								// lookup, which uses it for logging and keeps it unless a
								// "Modified By" row replaces it.
								nwitiDeleted.UserID = nUserID;
				                GetNotificationItemDetails(nAppNotificationID, ref nwitiDeleted);
				                // A deleted item gets no link, because the item no longer exists
				                // to show.
				                nwitiDeleted.ItemURL = string.Empty;
					            ni = nwitiDeleted;
				                break;
		                    case (uint)NotificationEventType.eEventTypeWITCommentAdded:
			                    NotifyWITComment nwitcAdded = new NotifyWITComment((uint)NotificationEventType.eEventTypeWITCommentAdded, dtEvent);
								nwitcAdded.MsgID = (int)lEventNativeID;
				                GetNotificationItemDetails(nUserID, false, ref nwitcAdded);
			                    nwitcAdded.ItemURL = CreateItemURL( strVaultServerBaseURL, nwitcAdded.ProjectID, nwitcAdded.ItemID );
				                ni = nwitcAdded;
			                    break;
		                    case (uint)NotificationEventType.eEventTypeWITCommentModified:
			                    NotifyWITComment nwitcModified = new NotifyWITComment((uint)NotificationEventType.eEventTypeWITCommentModified, dtEvent);
								nwitcModified.MsgID = (int)lEventNativeID;
				                GetNotificationItemDetails(nUserID, true, ref nwitcModified);
			                    nwitcModified.ItemURL = CreateItemURL( strVaultServerBaseURL, nwitcModified.ProjectID, nwitcModified.ItemID );
				                ni = nwitcModified;
			                    break;
		                    case (uint)NotificationEventType.eEventTypeWITCommentDeleted:
								NotifyWITComment nwitcDeleted = new NotifyWITComment((uint)NotificationEventType.eEventTypeWITCommentDeleted, dtEvent);
								nwitcDeleted.MsgID = (int)lEventNativeID;
								GetNotificationItemDetails(nUserID, nAppNotificationID, ref nwitcDeleted );
								nwitcDeleted.ItemURL = CreateItemURL( strVaultServerBaseURL, nwitcDeleted.ProjectID, nwitcDeleted.ItemID );
								ni = nwitcDeleted;
								break;
		                    case (uint)NotificationEventType.eEventTypeWITAttachmentAdded:
								NotifyWITAttachment nwitaAdded = new NotifyWITAttachment((uint)NotificationEventType.eEventTypeWITAttachmentAdded, dtEvent);
								nwitaAdded.AttID = (int)lEventNativeID;
			                    GetNotificationItemDetails(nUserID, ref nwitaAdded);
								nwitaAdded.ItemURL = CreateItemURL( strVaultServerBaseURL, nwitaAdded.ProjectID, nwitaAdded.ItemID );
				                ni = nwitaAdded;
								break;
		                    case (uint)NotificationEventType.eEventTypeWITAttachmentModified:
								NotifyWITAttachment nwitaModified = new NotifyWITAttachment((uint)NotificationEventType.eEventTypeWITAttachmentModified, dtEvent);
			                    nwitaModified.AttID = (int)lEventNativeID;
			                    GetNotificationItemDetails(nUserID, ref nwitaModified);
			                    nwitaModified.ItemURL = CreateItemURL( strVaultServerBaseURL, nwitaModified.ProjectID, nwitaModified.ItemID );
				                ni = nwitaModified;
								break;
		                    case (uint)NotificationEventType.eEventTypeWITAttachmentDelete:
								NotifyWITAttachment nwitaDeleted = new NotifyWITAttachment((uint)NotificationEventType.eEventTypeWITAttachmentDelete, dtEvent);
			                    nwitaDeleted.AttID = (int)lEventNativeID;
			                    GetNotificationItemDetails(nUserID, nAppNotificationID, ref nwitaDeleted);
			                    nwitaDeleted.ItemURL = CreateItemURL( strVaultServerBaseURL, nwitaDeleted.ProjectID, nwitaDeleted.ItemID );
				                ni = nwitaDeleted;
			                    break;
		                }
                        // An event type matched by no case leaves ni null, and that null is still
                        // appended, so consumers of listItems must allow null entries.
                        listItems.Add(ni);
	                }
	                SqlReader.Close();
					// The listing procedure's return value is read after the reader closes and
					// becomes the method's result.
					ret = (int)spRet.Value;
                }
                catch (Exception ex)
                {
					SimpleLogger.Log.WriteLine(null, String.Format("Failed to retrieve notifications for user {0}", nUserID), ex);
					// Any exception, including a VaultDbException thrown by a detail call inside
					// the loop, is logged and rethrown as VaultDbException(1100).
					ret = 1100;
					throw new VaultDbException( ret );
                }
                finally
                {
                    if( SqlReader != null && !SqlReader.IsClosed )
                    {
                        SqlReader.Close();
                    }
                    SqlConn.CloseConn();
                }
            }
            else
            {
                SimpleLogger.Log.WriteLine( null, exSql );
				// Unlike several read methods here, a failed open also throws, with code 1101.
				throw new VaultDbException( ret );
            }

            return ret;
        }

		/// <summary>
		/// Runs the notification-data purge procedure and returns its return value; a failed open
		/// is only logged and returns 1101.
		/// </summary>
		public int PurgeNotificationData()
		{
			int ret = 1101;

			PluginSQLConn SqlConn = null;
			Exception exSql = null;
			PluginSQLConn.OpenSqlConnection( _strNtfyConn, _nSqlCmdTimeout, null, false, out SqlConn, out exSql );

			if( SqlConn != null )
			{
				try
				{
					SqlCommand SqlCmd = SqlConn.CreateSqlStoredProc( "sppurgenotificationdata" );

					SqlParameter spRet = new SqlParameter( "@errval", SqlDbType.Int );
					spRet.Direction = ParameterDirection.ReturnValue;
					SqlCmd.Parameters.Add( spRet );

					SqlCmd.ExecuteNonQuery();

					ret = ( int )spRet.Value;
				}
				catch (Exception)
				{
					ret = 1100;
					// Procedure errors throw VaultDbException(1100) after the finally block closes
					// the connection.
					throw new VaultDbException( ret );
				}
				finally
				{
					SqlConn.CloseConn();
				}
			}
			else
			{
				SimpleLogger.Log.WriteLine( null, exSql );
			}

			return ret;
		}

        /// <summary>
		/// After an ApplicationNotification record has been compiled for a NotificationEvent. A
		/// Notification Service calls here for the NotificationEvent associated with the
		/// ApplicationNotification record that was just processed to mark the event complete.
		/// </summary>
		/// <param name="nNotificationEventID">Notification Event ID that has been processed.</param>
		/// <returns>0 if successful.  > 0 if failed</returns>
		/// <seealso cref="VaultReplErrors"/>
		public int MarkEventProcessed(int nNotificationEventID)
		{
			// A failed open is logged and returns 1101 without throwing, while a procedure error
			// throws with 1100.
			int ret = 1101;

			PluginSQLConn SqlConn = null;
			Exception exSql = null;
			PluginSQLConn.OpenSqlConnection( _strNtfyConn, _nSqlCmdTimeout, null, false, out SqlConn, out exSql );

            if( SqlConn != null )
            {
                try
                {
                    SqlCommand SqlCmd = SqlConn.CreateSqlStoredProc("spmarkeventprocessed");

		            SqlParameter eventid = new SqlParameter("@eventid", SqlDbType.Int);
		            eventid.Value = nNotificationEventID;
		            SqlCmd.Parameters.Add(eventid);

		            SqlParameter spRet = new SqlParameter("@errval", SqlDbType.Int);
		            spRet.Direction = ParameterDirection.ReturnValue;
		            SqlCmd.Parameters.Add(spRet);

		            SqlCmd.ExecuteNonQuery();

		            ret = (int)spRet.Value;
                }
                catch (Exception)
                {
					ret = 1100;
					throw new VaultDbException( ret );
	            }
	            finally
	            {
		            SqlConn.CloseConn();
	            }
			}
			else
			{
				SimpleLogger.Log.WriteLine( null, exSql );
			}
            return ret;
        }

        /// <summary>
        /// used to get a list of users (contacts of project) who would have access to a workitem WITHIN user permissions of the search query
        /// </summary>
        /// <param name="nNotificationEventID">the notification event we're processing</param>
        /// <param name="nProjectID">the workitem's project</param>
        /// <param name="nItemID">the workitem's item ID (for access list check) or -1 for "filterless" query (i.e. participate in ALL projects)</param>
        /// <param name="listEventSubscribers">&lt;out&gt; list of userIDs</param>
        /// <returns>0 if successful.  > 0 if failed</returns>
        public int GetEventSubscribers(int nNotificationEventID, int nProjectID, int nItemID, out List<int> listEventSubscribers)
        {
			int ret = 1101;
			// The list is created before the connection is attempted, so callers get a non-null,
			// possibly empty list even when the method returns an error code.
			listEventSubscribers = new List<int>();

			PluginSQLConn SqlConn = null;
			Exception exSql = null;
			PluginSQLConn.OpenSqlConnection( _strNtfyConn, _nSqlCmdTimeout, null, false, out SqlConn, out exSql );

			if( SqlConn != null )
			{
                SqlDataReader SqlReader = null;
                try
                {
                    SqlCommand SqlCmd = SqlConn.CreateSqlStoredProc("spgetnotificationeventsubscribers");
			        SqlParameter evid = new SqlParameter("@eventid", SqlDbType.Int);
		            evid.Value = nNotificationEventID;
		            SqlCmd.Parameters.Add(evid);

		            SqlParameter projid = new SqlParameter("@projectid", SqlDbType.Int);
		            projid.Value = nProjectID;
		            SqlCmd.Parameters.Add(projid);

					SqlParameter itemid = new SqlParameter("@itemid", SqlDbType.Int);
					itemid.Value = nItemID;
					SqlCmd.Parameters.Add(itemid);

		            SqlParameter spRet = new SqlParameter("@errval", SqlDbType.Int);
		            spRet.Direction = ParameterDirection.ReturnValue;
		            SqlCmd.Parameters.Add(spRet);

		            SqlReader = SqlCmd.ExecuteReader(CommandBehavior.SingleResult);
					if (SqlReader != null)
					{
						while (SqlReader.Read())
						{
							// Each row contributes its first column as a subscriber user ID;
							// duplicate IDs are kept if the procedure returns them.
							listEventSubscribers.Add(SqlReader.GetInt32(0));
						}
						SqlReader.Close();
						// The return value is read after the reader closes. A null reader would
						// leave ret at 1101.
						ret = (int)spRet.Value;
					}
                }
                catch (Exception)
                {
					ret = 1100;
					throw new VaultDbException( ret );
                }
                finally
                {
					if( SqlReader != null && !SqlReader.IsClosed )
					{
						SqlReader.Close();
					}
                    SqlConn.CloseConn();
                }
			}
			else
			{
				SimpleLogger.Log.WriteLine( null, exSql );
			}

			return ret;
		}

		/// <summary>
		/// Gets a list of users who are currently subscribed to a given project whether they are
		/// authorized to the project or not.
		/// </summary>
		/// <param name="nNotificationEventID">ID of the event prompting the need for this info.</param>
		/// <param name="nProjectID">Project ID of the event.</param>
		/// <param name="nItemTypeID">Type of work item.</param>
		/// <param name="htProjectSubscriptions">Hashtable containing listing of users subscribed to the project whether they are authorized to the event project or not.</param>
		/// <returns>0 if successful. > 0 otherwise.</returns>
		public int GetProjectSubscriptions( int nNotificationEventID, int nProjectID, int nItemTypeID, out Dictionary<int, NotifyProjectSubscription> htProjectSubscriptions )
        {
			int ret = 1101;

	        // The dictionary is always assigned, so callers get an empty one when no subscriptions
	        // are read.
	        htProjectSubscriptions = new Dictionary<int, NotifyProjectSubscription>();

			PluginSQLConn SqlConn = null;
			Exception exSql = null;
			PluginSQLConn.OpenSqlConnection( _strNtfyConn, _nSqlCmdTimeout, null, false, out SqlConn, out exSql );

            if( SqlConn != null )
            {
                SqlDataReader SqlReader = null;
                try
                {
                    SqlCommand SqlCmd = SqlConn.CreateSqlStoredProc("spgetprojectsubscribers");

		            SqlParameter evid = new SqlParameter("@eventid", SqlDbType.Int);
					evid.Value = nNotificationEventID;
					SqlCmd.Parameters.Add(evid);

		            SqlParameter projid = new SqlParameter("@projectid", SqlDbType.Int);
		            projid.Value = nProjectID;
		            SqlCmd.Parameters.Add(projid);

		            SqlParameter itemtypeid = new SqlParameter("@itemtypeid", SqlDbType.Int);
		            itemtypeid.Value = nItemTypeID;
		            SqlCmd.Parameters.Add(itemtypeid);

		            SqlParameter spRet = new SqlParameter("@errval", SqlDbType.Int);
		            spRet.Direction = ParameterDirection.ReturnValue;
		            SqlCmd.Parameters.Add(spRet);

		            // SequentialAccess means columns 0 to 8 must be read in rising order; rows
		            // skipped for lacking an email never read columns 5 to 8, which sequential
		            // access allows.
		            SqlReader = SqlCmd.ExecuteReader(CommandBehavior.SequentialAccess);
					if (SqlReader != null)
					{
						// project ID
						if (SqlReader.Read())
						{
							// The first result set replaces nProjectID with the project ID the
							// procedure resolves; the comparison below uses this value, not the
							// argument.
							nProjectID = SqlReader.GetInt32(0);
						}

						if (SqlReader.NextResult())
						{
							while (SqlReader.Read())
							{
								int nProjSubscriptionID = SqlReader.GetInt32(0);
								int nUserID = SqlReader.GetInt32(1);
								String strUserName = SqlReader.GetString(2);
								String strUserLogin = SqlReader.GetString(3);
								String strEmailAddr = SqlReader.IsDBNull(4) ? String.Empty : SqlReader.GetString(4);
								// Subscribers without an email address are skipped entirely.
								if (strEmailAddr.Length > 0)
								{
									// For event project 12 and user 7 with subscription rows 3 and
									// 12: if 3 comes first it is stored and later replaced by 12;
									// if 12 comes first, row 3 is skipped because the user is
									// already present and 3 is not 12.
									if (nProjSubscriptionID == nProjectID || !htProjectSubscriptions.ContainsKey(nUserID))		// the hash contains 1 entry per user preferring personal subscriptions over global subscritions
									{
										// The integer flags are turned into booleans with
										// BitAndIntConverter, and column 7 is cast straight to
										// NotifyAction.
										bool bNotifyOnAttachment		= BitAndIntConverter.ConvertToBool(SqlReader.GetInt32(5));
										int nNotifyTriggerOption		= SqlReader.GetInt32(6);
										NotifyAction nNotifyAction	= (NotifyAction)SqlReader.GetInt32(7);
										bool bAttachedFiles			= BitAndIntConverter.ConvertToBool(SqlReader.GetInt32(8));

										NotifyProjectSubscription nrs = new NotifyProjectSubscription(nUserID, nProjSubscriptionID, strUserName, strUserLogin, strEmailAddr, bNotifyOnAttachment, nNotifyTriggerOption, nNotifyAction, bAttachedFiles);

										NotifyProjectSubscription nrsOld = null;
										// The old entry is removed before Add, because
										// Dictionary.Add throws on a key that is already present.
										if (htProjectSubscriptions.TryGetValue(nUserID, out nrsOld))
										{
											htProjectSubscriptions.Remove(nUserID);
										}

										htProjectSubscriptions.Add(nUserID, nrs);
									}
								}
							}
							// ret is set only when the second result set exists; without it the
							// method returns 1101.
							SqlReader.Close();
							ret = ( int )spRet.Value;
						}
					}
                }
                catch (Exception)
                {
					ret = 1100;
					throw new VaultDbException( ret );
                }
                finally
                {
                    if( SqlReader != null && !SqlReader.IsClosed )
                    {
                        SqlReader.Close();
                    }
                    SqlConn.CloseConn();
                }
            }
            else
            {
                SimpleLogger.Log.WriteLine( null, exSql );
            }
            return ret;
        }

		public int GetNotificationEventDetails(int nNotificationEventID, 
            out string strUserName, out VaultDateTime dtEventDateTime )
		{
			// The outputs get defaults first: an empty name and VaultDate.EmptyDate, which are
			// kept when no row is returned.
			int ret = 1101;
			strUserName = String.Empty;
			dtEventDateTime = VaultDate.EmptyDate();

			PluginSQLConn SqlConn = null;
			Exception exSql = null;
			PluginSQLConn.OpenSqlConnection( _strNtfyConn, _nSqlCmdTimeout, null, false, out SqlConn, out exSql );

			if( SqlConn != null )
			{
				SqlDataReader SqlReader = null;
				try
				{
					SqlCommand SqlCmd = SqlConn.CreateSqlStoredProc( "spgetnotificationeventdetails" );

					SqlParameter eventid = new SqlParameter( "@eventid", SqlDbType.Int );
					eventid.Value = nNotificationEventID;
					SqlCmd.Parameters.Add( eventid );

					SqlParameter spRet = new SqlParameter( "@errval", SqlDbType.Int );
					spRet.Direction = ParameterDirection.ReturnValue;
					SqlCmd.Parameters.Add( spRet );

					SqlReader = SqlCmd.ExecuteReader( CommandBehavior.SingleResult );
					if( SqlReader != null )
					{
						if( SqlReader.Read() )
						{
							// user name
							if( !SqlReader.IsDBNull( 0 ) )
							{
								strUserName = SqlReader.GetString( 0 );
							}
							else
							{
								// A null user name is replaced by the fixed text "(name
								// unavailable)".
								strUserName = "(name unavailable)";
							}

							// dateTime
							dtEventDateTime = new VaultDateTime( SqlReader.GetDateTime( 1 ).ToLocalTime(), VaultDateTime.LocalKind );
						}
						SqlReader.Close();
						ret = ( int )spRet.Value;
					}
				}
				catch( Exception )
				{
					ret = 1100;
					throw new VaultDbException( ret );
				}
				finally
				{
					if( SqlReader != null && !SqlReader.IsClosed )
					{
						SqlReader.Close();
					}
					SqlConn.CloseConn();
				}
			}
			else
			{
				SimpleLogger.Log.WriteLine( null, exSql );
			}

			return ret;
		}
		
		/// <summary>
		/// Adds the watchers returned for a repository and user to the caller's dictionary, grouped
		/// by watched object ID. Existing entries are extended, not cleared.
		/// </summary>
		public int GetWatchers(int nRepID, int nUserID, ref Dictionary<long, List<VaultWatcher>> hashWatchers )
		{
			int ret = 1101;

			PluginSQLConn SqlConn = null;
			Exception exSql = null;
			PluginSQLConn.OpenSqlConnection( _strSccConn, _nSqlCmdTimeout, null, false, out SqlConn, out exSql );

			if( SqlConn != null )
			{
				SqlDataReader SqlReader = null;
				try
				{
					SqlCommand SqlCmd = SqlConn.CreateSqlStoredProc("splistwatchers");

					SqlParameter repid = new SqlParameter("@repid", SqlDbType.Int);
					repid.Value = nRepID;
					SqlCmd.Parameters.Add(repid);

					SqlParameter userid = new SqlParameter("@userid", SqlDbType.Int);
					userid.Value = nUserID;
					SqlCmd.Parameters.Add(userid);

					SqlParameter spRet = new SqlParameter("@errval", SqlDbType.Int);
					spRet.Direction = ParameterDirection.ReturnValue;
					SqlCmd.Parameters.Add(spRet);

					SqlReader = SqlCmd.ExecuteReader(CommandBehavior.SingleResult);
					if (SqlReader != null)
					{
						while (SqlReader.Read())
						{
							VaultWatcher vw = new VaultWatcher();
							vw.UserID = SqlReader.GetInt32(0);
							vw.ID = SqlReader.GetInt64(1);

							// WatcherType 0 = VaultWatcherType.Item, 1 = VaultWatcherType.Folder
							int nWatcherType = SqlReader.GetInt32(2);
							// Only the exact Item value maps to Item; every other value, such as 1
							// or 7, becomes Folder.
							if (nWatcherType == (int)VaultWatcherType.Item)
								vw.WatcherType = VaultWatcherType.Item;
							else
								vw.WatcherType = VaultWatcherType.Folder;

							List<VaultWatcher> vWatchers = null;
							// The first watcher for an object ID creates that ID's list; later
							// ones for the same ID are appended to it.
							if (!hashWatchers.TryGetValue(vw.ID, out vWatchers))
							{
								vWatchers = new List<VaultWatcher>();
								vWatchers.Add(vw);
								hashWatchers.Add(vw.ID, vWatchers);
							}
							else
							{
								vWatchers.Add(vw);
							}
						}
						SqlReader.Close();
						ret = (int)spRet.Value;
					}
				}
				catch (Exception)
				{
					ret = 1100;
					throw new VaultDbException( ret );
				}
				finally
				{
					if (SqlReader != null && !SqlReader.IsClosed)
					{
						SqlReader.Close();
					}
					SqlConn.CloseConn();
				}
			}
			else
			{
				SimpleLogger.Log.WriteLine( null, exSql );
			}

			return ret;
		}

		/// <summary>
		/// Adds the subscriber IDs for a transaction to the caller's dictionary, grouped by trigger
		/// option. Existing lists are extended and duplicate IDs are kept.
		/// </summary>
		public int GetSubscriptions(long nTxID, ref Dictionary<int, List<int>> hashSubscriptions)
		{
			int ret = 1101;
			int nSubscriberID = 0;
			short nNotifyTriggerOption = 0;

			PluginSQLConn SqlConn = null;
			Exception exSql = null;
			PluginSQLConn.OpenSqlConnection( _strNtfyConn, _nSqlCmdTimeout, null, false, out SqlConn, out exSql );

			if( SqlConn != null )
			{
				SqlDataReader SqlReader = null;
				try
				{
					SqlCommand SqlCmd = SqlConn.CreateSqlStoredProc("spgetsubscriptions");

					SqlParameter txid = new SqlParameter("@txid", SqlDbType.BigInt);
					txid.Value = nTxID;
					SqlCmd.Parameters.Add(txid);

					SqlParameter spRet = new SqlParameter("@errval", SqlDbType.Int);
					spRet.Direction = ParameterDirection.ReturnValue;
					SqlCmd.Parameters.Add(spRet);

					SqlReader = SqlCmd.ExecuteReader(CommandBehavior.SingleResult);
					if (SqlReader != null)
					{
						while (SqlReader.Read())
						{
							// The trigger option is read as a byte and stored in a short, which
							// widens to the int key, e.g. byte 2 gives key 2.
							nNotifyTriggerOption = (short)SqlReader.GetByte(0);
							nSubscriberID = SqlReader.GetInt32(1);

							List<int> vSubscribers = null;
							if (!hashSubscriptions.TryGetValue(nNotifyTriggerOption, out vSubscribers))
							{
								vSubscribers = new List<int>();
								vSubscribers.Add(nSubscriberID);
								hashSubscriptions.Add(nNotifyTriggerOption, vSubscribers);
							}
							else
							{
								vSubscribers.Add(nSubscriberID);
							}
						}

						SqlReader.Close();

						ret = (int)spRet.Value;
					}
				}
				catch( Exception )
				{
					ret = 1100;
					throw new VaultDbException( ret );
				}
				finally
				{
					if( SqlReader != null && !SqlReader.IsClosed )
					{
						SqlReader.Close();
					}
					SqlConn.CloseConn();
				}
			}
			else
			{
				SimpleLogger.Log.WriteLine( null, exSql );
			}

			return ret;
		}

        /// <summary>
        /// Loads a user's security rights for a repository and transaction into vusrb. Path rows
        /// are keyed by the MD5 hex string of the lower-cased path, and a row of type "D" sets the
        /// default right. No return-value parameter is bound; success means the rows were read.
        /// </summary>
        public int GetUserSecurityRights(int nRepID, int nUserID, long nTxID, ref VaultPluginLib.VaultUserSecurityRightsBase vusrb)
        {
            int ret = (int)1101;

            PluginSQLConn SqlConn = null;
            Exception exSql = null;
            PluginSQLConn.OpenSqlConnection( _strSccConn, _nSqlCmdTimeout, null, false, out SqlConn, out exSql );

            if( SqlConn != null )
            {
                SqlDataReader SqlReader = null;
                try
                {
                    SqlCommand SqlCmd = SqlConn.CreateSqlStoredProc("sgvault.dbo.spgetusersecurityrights");

                    SqlParameter repid = new SqlParameter("@repid", SqlDbType.Int);
                    repid.Value = nRepID;
                    SqlCmd.Parameters.Add(repid);

                    SqlParameter userid = new SqlParameter("@userid", SqlDbType.Int);
                    userid.Value = nUserID;
                    SqlCmd.Parameters.Add(userid);

                    SqlParameter txid = new SqlParameter("@txid", SqlDbType.BigInt);
                    txid.Value = nTxID;
                    SqlCmd.Parameters.Add(txid);

                    SqlReader = SqlCmd.ExecuteReader(CommandBehavior.SingleResult);
                    if (SqlReader != null)
                    {
                        while (SqlReader.Read())
                        {
                            string strResultType = SqlReader.GetString(0);
                            // Any type other than "D" is stored as a path-specific right built
                            // from columns 1 to 4.
                            if (strResultType != "D")
                            {
                                // Lower-casing before hashing makes paths that differ only in case
                                // share one key, e.g. "$/Src" and "$/src".
                                string strFullRepPath = SqlReader.GetString(3).ToLower();
                                // The indexer assignment overwrites an earlier right for the same
                                // key rather than throwing on a duplicate.
                                vusrb.VaultUserSecurityItems[Misc.GetStringMD5HashCodeHexString(strFullRepPath)] = new VaultPluginLib.VaultUserSecurityRightItem(strResultType,
                                    SqlReader.GetInt64(1),
                                    SqlReader.GetInt32(2),
                                    strFullRepPath,
                                    (uint)SqlReader.GetInt32(4) );
                            }
                            else
                            {
                                // default right is passed back with resultItem5 and resultType == 'D'
                                int tmp = SqlReader.GetInt32(4);
                                // Column 4 carries the default right for "D" rows and is stored as
                                // uint.
                                vusrb.DefaultRight = (uint)tmp;
                            }
                        }
                        // Success is set after the loop, so a result with no rows still returns
                        // ERROR_SUCCESS with vusrb unchanged.
                        ret = (int)VaultReplErrors.ERROR_SUCCESS;
                        SqlReader.Close();
                    }
                    else
                    {
                        ret = 1104;
                    }
                }
                catch (Exception ex)
                {
                    SimpleLogger.Log.WriteLine( null, ex );
                    ret = 1104;
                    throw new VaultDbException(ret);
                }
                finally
                {
                    if (SqlReader != null && !SqlReader.IsClosed)
                    {
                        SqlReader.Close();
                    }
                    SqlConn.CloseConn();
                }
            }
            else
            {
                SimpleLogger.Log.WriteLine( null, exSql );
            }
            return ret;
        }

		/// <summary>
		/// Reads one transaction from the source-control database: repository name, user, comment,
		/// the changed items, and for each item its history entries from a fourth result set.
		/// Success requires that history set to exist; otherwise all outputs are reset and ret
		/// stays 1104.
		/// </summary>
		public int GetTxItemDetail( long nTxID, out int nUserID, out string strLogin, out string strChangeSetComment, out string strRepositoryName, out List<VaultTxDetailHistoryItem> vtdhiItems )
		{
			PluginSQLConn SqlConn = null;
			Exception exSql = null;
			PluginSQLConn.OpenSqlConnection( _strSccConn, _nSqlCmdTimeout, null, false, out SqlConn, out exSql );
			int ret = 1101;

			if( SqlConn != null )
			{
				SqlDataReader SqlReader = null;
				try
				{
					VaultDateTime dtTx = null;
					nUserID = -1;
					strRepositoryName = "";
					// The out values get defaults inside the try; on a failed open the method
					// throws instead, so they are never returned unassigned.
					strLogin = strChangeSetComment = null;
					dtTx = VaultDate.EmptyDate();
					vtdhiItems = new List<VaultTxDetailHistoryItem>();

					// get details for changeset
					SqlCommand Sql1Cmd = SqlConn.CreateSqlStoredProc( "sgvault.dbo.spgettxitemsbytxid" );

					SqlParameter txid = new SqlParameter( "@txid", SqlDbType.BigInt );
					txid.Value = nTxID;
					Sql1Cmd.Parameters.Add( txid );

					SqlParameter spRet = new SqlParameter( "@errval", SqlDbType.Int );
					spRet.Direction = ParameterDirection.ReturnValue;
					Sql1Cmd.Parameters.Add( spRet );

					// Maps each TxItem to a two-slot array, slot 0 the detail item and slot 1 its
					// history list, so history rows can be attached to their item.
					Dictionary<int, object[]> hashTxItems = new Dictionary<int, object[]>();

					SqlReader = Sql1Cmd.ExecuteReader( CommandBehavior.Default );
					ret = 1104;
					// Result set one holds repository ID and name; only the name is used, and null
					// leaves it "".
					if( SqlReader != null && SqlReader.Read() )      // first recordset is the Repository ID and name
					{
						if( !SqlReader.IsDBNull( 1 ) )
						{
							strRepositoryName = SqlReader.GetString( 1 );
						}

						if( SqlReader.NextResult() && SqlReader.Read() )		// second recordset is the Tx date & user info
						{
							DateTime dTx = SqlReader.GetDateTime( 0 );
							dtTx = new VaultDateTime( dTx.ToLocalTime(), VaultDateTime.LocalKind );

							DateTime dCreate = SqlReader.GetDateTime( 1 );
							VaultDateTime dtCreate = new VaultDateTime( dCreate.ToLocalTime(), VaultDateTime.LocalKind );

							nUserID = SqlReader.GetInt32( 2 );
							strLogin = SqlReader.GetString( 3 );
							String strUserName = SqlReader.GetString( 4 );
							if( !SqlReader.IsDBNull( 5 ) )
							{
								strChangeSetComment = SqlReader.GetString( 5 );
							}

							if( SqlReader.NextResult() )    // third recordset contains all the details
							{
								VaultTxDetailHistoryItem vtdhi = null;
								while( SqlReader.Read() )
								{
									vtdhi = new VaultTxDetailHistoryItem();
									vtdhi.TxItem = SqlReader.GetInt32( 0 );
									vtdhi.ID = SqlReader.GetInt64( 1 );
									vtdhi.Version = SqlReader.GetInt64( 2 );
									vtdhi.ObjVerID = SqlReader.GetInt64( 3 );
									vtdhi.ObjectType = (ushort)SqlReader.GetInt16( 4 );
									vtdhi.Type = (ushort)(vtdhi.ObjectType & 0x0003);
									vtdhi.RequestType = SqlReader.GetByte( 5 );
									vtdhi.ItemPath1 = SqlReader.GetString( 6 );
									vtdhi.ItemPath2 = SqlReader.GetString( 7 );
									if (!SqlReader.IsDBNull(8))
									{
										vtdhi.Comment = SqlReader.GetString(8);
									}
									vtdhi.Name = SqlReader.GetString( 9 );
									if( !SqlReader.IsDBNull( 10 ) )
									{
										vtdhi.OtherObjVerID = SqlReader.GetInt64( 10 );
									}
									DateTime dtModDate = SqlReader.GetDateTime( 11 );
									vtdhi.ModDate = new VaultDateTime( dtModDate.ToLocalTime(), VaultDateTime.LocalKind );
									vtdhi.Mergeable = SqlReader.GetInt16( 12 );
									if( SqlReader.GetInt16( 13 ) > 0 )
									{
										vtdhi.EOL = SqlReader.GetInt16( 13 );
									}
									else
									{
										vtdhi.EOL = 1;
									}
									if( !SqlReader.IsDBNull( 14 ) )
									{
										vtdhi.OtherID = SqlReader.GetInt64( 14 );
									}
									if( !SqlReader.IsDBNull( 15 ) )
									{
										vtdhi.OtherVersion = SqlReader.GetInt64( 15 );
									}
									vtdhi.TxDate = dtTx;
									vtdhi.UserLogin = strLogin;
									vtdhi.UserName = strUserName;

									vtdhiItems.Add( vtdhi );
									// Dictionary.Add throws if two items share a TxItem, which
									// surfaces as VaultDbException(1104).
									hashTxItems.Add( vtdhi.TxItem,
										new object[2] { vtdhi, new List<VaultTransactionHistoryItem>() } );
								}
							}
						}

						if( SqlReader.NextResult() )    // next recordset contains the history items
						{
							VaultTransactionHistoryItem vthi = null;
							List<VaultTransactionHistoryItem> l = null;

							while( SqlReader.Read() )
							{
								// Each history row is routed by its TxItem column; a TxItem absent
								// from the item rows throws KeyNotFoundException, again surfacing
								// as 1104.
								l = (List<VaultTransactionHistoryItem>)hashTxItems[SqlReader.GetInt32( 0 )][1];

								vthi = new VaultTransactionHistoryItem();
								vthi.ID = SqlReader.GetInt64( 1 );
								vthi.Version = SqlReader.GetInt64( 2 );
								vthi.HistItemType = SqlReader.GetByte( 3 );
								vthi.ObjVerID = SqlReader.GetInt64( 4 );
								if( !SqlReader.IsDBNull( 5 ) )
								{
									vthi.Misc1 = SqlReader.GetString( 5 );
								}
								if( !SqlReader.IsDBNull( 6 ) )
								{
									vthi.Misc2 = SqlReader.GetString( 6 );
								}
								l.Add( vthi );
							}

							// Success is set once the history result set has been read, even if it
							// holds no rows.
							ret = ( int )VaultReplErrors.ERROR_SUCCESS;
						}
					}
					if( ret == ( int )VaultReplErrors.ERROR_SUCCESS )
					{
						// On success each item's history list is copied to an array and stored on
						// the item; items with no history get an empty array.
						foreach( Object[] objs in hashTxItems.Values )
						{
							VaultTxDetailHistoryItem vtdhi = (VaultTxDetailHistoryItem)objs[0];
							vtdhi.HistoryItems = ((List<VaultTransactionHistoryItem>)objs[1]).ToArray();
						}
					}
					else
					{
						// Without the history result set every output is reset, vtdhiItems becomes
						// null, and ret 1104 is returned without throwing.
						nUserID = -1;
						strLogin = string.Empty;
						dtTx = VaultDate.EmptyDate();
						strChangeSetComment = null;
						vtdhiItems = null;
					}
				}
				catch( Exception )
				{
					ret = 1104;
					throw new VaultDbException( ret );
				}
				finally
				{
					if( SqlReader != null && !SqlReader.IsClosed )
					{
						SqlReader.Close();
					}
					SqlConn.CloseConn();
				}
			}
            else
            {
                SimpleLogger.Log.WriteLine( null, exSql );
                throw new VaultDbException( ret );
			}

			return ret;
		}

        /// <summary>
        /// Reads the latest repository info and reports column 3 as the folder-security flag. No
        /// row is logged and returns 1101, a query error throws 1104, and a failed open throws
        /// 1101.
        /// </summary>
        public int IsSecurityEnabled(int nRepID, out bool bSecurityEnabled)
        {
            int ret = 1101;
            bSecurityEnabled = false;

            PluginSQLConn SqlConn = null;
            Exception exSql = null;
            PluginSQLConn.OpenSqlConnection( _strSccConn, _nSqlCmdTimeout, null, false, out SqlConn, out exSql );

			if( SqlConn != null )
			{
                SqlDataReader SqlReader = null;
				try
				{
					SqlCommand SqlCmd = SqlConn.CreateSqlStoredProc("sgvault.dbo.spgetlatestrepositoryinfo");

					SqlParameter repnum = new SqlParameter("@repid", SqlDbType.Int);
					repnum.Value = nRepID;
					SqlCmd.Parameters.Add(repnum);

					SqlParameter spRet = new SqlParameter("@errval", SqlDbType.Int);
					spRet.Direction = ParameterDirection.ReturnValue;
					SqlCmd.Parameters.Add(spRet);

					SqlReader = SqlCmd.ExecuteReader(CommandBehavior.SingleResult);

					if (SqlReader != null && SqlReader.Read())
					{
						bSecurityEnabled = SqlReader.GetBoolean(3);
						ret = (int) VaultReplErrors.ERROR_SUCCESS;
					}
					else
					{
						SimpleLogger.Log.WriteLine(null, String.Format("Could not verify if folder security is enabled on repository {0}.  Data Reader error.", nRepID));
					}
				}
				catch (Exception ex)
				{
					SimpleLogger.Log.WriteLine(null, String.Format("Could not verify if folder security is enabled on repository {0}.", nRepID), ex);
					ret = 1104;
					throw new VaultDbException(ret);
				}
				finally
				{
                    if (SqlReader != null && !SqlReader.IsClosed)
                    {
                        SqlReader.Close();
                    }
                    SqlConn.CloseConn();
				}
			}
			else
			{
				SimpleLogger.Log.WriteLine(null, String.Format("Could not open database connection to verify if folder security is enabled on repository {0}.", nRepID), exSql);
                throw new VaultDbException(ret);
			}

            return ret;
        }

		/// <summary>
		/// Asks the source-control database whether a user may use a repository; the procedure's
		/// return value of 1 means yes, any other value no. Errors give 1100 and a failed open
		/// returns 1101, both without throwing or logging.
		/// </summary>
		public int CheckUserRepository( int nRepID, int nUserID, out bool bUserHasAccess )
		{
			int ret = 1101;
            bUserHasAccess = false;

			PluginSQLConn SqlConn = null;
			Exception exSql = null;
			PluginSQLConn.OpenSqlConnection( _strSccConn, _nSqlCmdTimeout, null, false, out SqlConn, out exSql );

			if( SqlConn != null )
			{
				SqlCommand Sql1Cmd = SqlConn.CreateSqlStoredProc("sgvault.dbo.spcheckuserrepository");

				SqlParameter repid = new SqlParameter("@repid", SqlDbType.Int);
				repid.Value = nRepID;
				Sql1Cmd.Parameters.Add(repid);

				SqlParameter sqlusrid = new SqlParameter("@userid", SqlDbType.Int);
				sqlusrid.Value = nUserID;
				Sql1Cmd.Parameters.Add(sqlusrid);

				SqlParameter spRet = new SqlParameter("@errval", SqlDbType.Int);
				spRet.Direction = ParameterDirection.ReturnValue;
				Sql1Cmd.Parameters.Add(spRet);

				try
				{
					Sql1Cmd.ExecuteNonQuery();
					ret = ( int )VaultReplErrors.ERROR_SUCCESS;
                    // ret is set to ERROR_SUCCESS before the flag, and a non-int return value
                    // would throw and turn ret into 1100.
                    bUserHasAccess = ( (int)spRet.Value == 1 );
				}
				catch (Exception)
				{
					ret = 1100;
				}
				finally
				{
					SqlConn.CloseConn();
				}
			}

            return ret;
		}

        /// <summary>
        /// Adds one EmailSettings entry per returned user to the caller's dictionary; a user ID
        /// already present makes Add throw, which surfaces as VaultDbException(1104).
        /// </summary>
        public int GetUserEmailSettings(ref Dictionary<int, EmailSettings> hashEmailSettings)
        {
            int ret = 1101;
			int nUserID = -1;

			PluginSQLConn SqlConn = null;
			Exception exSql = null;
			PluginSQLConn.OpenSqlConnection( _strNtfyConn, _nSqlCmdTimeout, null, false, out SqlConn, out exSql );

			if( SqlConn != null )
			{
                SqlCommand SqlCmd = SqlConn.CreateSqlStoredProc("spgetuseremailsettings");

		        SqlParameter spRet = new SqlParameter( "@errval", SqlDbType.Int );
		        spRet.Direction = ParameterDirection.ReturnValue;
		        SqlCmd.Parameters.Add( spRet );

                SqlDataReader SqlReader = null;
                try
                {
                    SqlReader = SqlCmd.ExecuteReader( CommandBehavior.SingleResult );
                    if( SqlReader != null )
                    {
                        while( SqlReader.Read() )
                        {
                            EmailSettings eml = new EmailSettings();
                            // The user ID goes both to the settings object and to the dictionary
                            // key.
                            nUserID = eml.UserID = SqlReader.GetInt32( 0 );
							if( !SqlReader.IsDBNull( 1 ) )
							{
								eml.UserName = SqlReader.GetString( 1 );
							}
							else
							{
								eml.UserName = String.Empty;
							}
							if( !SqlReader.IsDBNull( 2 ) )
							{
								eml.EmailAddress = SqlReader.GetString( 2 );
							}
							else
							{
								eml.EmailAddress = String.Empty;
							}
							eml.Digest = SqlReader.GetBoolean( 3 );
							eml.Html = SqlReader.GetBoolean( 4 );
							eml.SuppressMyEvents = SqlReader.GetBoolean( 5 );
							if( !SqlReader.IsDBNull( 6 ) )
							{
								// Column 6 is a comma-separated list of ints with empty entries
								// dropped, e.g. "3,,5" gives [3, 5]. A non-numeric entry makes
								// int.Parse throw, which surfaces as 1104; a null column leaves
								// the field as constructed.
								eml.SCCEndTxRequestTypes = Array.ConvertAll( SqlReader.GetString( 6 ).Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries ), int.Parse );
							}

							hashEmailSettings.Add( nUserID, eml );
						}
						// Success is set regardless of the procedure's return value, which is
						// bound but not read.
						ret = ( int )VaultReplErrors.ERROR_SUCCESS;
					}
				}
				catch( Exception )
				{
					ret = 1104;
					throw new VaultDbException( ret );
				}
				finally
				{
					if( SqlReader != null && !SqlReader.IsClosed )
					{
						SqlReader.Close();
					}
					SqlConn.CloseConn();
				}
			}
			else
			{
				SimpleLogger.Log.WriteLine( null, exSql );
				throw new VaultDbException( ret );
			}

            return ret;
        }


		/// <summary>
		/// Reports whether a user's access to a work-item project is limited to Public items.
		/// Success requires a returned row; no row leaves the flag false and returns 1101, and
		/// errors return 1100 without throwing.
		/// </summary>
		public int UserLimitedToPublicAccess( int nProjectID, int nUserID, out bool bPublicAccessOnly )
		{
			int ret = 1101;
            bPublicAccessOnly = false;

			PluginSQLConn SqlConn = null;
			Exception exSql = null;
			PluginSQLConn.OpenSqlConnection( _strWiConn, _nSqlCmdTimeout, null, false, out SqlConn, out exSql );

			if( SqlConn != null )
			{
				// The procedure is qualified with the sgdragnet database and runs on the work-item
				// connection.
				SqlCommand SqlCmd = SqlConn.CreateSqlStoredProc("sgdragnet.dbo.spisuseraccesspublic");

				SqlParameter projectid = new SqlParameter("@projectid", SqlDbType.Int);
				projectid.Value = nProjectID;
				SqlCmd.Parameters.Add(projectid);

				SqlParameter userid = new SqlParameter("@userid", SqlDbType.Int);
				userid.Value = nUserID;
				SqlCmd.Parameters.Add(userid);

				SqlParameter spRet = new SqlParameter("@errval", SqlDbType.Int);
				spRet.Direction = ParameterDirection.ReturnValue;
				SqlCmd.Parameters.Add(spRet);

                SqlDataReader SqlReader = null;
                try
                {
                    SqlReader = SqlCmd.ExecuteReader( CommandBehavior.SingleResult );
					if( SqlReader != null && SqlReader.Read() )
					{
						// Only an exact match with the Public access value sets the flag; any
						// other access type leaves it false.
						bPublicAccessOnly = ( SqlReader.GetInt32(0) == ( int )ItemAccessType.Public ) ? true : false;
						ret = ( int )VaultReplErrors.ERROR_SUCCESS;
					}
				}
				catch (Exception)
				{
					ret = 1100;
				}
				finally
				{
					SqlConn.CloseConn();
				}
			}

            return ret;
        }

		/// <summary>
		/// Sends one email to a single recipient through Emailer on a master-database connection,
		/// HTML or plain text according to bHtml. Any error is logged and rethrown as
		/// VaultDbException with code 1101.
		/// </summary>
		public int SendEmail( string subject, string to, string body, bool bHtml )
		{
			int ret = 1101;

			PluginSQLConn SqlConn = null;
			Exception exSql = null;
			PluginSQLConn.OpenSqlConnection( _strMstrConn, _nSqlCmdTimeout, null, false, out SqlConn, out exSql );
			if( SqlConn != null )
			{
				try
				{
					if( bHtml )
					{
						// The raw SqlConnection inside PluginSQLConn is passed on, so Emailer
						// works on the already-open connection that the finally block then closes.
						Emailer.SendHtmlFormattedEmail( SqlConn.SqlConn, null, subject, body, new string[] { to } );
					}
					else
					{
						Emailer.SendPlaintextEmail( SqlConn.SqlConn, null, subject, body, new string[] { to } );
					}
					ret = ( int )VaultReplErrors.ERROR_SUCCESS;
				}
				catch( Exception ex )
				{
					SimpleLogger.Log.WriteLine( null, ex );
					throw new VaultDbException( ret );
				}
				finally
				{
					SqlConn.CloseConn();
				}
			}
			else
			{
                SimpleLogger.Log.WriteLine( null, exSql );
				throw new VaultDbException( ret );
			}
			return ret;
		}

        /// <summary>
        /// Queues a message for a user's digest with a plain and an HTML body. A failed open
        /// returns 1101 after logging, and a procedure error throws with 1101.
        /// </summary>
        public int SaveEmailForDigest( int nUserID, string strSubject, string strBody, string strBodyHtml )
        {
            int ret = 1101;

			PluginSQLConn SqlConn = null;
			Exception exSql = null;
			PluginSQLConn.OpenSqlConnection( _strNtfyConn, _nSqlCmdTimeout, null, false, out SqlConn, out exSql );

            if( SqlConn != null )
            {
                try
                {
                    SqlCommand SqlCmd = SqlConn.CreateSqlStoredProc("spsaveemailfordigest");

                    SqlParameter usrId = new SqlParameter( "@userid", SqlDbType.Int );
                    usrId.Value = nUserID;
                    SqlCmd.Parameters.Add( usrId );

                    // The subject is bound with size 256, and both bodies with -1 (nvarchar(max)).
                    SqlParameter subject = new SqlParameter( "@subject", SqlDbType.NVarChar, 256 );
                    subject.Value = strSubject;
                    SqlCmd.Parameters.Add( subject );

                    SqlParameter body = new SqlParameter( "@body", SqlDbType.NVarChar, -1 );
                    body.Value = strBody;
                    SqlCmd.Parameters.Add( body );

                    SqlParameter bodyHtml = new SqlParameter( "@bodyhtml", SqlDbType.NVarChar, -1 );
                    bodyHtml.Value = strBodyHtml;
                    SqlCmd.Parameters.Add( bodyHtml );

			        SqlParameter spRet = new SqlParameter( "@errval", SqlDbType.Int );
			        spRet.Direction = ParameterDirection.ReturnValue;
			        SqlCmd.Parameters.Add( spRet );

			        SqlCmd.ExecuteNonQuery();

                    // Success is set once the call completes; the bound return value is not read.
                    ret = ( int )VaultReplErrors.ERROR_SUCCESS;
                }
                catch (Exception ex)
                {
                    SimpleLogger.Log.WriteLine( null, ex );
                    throw new VaultDbException( ret );
                }
                finally
                {
                    SqlConn.CloseConn();
                }
            }
			else
			{
				SimpleLogger.Log.WriteLine( null, exSql );
			}

            return ret;
        }

		/// <summary>
		/// Adds one digest header per user to the caller's dictionary, with item count and time
		/// range. A repeated user ID makes Add throw, which surfaces as 1100.
		/// </summary>
		public int GetDigestHeaders( ref Dictionary<int, EmailDigest> hashDigestHeaders )
		{
			int ret = 1101;
			int nUserID = -1;
            int nNumItems = 0;
			// The begin and end times live outside the loop, so a row with a null time keeps the
			// previous row's value, or EmptyDate on the first row.
			VaultDateTime dtTimeBegin = VaultDate.EmptyDate();
			VaultDateTime dtTimeEnd = VaultDate.EmptyDate();
			EmailDigest digest = null;

			PluginSQLConn SqlConn = null;
			Exception exSql = null;
			PluginSQLConn.OpenSqlConnection( _strNtfyConn, _nSqlCmdTimeout, null, false, out SqlConn, out exSql );

			if( SqlConn != null )
			{
				SqlDataReader SqlReader = null;
				try
				{
					SqlCommand SqlCmd = SqlConn.CreateSqlStoredProc("spgetdigestheaders");

					SqlParameter spRet = new SqlParameter( "@errval", SqlDbType.Int );
					spRet.Direction = ParameterDirection.ReturnValue;
					SqlCmd.Parameters.Add( spRet );

					SqlReader = SqlCmd.ExecuteReader( CommandBehavior.SingleResult );
					if( SqlReader != null )
					{
						while( SqlReader.Read() )
						{
							nUserID = SqlReader.GetInt32( 0 );
							nNumItems = SqlReader.GetInt32( 1 );

							if( !SqlReader.IsDBNull( 2 ) )
							{
								DateTime dBegin = SqlReader.GetDateTime( 2 );
								dtTimeBegin = new VaultDateTime( dBegin.ToLocalTime(), VaultDateTime.LocalKind );
							}

							if( !SqlReader.IsDBNull( 3 ) )
							{
								dtTimeEnd = new VaultDateTime(SqlReader.GetDateTime(3).ToLocalTime(), VaultDateTime.LocalKind);
							}

							digest = new EmailDigest( nUserID, nNumItems, dtTimeBegin, dtTimeEnd );
							hashDigestHeaders.Add( nUserID, digest );
						}
						SqlReader.Close();
						// The return value is read after the reader closes; a null reader leaves
						// ret at 1101.
						ret = (int)spRet.Value;
					}
				}
				catch (Exception)
				{
					ret = 1100;
					throw new VaultDbException( ret );
				}
				finally
				{
					if( SqlReader != null && !SqlReader.IsClosed )
					{
						SqlReader.Close();
					}
					SqlConn.CloseConn();
				}
			}
			else
			{
				SimpleLogger.Log.WriteLine( null, exSql );
			}

			return ret;
		}

		/// <summary>
		/// Appends one DigestItem per queued message of a user to the caller's list. Columns 0 to 4
		/// must be non-null, or the read throws and surfaces as 1100.
		/// </summary>
		public int GetDigestDetails( int nUserID, ref List<DigestItem> listDigestDetails )
		{
			int ret = 1101;
            DigestItem di = null;
			string strAction = string.Empty;
			string strLogin = string.Empty;
			string strName = string.Empty;
			string strItemPath = string.Empty;
			VaultDateTime dtModDate = VaultDate.EmptyDate();

			PluginSQLConn SqlConn = null;
			Exception exSql = null;
			PluginSQLConn.OpenSqlConnection( _strNtfyConn, _nSqlCmdTimeout, null, false, out SqlConn, out exSql );

			if( SqlConn != null )
			{
				SqlDataReader SqlReader = null;
				try
				{
					SqlCommand SqlCmd = SqlConn.CreateSqlStoredProc("spgetdigestdetails");

					SqlParameter usrId = new SqlParameter( "@userid", SqlDbType.Int );
					usrId.Value = nUserID;
					SqlCmd.Parameters.Add( usrId );

					SqlParameter spRet = new SqlParameter( "@errval", SqlDbType.Int );
					spRet.Direction = ParameterDirection.ReturnValue;
					SqlCmd.Parameters.Add( spRet );

					SqlReader = SqlCmd.ExecuteReader( CommandBehavior.SingleResult );
					if( SqlReader != null )
					{
						while( SqlReader.Read() )
						{
							strAction = SqlReader.GetString( 0 );
							strLogin = SqlReader.GetString( 1 );
							strName = SqlReader.GetString( 2 );
							strItemPath = SqlReader.GetString( 3 );
							// Modification dates are converted from stored UTC to local time.
							dtModDate = new VaultDateTime( SqlReader.GetDateTime( 4 ).ToLocalTime(), VaultDateTime.LocalKind );

							di = new DigestItem( strLogin, strAction, strName, strItemPath, dtModDate );
							listDigestDetails.Add( di );
						}
						SqlReader.Close();
						ret = (int)spRet.Value;
					}
				}
				catch (Exception)
				{
					ret = 1100;
					throw new VaultDbException( ret );
				}
				finally
				{
					if( SqlReader != null && !SqlReader.IsClosed )
					{
						SqlReader.Close();
					}
					SqlConn.CloseConn();
				}
			}
			else
			{
				SimpleLogger.Log.WriteLine( null, exSql );
			}

			return ret;
		}

		/// <summary>
		/// Reads the digest send time and last-sent time from columns 9 and 10 of the master email
		/// settings. Errors are logged and return 1100 without throwing.
		/// </summary>
		public int GetDigestSendTime( ref VaultDateTime dtDigestSendTime, ref VaultDateTime dtDigestLastSent )
		{
			int ret = 1101;
			// Only the send time is reset up front; dtDigestLastSent keeps the caller's value when
			// no row is returned.
			dtDigestSendTime = VaultDate.EmptyDate();

			PluginSQLConn SqlConn = null;
			Exception exSql = null;
			PluginSQLConn.OpenSqlConnection( _strMstrConn, _nSqlCmdTimeout, null, false, out SqlConn, out exSql );

			if( SqlConn != null )
			{
				SqlDataReader SqlReader = null;
				try
				{
					SqlCommand SqlCmd = SqlConn.CreateSqlStoredProc("spgetemailsettings");

			        SqlParameter spRet = new SqlParameter( "@errval", SqlDbType.Int );
			        spRet.Direction = ParameterDirection.ReturnValue;
			        SqlCmd.Parameters.Add( spRet );

					SqlReader = SqlCmd.ExecuteReader(CommandBehavior.SingleResult);
					if (SqlReader != null && SqlReader.Read())
					{
						dtDigestSendTime = new VaultDateTime(SqlReader.GetDateTime(9).ToLocalTime(), VaultDateTime.LocalKind);

						dtDigestLastSent = new VaultDateTime(SqlReader.GetDateTime(10).ToLocalTime(), VaultDateTime.LocalKind);

						SqlReader.Close();
						// Without a row the return value is never read and ret stays 1101.
						ret = (int)spRet.Value;
					}
				}
				catch( Exception ex )
				{
					SimpleLogger.Log.WriteLine( null, ex );
					ret = 1100;
				}
				finally
				{
					if( SqlReader != null && !SqlReader.IsClosed )
					{
						SqlReader.Close();
					}
					SqlConn.CloseConn();
				}
			}
			else
			{
				SimpleLogger.Log.WriteLine( null, exSql );
			}

			return ret;
		}

        /// <summary>
        /// Reads the server URL with an inline SELECT on the master settings table. A null column
        /// gives "", no row leaves null, a failed open returns 1101 without logging, and a query
        /// error returns 1104.
        /// </summary>
        public int GetVaultServerURL( out string strVaultServerURL )
        {
            int ret = 1101;
            strVaultServerURL = null;

			PluginSQLConn SqlConn = null;
			Exception exSql = null;
			PluginSQLConn.OpenSqlConnection( _strMstrConn, _nSqlCmdTimeout, null, false, out SqlConn, out exSql );

			if( SqlConn != null )
			{
                SqlDataReader SqlReader = null;
                try
                {
                    // Plain command text with no parameters, so no caller value reaches the SQL.
                    SqlCommand SqlCmd = SqlConn.CreateSqlCommand("SELECT serverurl FROM sgmaster.dbo.sgmastersettings");
                    SqlCmd.CommandType = CommandType.Text;

                    SqlReader = SqlCmd.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SingleRow);

                    if(SqlReader.Read())
                    {
                        if(!SqlReader.IsDBNull(0))
                        {
                            strVaultServerURL = SqlReader.GetString(0);
                        }
                        else
                        {
							strVaultServerURL = string.Empty;
                        }
                    }
                    SqlReader.Close();
                    // Success is set even when no row was returned, so callers must also check
                    // strVaultServerURL for null.
                    ret = (int)VaultReplErrors.ERROR_SUCCESS;
                }
                catch (Exception)
                {
					ret = 1104;
                }
                finally
                {
                    if( SqlReader != null && !SqlReader.IsClosed )
                    {
                        SqlReader.Close();
                    }
                    SqlConn.CloseConn();
                }
            }

            return ret;
        }

		/// <summary>
		/// Stores the digest last-sent time in the master database as UTC, the same convention the
		/// read paths undo with ToLocalTime.
		/// </summary>
		public int UpdateDigestLastSent(VaultDateTime dtDigestLastSent)
		{
			int ret = 1101;

			PluginSQLConn SqlConn = null;
			Exception exSql = null;
			PluginSQLConn.OpenSqlConnection( _strMstrConn, _nSqlCmdTimeout, null, false, out SqlConn, out exSql );

            if( SqlConn != null )
            {
                try
                {
                    SqlCommand SqlCmd = SqlConn.CreateSqlStoredProc("spupdatedigestlastsent");

					SqlParameter dtDigestLastSend = new SqlParameter("@digestlastsent", SqlDbType.DateTime);
					dtDigestLastSend.Value = dtDigestLastSent.ToUniversalDateTime();
					SqlCmd.Parameters.Add(dtDigestLastSend);

			        SqlParameter spRet = new SqlParameter( "@errval", SqlDbType.Int );
			        spRet.Direction = ParameterDirection.ReturnValue;
			        SqlCmd.Parameters.Add( spRet );

			        SqlCmd.ExecuteNonQuery();

			        // The procedure's return value becomes the result; a failed open returns 1101
			        // without throwing.
			        ret = (int)spRet.Value;
                }
                catch (Exception)
                {
					ret = 1100;
					throw new VaultDbException( ret );
	            }
	            finally
	            {
		            SqlConn.CloseConn();
	            }
			}
			else
			{
				SimpleLogger.Log.WriteLine( null, exSql );
			}

            return ret;
		}

		/// <summary>
		/// Clears the digest with the given ID of the nNumItems messages sent, the oldest; messages kept since stay. An
		/// open failure is logged and returns 1101 without throwing.
		/// </summary>
		public int ClearDigest( int nDigestID, int nNumItems )
		{
			int ret = 1101;

			PluginSQLConn SqlConn = null;
			Exception exSql = null;
			PluginSQLConn.OpenSqlConnection( _strNtfyConn, _nSqlCmdTimeout, null, false, out SqlConn, out exSql );

			if( SqlConn != null )
			{
				try
				{
					SqlCommand SqlCmd = SqlConn.CreateSqlStoredProc("spcleardigest");

					SqlParameter digestid = new SqlParameter("@digestid", SqlDbType.Int);
					digestid.Value = nDigestID;
					SqlCmd.Parameters.Add(digestid);

					// The item count sent here tells the procedure how many of the digest's
					// messages were sent.
					SqlParameter numitems = new SqlParameter("@numitems", SqlDbType.Int);
					numitems.Value = nNumItems;
					SqlCmd.Parameters.Add(numitems);

					SqlParameter spRet = new SqlParameter( "@errval", SqlDbType.Int );
					spRet.Direction = ParameterDirection.ReturnValue;
					SqlCmd.Parameters.Add( spRet );

					SqlCmd.ExecuteNonQuery();

					ret = (int)spRet.Value;
				}
				catch (Exception)
				{
					ret = 1100;
					// Procedure errors throw VaultDbException(1100), while a failed open is only
					// logged, as described above.
					throw new VaultDbException( ret );
				}
				finally
				{
					SqlConn.CloseConn();
				}
			}
			else
			{
				SimpleLogger.Log.WriteLine( null, exSql );
			}

			return ret;
		}
	}
}
