/*
 * Static SQL Server helpers for shelvesets. Each method takes a VaultSqlConn, builds a command or
 * stored procedure from connection resource names, runs it, and turns the result or any exception
 * into an integer code. Every method returns 1101 when conn is null. Writing happens in two steps:
 * ShelveFileInfo and GetTextPtr return a 16-byte binary pointer, and ShelveFileContentsInDB and
 * UpdateSerializedShelvesetItems take such a pointer and send data chunk by chunk at increasing
 * offsets. GetShelveSetList, RenameShelveSet and GetShelveSetDetails map result rows onto summary
 * and detail objects. GetShelvedFile streams the stored blob chunks of one item into a caller's
 * stream. Start and finish debug messages are logged only when the log level is 1.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;

using System.Reflection;

using System.IO;

using VaultLib;
using VaultServiceBase;

namespace VaultServiceSQL
{
	public partial class VaultSqlSCC : VaultSqlBase
	{
		/// <summary>
		/// Writes the file at strFile to the database in chunks. Each chunk goes through the
		/// "UpdateShelveData" command, tied to fileptr, with the offset where it starts. Example: a
		/// 10,000-byte file with nBufLen 4096 runs the command three times, with 4096 bytes at
		/// offset 0, 4096 at 4096 and 1808 at 8192. The fourth ReadBytes call returns nothing and
		/// ends the loop. Returns 0 on success, 1502 when the file cannot be opened, and 1503 when
		/// a read or a database write throws.
		/// </summary>
		public static int ShelveFileContentsInDB( VaultSqlConn conn, string strFile,
												long nFileLen,
												byte [] fileptr,
												int nBufLen )
		{

			string              s = null;
			// 1101 survives only when conn is null. After the null check the code replaces it with
			// a working value, and s is set only when debug logging is on, so the finish message
			// pairs with the start message.
			int                 nErr = 1101;

			if ( null != conn )
			{
				nErr = 1;
				if ( 1 == conn.GetLogLevel() )
				{
					s = MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.Debug, String.Format("DB: {0} started.", s));
				}

				FileStream              streamFile = null;
				try
				{
					// open the file
					streamFile = new FileStream(strFile, FileMode.Open, FileAccess.Read);
					System.IO.FileInfo fileInfo = new System.IO.FileInfo(strFile);
					// The nFileLen argument is overwritten by the length on disk, so only the real
					// file size governs the buffer sizing below.
					nFileLen = fileInfo.Length;
				}
				catch ( Exception e )
				{
					conn.LogException(e);
					nErr = 1502;
				}

				if ( null != streamFile )
				{
					// Shrinks the chunk and its parameter size to the file size for small files.
					// Example: a 300-byte file with nBufLen 4096 uses a 300-byte buffer. An empty
					// file keeps nBufLen, but its first ReadBytes returns no bytes, so no command
					// runs and the result is 0.
					if (nFileLen < nBufLen && nFileLen > 0)
						nBufLen = (int)nFileLen;

					BinaryReader br = null;

					try
					{
						br = new BinaryReader(streamFile);
						SqlCommand cmdWriteData = conn.CreateSqlCommand(conn.GetDbResource("UpdateShelveData"));

						// Only the pointer parameter keeps one value for the whole loop. The
						// offset and buffer parameters are refilled before each execution, so a
						// single command object serves every chunk.
						SqlParameter paramdocptr = new SqlParameter(conn.GetDbResource("FilePtrParam"),
							SqlDbType.Binary, 16);
						paramdocptr.Value = fileptr;
						cmdWriteData.Parameters.Add(paramdocptr);

						SqlParameter paramoffset = new SqlParameter(conn.GetDbResource("OffsetParam"),
							SqlDbType.Int);
						cmdWriteData.Parameters.Add(paramoffset);

						SqlParameter parambuffer = new SqlParameter(conn.GetDbResource("BufferParam"),
							SqlDbType.Binary, nBufLen);
						cmdWriteData.Parameters.Add(parambuffer);

						// Success is assumed before the loop, so a file with no bytes still
						// returns 0. The failure paths below reset this to 1503.
						nErr = 0;

						int nOffset = 0;
						byte[] buffer = br.ReadBytes(nBufLen);
						int nBytesRead = buffer.Length;

						while ( 0 < nBytesRead )
						{
							try
							{
								paramoffset.Value = nOffset;
								parambuffer.Value = buffer;

								cmdWriteData.ExecuteNonQuery();

								// The offset advances by the bytes actually sent, so each
								// following chunk lands right after the previous one, including
								// after a short final chunk.
								nOffset += nBytesRead;
								buffer = br.ReadBytes(nBufLen);
								nBytesRead = buffer.Length;
							}
							catch ( Exception e )
							{
								conn.LogException(e);
								nErr = 1503;
								// The first failing chunk stops the loop. Chunks already written
								// are not undone.
								break;
							}
						}
					}
					catch ( Exception e )
					{
						 conn.LogException(e);
						 nErr = 1503;
					}
					finally
					{
						if ( null != br )
						{
							// BinaryReader.Close also closes the FileStream it wraps.
							br.Close();
						}
					}

				}
			}

			if ( null != s )
			{
				conn.LogMessage(VaultLogEntryType.Debug, String.Format("DB: {0} finished.", s));
			}

			return nErr;
		}

		/// <summary>
		/// Runs the GetTextPtr stored procedure for a shelveset id and item id and returns the
		/// 16-byte pointer from its output parameter. The result is 0 only when the procedure
		/// returns 0. A nonzero procedure return leaves 1 and does not touch textptr. An exception
		/// is logged and rethrown as VaultDbException(1100), so no code is returned and no finish
		/// message is logged.
		/// </summary>
		public static int GetTextPtr(VaultSqlConn conn, long ssid, int ssitemid, ref byte [] textptr)
		{

			string              s = null;
			int                 nErr = 1101;

			if ( null != conn )
			{
				nErr = 1;
				if ( 1 == conn.GetLogLevel() )
				{
					s = MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.Debug, String.Format("DB: {0} started.", s));
				}

				// create the command object
				SqlCommand cmdGetTextPtr = conn.CreateSqlStoredProc(conn.GetDbResource("GetTextPtr"));

				// set up the call data
				SqlParameter paramSSID = new SqlParameter(conn.GetDbResource(
					"SSIDParam"), SqlDbType.Int);
				paramSSID.Value = ssid;
				cmdGetTextPtr.Parameters.Add(paramSSID);

				SqlParameter paramSSItemID = new SqlParameter(conn.GetDbResource(
					"SSItemIDParam"), SqlDbType.Int);
				paramSSItemID.Value = ssitemid;
				cmdGetTextPtr.Parameters.Add(paramSSItemID);

				SqlParameter paramTextPtr = new SqlParameter(conn.GetDbResource(
					"TextPtrParam"),
					SqlDbType.Binary, 16);
				paramTextPtr.Direction = ParameterDirection.Output;
				cmdGetTextPtr.Parameters.Add(paramTextPtr);

				SqlParameter paramErrValReturn = new SqlParameter(conn.GetDbResource(
					"ErrValReturn"),
					SqlDbType.Int);
				paramErrValReturn.Direction = ParameterDirection.ReturnValue;
				cmdGetTextPtr.Parameters.Add(paramErrValReturn);

				try
				{
					cmdGetTextPtr.ExecuteNonQuery();
					// The return-value parameter is filled once ExecuteNonQuery has completed.
					if (0 == (int) paramErrValReturn.Value)
					{
						nErr = 0;
						// may legtimately be null
						if ( paramTextPtr.Value != System.DBNull.Value )
						{
							// Because textptr is passed by ref, a DBNull pointer leaves the
							// caller's previous array in place while the method still returns 0.
							textptr = (byte[])paramTextPtr.Value;
						}
					}
				}
				catch ( Exception e )
				{
					conn.LogException(e);
					nErr = 1100;
					throw new VaultDbException(nErr);
				}
			}

			if ( null != s )
			{
				conn.LogMessage(VaultLogEntryType.Debug, String.Format("DB: {0} finished.", s));
			}

			return nErr;
		}

		/// <summary>
		/// Uses the same chunked write loop as ShelveFileContentsInDB. The source here is the
		/// in-memory serializedContents, the command is "UpdateShelvesetItemSerialization", and the
		/// pointer goes in as the serialization pointer parameter. nDataLen is used only to size
		/// the buffer; the bytes actually sent are exactly those in serializedContents. Returns 0
		/// on success and 1503 on the first failed read or write.
		/// </summary>
		public static int UpdateSerializedShelvesetItems( VaultSqlConn conn,
												byte[] textptr,
												int nDataLen,
												int nBufLen,
												byte[] serializedContents )
		{

			string              s = null;
			int                 nErr = 1101;

			if ( null != conn )
			{
				nErr = 1;
				if ( 1 == conn.GetLogLevel() )
				{
					s = MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.Debug, String.Format("DB: {0} started.", s));
				}

				// Example: with nDataLen 100 and nBufLen 8000, the buffer parameter is declared at
				// 100 bytes and a single execution sends all the data at offset 0.
				if (nDataLen < nBufLen && nDataLen > 0)
					nBufLen = nDataLen;

				// create the command object
				SqlCommand cmdWriteData = conn.CreateSqlCommand(conn.GetDbResource("UpdateShelvesetItemSerialization"));
				SqlParameter paramdocptr = new SqlParameter(conn.GetDbResource("SerialPtrParam"),
					SqlDbType.Binary, 16);
				paramdocptr.Value = textptr;
				cmdWriteData.Parameters.Add(paramdocptr);

				SqlParameter paramoffset = new SqlParameter(conn.GetDbResource("OffsetParam"),
					SqlDbType.Int);
				cmdWriteData.Parameters.Add(paramoffset);

				SqlParameter parambuffer = new SqlParameter(conn.GetDbResource("BufferParam"),
					SqlDbType.Binary, nBufLen);
				cmdWriteData.Parameters.Add(parambuffer);

				System.IO.MemoryStream streamBuffer = null;
				BinaryReader readerBuffer = null;

				try
				{
					// Open the MemoryStream with that buffer
					streamBuffer = new System.IO.MemoryStream(serializedContents);
					readerBuffer = new BinaryReader(streamBuffer);

					nErr = 0;

					int nOffset = 0;
					byte[] buffer = readerBuffer.ReadBytes(nBufLen);
					int nBytesRead = buffer.Length;

					while ( 0 < nBytesRead )
					{
						try
						{
							paramoffset.Value = nOffset;
							parambuffer.Value = buffer;

							cmdWriteData.ExecuteNonQuery();

							nOffset += nBytesRead;
							buffer = readerBuffer.ReadBytes(nBufLen);
							nBytesRead = buffer.Length;
						}
						catch ( Exception e )
						{
							conn.LogException(e);
							nErr = 1503;
							break;
						}
					}
				}
				catch ( Exception e )
				{
					conn.LogException(e);
					nErr = 1503;
				}
				finally
				{
					if ( null != readerBuffer )
					{
						readerBuffer.Close();
					}
				}
			}

			if ( null != s )
			{
				conn.LogMessage(VaultLogEntryType.Debug, String.Format("DB: {0} finished.", s));
			}

			return nErr;
		}

		/// <summary>
		/// Calls the DeleteShelveSet procedure with the repository, the user and a name of up to
		/// 256 characters. Returns 0 when the procedure returns 0. Both a nonzero procedure result
		/// and an exception map to 1106, so callers cannot tell a refusal from a database failure.
		/// </summary>
		public static int DeleteShelveSet( VaultSqlConn conn,
								int userid, int repid,
								string strShelveSetName )
		{

			string              s = null;
			int                 nErr = 1101;

			if ( null != conn )
			{
				nErr = 1;
				if ( 1 == conn.GetLogLevel() )
				{
					s = MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.Debug, String.Format("DB: {0} started.", s));
				}

				// create the command object
				SqlCommand cmdDeleteShelveSet = conn.CreateSqlStoredProc(conn.GetDbResource("DeleteShelveSet"));

				// set up the call data
				SqlParameter paramRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
				paramRepID.Value = repid;
				cmdDeleteShelveSet.Parameters.Add(paramRepID);

				SqlParameter paramUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
				paramUserID.Value = userid;
				cmdDeleteShelveSet.Parameters.Add(paramUserID);

				SqlParameter paramShelveSetName = new SqlParameter(conn.GetDbResource("SSNameParam"),
					SqlDbType.NVarChar, 256);
				paramShelveSetName.Value = strShelveSetName;
				cmdDeleteShelveSet.Parameters.Add(paramShelveSetName);

				SqlParameter paramErrValReturn = new SqlParameter(conn.GetDbResource("ErrValReturn"),
					SqlDbType.Int);
				paramErrValReturn.Direction = ParameterDirection.ReturnValue;
				cmdDeleteShelveSet.Parameters.Add(paramErrValReturn);

				try
				{
					cmdDeleteShelveSet.ExecuteNonQuery();
					int nRetValue = (int) paramErrValReturn.Value;
					if (0 == nRetValue)
					{
						nErr = 0;
					}
					else
					{
						nErr = 1106;
					}
				}
				catch ( Exception e )
				{
					conn.LogException(e);
					nErr = 1106;
				}
			}

			if ( null != s )
			{
				conn.LogMessage(VaultLogEntryType.Debug, String.Format("DB: {0} finished.", s));
			}

			return nErr;
		}

		/// <summary>
		/// Reads every shelveset summary for a user and repository. alShelvesetSummaries is created
		/// first, so it is never null, even when conn is null. Returns 0 after all rows are read,
		/// including when there are none. Returns 1104 when execution fails and 1229 when mapping a
		/// row fails; in that case the list keeps the rows added before the failure.
		/// </summary>
		public static int GetShelveSetList( VaultSqlConn conn,
								int userid, int repid,
								out ArrayList alShelvesetSummaries )
		{

			alShelvesetSummaries = new ArrayList();

			string              s = null;
			int                 nErr = 1101;

			if ( null != conn )
			{
				nErr = 1;
				if ( 1 == conn.GetLogLevel() )
				{
					s = MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.Debug, String.Format("DB: {0} started.", s));
				}

				// create the command object
				SqlCommand cmdGetShelveSetList = conn.CreateSqlStoredProc(conn.GetDbResource("GetShelveSetList"));

				// set up the call data
				SqlParameter paramRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
				paramRepID.Value = repid;
				cmdGetShelveSetList.Parameters.Add(paramRepID);

				SqlParameter paramUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
				paramUserID.Value = userid;
				cmdGetShelveSetList.Parameters.Add(paramUserID);

				SqlParameter paramErrValReturn = new SqlParameter(conn.GetDbResource("ErrValReturn"),
					SqlDbType.Int);
				paramErrValReturn.Direction = ParameterDirection.ReturnValue;
				cmdGetShelveSetList.Parameters.Add(paramErrValReturn);


SqlDataReader          dbReader = null;
				try
				{
					// SequentialAccess requires columns to be read in rising ordinal order within
					// each row. The getters below follow 0 through 8 for that reason.
					dbReader = cmdGetShelveSetList.ExecuteReader(CommandBehavior.SequentialAccess);
				}
				catch ( Exception e )
				{
					conn.LogException(e);
					nErr = 1104;
					if ( null != dbReader )
					{
						if ( ! dbReader.IsClosed )
						{
							dbReader.Close();
						}
						dbReader = null;
					}
				}

				if ( null != dbReader )
				{
					try
					{
ShelvesetSummary            ssSummary = null;
						// The first Read decides whether there are any rows. The do-while then
						// consumes each row exactly once.
						if ( dbReader.Read() )
						{
							// returns a set of items
							do
							{
								ssSummary = new ShelvesetSummary();

								ssSummary.ShelvesetId = dbReader.GetInt64(0);
								ssSummary.Name = dbReader.GetString(1);
								ssSummary.CreatorId = dbReader.GetInt32(2);
								ssSummary.RepositoryId = dbReader.GetInt32(3);
								// GetDateTime gives an unspecified-kind value, which ToLocalTime
								// treats as UTC. The stored time is therefore read as UTC and
								// shifted into the server's local zone before it is tagged local.
								ssSummary.ShelveDate = new VaultDateTime(dbReader.GetDateTime(4).ToLocalTime(), VaultDateTime.LocalKind);
								ssSummary.CommonAncestorPath = dbReader.GetString(5);
								ssSummary.CommonAncestorObjPath = dbReader.GetString(6);
								ssSummary.Comment = dbReader.GetString(7);
								ssSummary.CreatorLogin = dbReader.GetString(8);
								alShelvesetSummaries.Add(ssSummary);

							} while ( dbReader.Read() );
						}
						nErr = 0;
					}
					catch ( Exception e )
					{
						conn.LogException(e);
						nErr = 1229;
					}
					finally
					{
						// The reader is closed in finally, so a mapping error does not leave it
						// open on the connection.
						if ( ! dbReader.IsClosed )
						{
							dbReader.Close();
						}
					}
				}
			}

			if ( null != s )
			{
				conn.LogMessage(VaultLogEntryType.Debug, String.Format("DB: {0} finished.", s));
			}

			return nErr;
		}

		/// <summary>
		/// Calls the RenameShelveSet procedure and fills ssSummary from the first row it returns.
		/// ssSummary is always non-null. Returns 0 only when a row comes back. With no row it
		/// returns 1, leaving a default summary. Returns 1104 when execution fails and 1230 when
		/// mapping fails.
		/// </summary>
		public static int RenameShelveSet( VaultSqlConn conn,
                                                int userid, int repid,
                                                string strShelveSetName,
                                                string strNewName,
						out ShelvesetSummary ssSummary )
		{

			ssSummary = new ShelvesetSummary();

			string              s = null;
			int                 nErr = 1101;

			if ( null != conn )
			{
				nErr = 1;
				if ( 1 == conn.GetLogLevel() )
				{
					s = MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.Debug, String.Format("DB: {0} started.", s));
				}

				// create the command object
				SqlCommand cmdRenameShelveSet = conn.CreateSqlStoredProc(conn.GetDbResource("RenameShelveSet"));

				// set up the call data
				SqlParameter paramRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
				paramRepID.Value = repid;
				cmdRenameShelveSet.Parameters.Add(paramRepID);

				SqlParameter paramUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
				paramUserID.Value = userid;
				cmdRenameShelveSet.Parameters.Add(paramUserID);

				SqlParameter paramShelveSetName = new SqlParameter(conn.GetDbResource("SSNameParam"),
					SqlDbType.NVarChar, 256);
				paramShelveSetName.Value = strShelveSetName;
				cmdRenameShelveSet.Parameters.Add(paramShelveSetName);

				SqlParameter paramNewName = new SqlParameter(conn.GetDbResource("SSNewNameParam"),
					SqlDbType.NVarChar, 256);
				paramNewName.Value = strNewName;
				cmdRenameShelveSet.Parameters.Add(paramNewName);

				SqlParameter paramErrValReturn = new SqlParameter(conn.GetDbResource(
					"ErrValReturn"),  SqlDbType.Int);
				paramErrValReturn.Direction = ParameterDirection.ReturnValue;
				cmdRenameShelveSet.Parameters.Add(paramErrValReturn);


SqlDataReader          dbReader = null;
				try
				{
					dbReader = cmdRenameShelveSet.ExecuteReader(CommandBehavior.SequentialAccess);
				}
				catch ( Exception e )
				{
					conn.LogException(e);
					nErr = 1104;
					if ( null != dbReader )
					{
						if ( ! dbReader.IsClosed )
						{
							dbReader.Close();
						}
						dbReader = null;
					}
				}

				if ( null != dbReader )
				{
					try
					{
						if ( dbReader.Read() )
						{
							ssSummary.ShelvesetId = dbReader.GetInt64(0);
							ssSummary.Name = dbReader.GetString(1);
							ssSummary.CreatorId = dbReader.GetInt32(2);
							ssSummary.RepositoryId = dbReader.GetInt32(3);
							ssSummary.ShelveDate = new VaultDateTime(dbReader.GetDateTime(4).ToLocalTime(), VaultDateTime.LocalKind);
							ssSummary.CommonAncestorPath = dbReader.GetString(5);
							ssSummary.CommonAncestorObjPath = dbReader.GetString(6);
							ssSummary.Comment = dbReader.GetString(7);
							ssSummary.CreatorLogin = dbReader.GetString(8);
							nErr = 0;
						}
					}
					catch ( Exception e )
					{
						conn.LogException(e);
						nErr = 1230;
					}
					finally
					{
						if ( ! dbReader.IsClosed )
						{
							dbReader.Close();
						}
					}
				}
			}

			if ( null != s )
			{
				conn.LogMessage(VaultLogEntryType.Debug, String.Format("DB: {0} finished.", s));
			}

			return nErr;
		}

		/// <summary>
		/// Loads one shelveset from up to three result sets: a header row, one row per item, and
		/// one integer bug id per row. ssDetails stays null unless the header row exists. Returns 0
		/// once the header is read, even if later result sets are absent; 1 when there is no header
		/// row; 1104 when execution fails; and 1229 when any mapping step throws. nBufSize is the
		/// chunk size used to copy each item's content blob.
		/// </summary>
		public static int GetShelveSetDetails( VaultSqlConn conn,
                                                int userid, int repid,
                                                string strShelveSetName,
                                                int nBufSize,
						out ShelvesetDetails ssDetails )
		{

			ssDetails = null;

			int                 nErr = 1101;

			if ( null != conn )
			{
				nErr = 1;
				string s = null;
				if ( 1 == conn.GetLogLevel() )
				{
					s = MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.Debug, String.Format("DB: {0} started.", s));
				}

				// create the command object
				SqlCommand cmdGetShelveSetDetails = conn.CreateSqlStoredProc(conn.GetDbResource("GetShelveSetDetails"));

				// set up the call data
				SqlParameter paramRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
				paramRepID.Value = repid;
				cmdGetShelveSetDetails.Parameters.Add(paramRepID);

				SqlParameter paramUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
				paramUserID.Value = userid;
				cmdGetShelveSetDetails.Parameters.Add(paramUserID);

				SqlParameter paramShelveSetName = new SqlParameter(conn.GetDbResource("SSNameParam"),
					SqlDbType.NVarChar, 256);
				paramShelveSetName.Value = strShelveSetName;
				cmdGetShelveSetDetails.Parameters.Add(paramShelveSetName);

				SqlParameter paramErrValReturn = new SqlParameter(conn.GetDbResource("ErrValReturn"),
					SqlDbType.Int);
				paramErrValReturn.Direction = ParameterDirection.ReturnValue;
				cmdGetShelveSetDetails.Parameters.Add(paramErrValReturn);

SqlDataReader          dbReader = null;
				try
				{
					dbReader = cmdGetShelveSetDetails.ExecuteReader(CommandBehavior.SequentialAccess);
				}
				catch ( Exception e )
				{
					conn.LogException(e);
					nErr = 1104;
				}

				if ( null != dbReader )
				{
					try
					{
						if ( dbReader.Read() )
						{
							ssDetails = new ShelvesetDetails();

							ssDetails.ShelvesetId = dbReader.GetInt64(0);
							ssDetails.Name = dbReader.GetString(1);
							ssDetails.CreatorId = dbReader.GetInt32(2);
							ssDetails.RepositoryId = dbReader.GetInt32(3);
							ssDetails.ShelveDate = new VaultDateTime(dbReader.GetDateTime(4).ToLocalTime(), VaultDateTime.LocalKind);
							ssDetails.CommonAncestorPath = dbReader.GetString(5);
							ssDetails.CommonAncestorObjPath = dbReader.GetString(6);
							ssDetails.Comment = dbReader.GetString(7);
							ssDetails.CreatorLogin = dbReader.GetString(8);

							// A missing item result set still counts as success, with only the
							// header fields filled.
							if ( dbReader.NextResult() )
							{
								ArrayList altemp = new ArrayList();

ShelvesetItem                ssitemtemp = null;
								while ( dbReader.Read() )
								{
									ssitemtemp = new ShelvesetItem();

									ssitemtemp.Name = dbReader.GetString(0);
									ssitemtemp.RepositoryPath = dbReader.GetString(1);
									ssitemtemp.Details = dbReader.GetString(2);
									ssitemtemp.Type = dbReader.GetInt32(3);
									ssitemtemp.Comment = dbReader.GetString(4);
									ssitemtemp.ObjVerId = dbReader.GetInt64(5);
									ssitemtemp.ObjFullPath = dbReader.GetString(6);
									ssitemtemp.ObjId = dbReader.GetInt64(7);
									ssitemtemp.CompleteObjPath = dbReader.GetBoolean(8);
									ssitemtemp.SSItemID = dbReader.GetInt32(9);
// A NULL or 0 in column 10 means no modified date. Any other value is converted through the
// VaultDateTime tick constructor and then to local time.
long mdt = (dbReader.IsDBNull(10)) ? 0 : dbReader.GetInt64(10);
									ssitemtemp.ModifiedDate = (mdt == 0) ? null : new VaultDateTime(mdt).ToLocalTime();
									ssitemtemp.IDEClientRowNum = (dbReader.IsDBNull(11)) ? 0 : dbReader.GetInt32(11);
									// The shelveset id is copied onto each item, because
									// GetShelvedFile later looks up an item's content from its
									// SSID and SSItemID alone.
									ssitemtemp.SSID = ssDetails.ShelvesetId;

// A fresh buffer is allocated for each item. If nBufSize is 0, GetBytes returns 0 at once and the
// item's contents come back empty.
byte[]                          bytebuf = new byte[nBufSize];
									long nFileStart = 0;
									long nBytesRead = 0;
									long lTotal = 0;

MemoryStream                     msContent = null;
									nBytesRead = dbReader.GetBytes(12,
										nFileStart, bytebuf, 0, nBufSize);
									// The MemoryStream capacity comes from the first chunk only
									// and grows as later chunks are written. Example: a
									// 10,000-byte blob with nBufSize 4096 is copied as 4096, 4096
									// and 1808 bytes, and then GetBytes returns 0.
									msContent = new MemoryStream((int)nBytesRead);

									//Copy from ssi_content as many bytes as you can into bytebuf
									//starting from the beginning of the field (0) until you read 0 bytes. Keep track of your file pointer.
									while ( 0 < nBytesRead )
									{
										//Write out the bytes you already read
										msContent.Write(bytebuf, 0, (int)nBytesRead);
										nFileStart += nBytesRead;
										lTotal += nBytesRead;
										nBytesRead = dbReader.GetBytes(12,
											nFileStart, bytebuf, 0, nBufSize);
									}

									ssitemtemp.SerializedContents = msContent.ToArray();
									// Columns 13 and 14 are read only after the whole blob in
									// column 12 has been consumed, as sequential access requires.
									ssitemtemp.FileLength = dbReader.GetInt64(13);
									// The CRC is stored as a signed int and reinterpreted here.
									// For example, -1 becomes 4294967295, the inverse of the cast
									// in ShelveFileInfo.
									ssitemtemp.FileCRC = (uint)dbReader.GetInt32(14);

									altemp.Add(ssitemtemp);
								}

								// With no item rows, Items is left as ShelvesetDetails initialises
								// it, not set to an empty array.
								if (0 < altemp.Count)
								{
									ssDetails.Items = (ShelvesetItem [])altemp.ToArray(typeof(ShelvesetItem));
								}

								if ( dbReader.NextResult() )
								{
									ArrayList altempbugs = new ArrayList();

									// The first Read checks for any bug rows. The inner loop then
									// takes the rest, so each id is added once, in row order.
									if ( dbReader.Read() )
									{
										altempbugs.Add(dbReader.GetInt32(0));

										while ( dbReader.Read() )
										{
											altempbugs.Add(dbReader.GetInt32(0));
										}
									}

									if (0 < altempbugs.Count)
									{
										ssDetails.BugIds = (int [])altempbugs.ToArray(typeof(int));
									}
								}
							}
							// This point is reached only when the header row exists, whatever the
							// later result sets held.
							nErr = 0;
						}
					}
					catch ( Exception e )
					{
						conn.LogException(e);
						nErr = 1229;
					}
					finally
					{
						if ( ! dbReader.IsClosed )
						{
							dbReader.Close();
						}
					}
				}

				if ( null != s )
				{
					conn.LogMessage(VaultLogEntryType.Debug, String.Format("DB: {0} finished.", s));
				}
			}
			return nErr;
		}

		/// <summary>
		/// Calls the ShelveFile procedure to record an item's length and CRC and to get the 16-byte
		/// pointer that chunked writes target. Returns 0 when the procedure returns 0. A nonzero
		/// procedure result leaves 1100. An exception is logged and rethrown as
		/// VaultDbException(1103).
		/// </summary>
		public static int ShelveFileInfo( VaultSqlConn conn,
                                                int nRepID, long ssID, int ssItemID,
                                                long nFileLength, uint nFileCRC,
                                                ref byte [] fileptr )
		{

			string              s = null;
			int                 nErr = 1101;

			if ( null != conn )
			{
				nErr = 1100;
				if ( 1 == conn.GetLogLevel() )
				{
					s = MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.Debug, String.Format("DB: {0} started.", s));
				}

				// create the command object
				SqlCommand cmdShelveFile = conn.CreateSqlStoredProc(conn.GetDbResource("ShelveFile"));

				// set up the call data
				SqlParameter paramSSID = new SqlParameter(conn.GetDbResource("SSIDParam"), SqlDbType.BigInt);
				paramSSID.Value = ssID;
				cmdShelveFile.Parameters.Add(paramSSID);

				SqlParameter paramSSItemID = new SqlParameter(conn.GetDbResource("SSItemIDParam"), SqlDbType.Int);
				paramSSItemID.Value = ssItemID;
				cmdShelveFile.Parameters.Add(paramSSItemID);

				SqlParameter paramFileLen = new SqlParameter(conn.GetDbResource("FileLengthParam"), SqlDbType.BigInt);
				paramFileLen.Value = nFileLength;
				cmdShelveFile.Parameters.Add(paramFileLen);

				SqlParameter paramFileCRC = new SqlParameter(conn.GetDbResource("FileCRCParam"), SqlDbType.Int);
				// An unchecked cast keeps the bit pattern. For example, a CRC of 4294967295 is
				// sent as -1, and GetShelveSetDetails casts it back to uint.
				paramFileCRC.Value = (int)nFileCRC;
				cmdShelveFile.Parameters.Add(paramFileCRC);

				SqlParameter paramFilePtr = new SqlParameter(conn.GetDbResource("FilePtrParam"),
					SqlDbType.Binary, 16);
				paramFilePtr.Direction = ParameterDirection.Output;
				cmdShelveFile.Parameters.Add(paramFilePtr);

				SqlParameter paramErrValReturn = new SqlParameter(conn.GetDbResource("ErrValReturn"),
					SqlDbType.Int);
				paramErrValReturn.Direction = ParameterDirection.ReturnValue;
				cmdShelveFile.Parameters.Add(paramErrValReturn);

				try
				{
					cmdShelveFile.ExecuteNonQuery();

					if ( 0 == (int) paramErrValReturn.Value )
					{
						nErr = 0;
						// may be legtimately be null
						if ( paramFilePtr.Value != System.DBNull.Value )
						{
							// Because fileptr is passed by ref, a DBNull output leaves the
							// caller's array unchanged while the method still returns 0.
							fileptr = (byte[]) paramFilePtr.Value;
						}
					}
				}
				catch ( Exception e )
				{
					conn.LogException(e);
					nErr = 1103;
					throw new VaultDbException(nErr);
				}
			}

			if ( null != s )
			{
				conn.LogMessage(VaultLogEntryType.Debug, String.Format("DB: {0} finished.", s));
			}

			return nErr;
		}

		/// <summary>
		/// Streams the stored content of one shelveset item into stream, row by row. Each row gives
		/// a 64-bit value in column 0, a CRC in column 1 and a blob in column 2, and the blob is
		/// copied in nBufSize chunks. nTotalBytesRead accumulates across all rows. If execution
		/// fails, a VaultDbException(1104) is thrown. A failure while writing a header or copying a
		/// row sets 1104 and stops further rows. Otherwise the procedure's return value decides
		/// between 0 and 1102.
		/// </summary>
		public static int GetShelvedFile( VaultSqlConn conn,
							 ShelvesetItem ssitem,
							 int nBufSize, string strFileToken, Stream stream,
							 ListDictionary ldDataStreams,
							 RunningCRC32 crc, ref uint nCRC,
							 ref long nTotalBytesRead )
		{
			int                nErr = 1101;

			if ( null != conn )
			{
				nErr = 1;
				string s = null;
				if ( 1 == conn.GetLogLevel() )
				{
					s = MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.Debug, String.Format("DB: {0} started.", s));
				}

// The counter fills both header numbers and rises by one per row, so the first row's header gets 1
// and 1, and the second gets 2 and 2. Headers are written only when strFileToken is non-null.
int                      nLogStreamCount = 1;
				// create the command object
				SqlCommand cmdGetFile = conn.CreateSqlStoredProc(conn.GetDbResource("GetShelvedFile"));

				// set up the call data
				SqlParameter paramSSID = new SqlParameter(conn.GetDbResource("SSIDParam"), SqlDbType.BigInt);
				paramSSID.Value = ssitem.SSID;
				cmdGetFile.Parameters.Add(paramSSID);

				SqlParameter paramSSItemID = new SqlParameter(conn.GetDbResource("SSItemIDParam"), SqlDbType.Int);
				paramSSItemID.Value = ssitem.SSItemID;
				cmdGetFile.Parameters.Add(paramSSItemID);

				SqlParameter paramErrValReturn = new SqlParameter(conn.GetDbResource("ErrValReturn"),
					SqlDbType.Int);
				paramErrValReturn.Direction = ParameterDirection.ReturnValue;
				cmdGetFile.Parameters.Add(paramErrValReturn);

SqlDataReader          dbReader = null;
				try
				{
					dbReader = cmdGetFile.ExecuteReader(CommandBehavior.SequentialAccess);
					nErr = 0;
				}
				catch ( Exception e )
				{
					conn.LogException(e);
					nErr = 1104;
					if ( null != dbReader && ! dbReader.IsClosed )
					{
						dbReader.Close();
						dbReader = null;
					}
					throw new VaultDbException(nErr);
				}

				if ( 0 == nErr && null != dbReader )
				{
   byte                     []bytebuf = new byte[nBufSize];
					long                nBytesRead = 0;
					long                nFileStart = 0;

					// Checking nErr first stops reading at the first row that failed.
					while ( 0 == nErr && dbReader.Read() )
					{
						if(strFileToken != null)
						{
							try
							{
								VaultStreamHeader header = new VaultStreamHeader(dbReader.GetInt64(0), strFileToken, nLogStreamCount, nLogStreamCount);
								header.WriteToStream(stream);
								nLogStreamCount++;
							}
							catch ( Exception e )
							{
								conn.LogException(e);
								nErr = 1104;
							}
						}

						if ( 0 == nErr )
						{
							try
							{
								// nCRC is reloaded from the row's stored CRC at the start of every
								// row. If crc is given, it is then updated with that row's bytes,
								// so after the loop it reflects only the last row.
								nCRC = (uint) dbReader.GetInt32(1);
								// get the chunk
								nFileStart = 0;
								nBytesRead = dbReader.GetBytes(2,
								   nFileStart, bytebuf, 0, nBufSize);

								// workhorse
								while ( 0 < nBytesRead )
								{
									nTotalBytesRead += nBytesRead;

									if(null != crc)
									{
										crc.Compute(bytebuf, 0, (ulong)nBytesRead, ref nCRC);
									}

									//Write the block from the DB to the dataStream
									stream.Write(bytebuf, 0, (int)nBytesRead);
									nFileStart += nBytesRead;
									// get the chunk
									nBytesRead = dbReader.GetBytes(2,
										 nFileStart, bytebuf, 0, nBufSize);
								}
							}
							catch ( Exception e )
							{
								conn.LogException(e);
								nErr = 1104;
							}
						}
					}

					if ( !dbReader.IsClosed )
					{
						// The reader must be closed before the return-value parameter is filled.
						// Close errors are swallowed so that the row-reading outcome decides nErr.
						try
						{
							dbReader.Close();
						}
						catch
						{
						}
					}

					if ( 0 == nErr )
					{
						// A nonzero return from the procedure turns an otherwise clean read into
						// 1102.
						nErr = ( 0 == (int) paramErrValReturn.Value) ? 0 : 1102;
					}
				}
				else
				{
					nErr = 1104;
				}

				if ( null != s )
				{
					conn.LogMessage(VaultLogEntryType.Debug, String.Format("DB: {0} finished.", s));
				}
			}
			return nErr;
		}

		/*
		 *  This function gets the external properties for a given vssobject.
		 *  If there are external properties, they are returned in externInfo.
		 *  Otherwise, an empty externInfo is returned.
		 */
		public static int GetExternalProperties( VaultSqlConn conn,
                                                long nObjID,
						out VaultItemExternInfo externInfo )
		{

			// externInfo is created before anything else, so callers always get an object. When no
			// row exists, that object keeps its default values. The procedure name is given
			// directly here rather than taken from a resource.
			externInfo = new VaultItemExternInfo();
			int                nErr = 1101;

			if ( null != conn )
			{
				nErr = 1;
				string              s = null;
				if ( 1 == conn.GetLogLevel() )
				{
					s = MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.Debug, String.Format("DB: {0} started.", s));
				}

				// create the command object
				SqlCommand cmdGetExtProperties = conn.CreateSqlStoredProc("spgetobjectexternalproperties");

				// set up the call data
				SqlParameter paramObjID = new SqlParameter(conn.GetDbResource("ObjIDParam"),
					SqlDbType.BigInt);
				paramObjID.Value = nObjID;
				cmdGetExtProperties.Parameters.Add(paramObjID);

SqlDataReader          dbReader = null;
				try
				{
					// Execution failure sets 1104, and the block below then skips reading because
					// nErr is not 0.
					dbReader = cmdGetExtProperties.ExecuteReader(CommandBehavior.SingleResult);
					nErr = 0;
				}
				catch ( Exception e )
				{
					conn.LogException(e);
					nErr = 1104;
				}

				try
				{
					// Only the first row is used. No row still returns 0. An exception while
					// mapping is not caught here; it propagates after the finally block closes the
					// reader and logs the finish message.
					if ( 0 == nErr && null != dbReader && dbReader.Read() )
					{
						externInfo.ExternType = dbReader.GetInt16(0);
						externInfo.ExternID = dbReader.GetInt32(1);
						externInfo.ExternPath = dbReader.GetString(2);
						// Unlike the shelveset dates, this value is tagged UTC without any
						// conversion to local time.
						externInfo.ImportDate = new VaultDateTime(dbReader.GetDateTime(3), VaultDateTime.UtcKind);
						externInfo.ImportUserName = dbReader.GetString(4);
					}
				}
				finally
				{
					if ( null != dbReader && ! dbReader.IsClosed )
					{
						dbReader.Close();
					}
					if ( null != s )
					{
						conn.LogMessage(VaultLogEntryType.Debug, String.Format("DB: {0} finished.", s));
					}
				}
			}
			return nErr;
		}
	}
}
