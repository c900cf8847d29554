/*
 * Runs ClientInstance's get, check-out, undo, commit, import, shelve and unshelve flows over HTTP
 * against an HttpListener on loopback. Serve runs on its own thread and answers SOAP calls by
 * action name with canned envelopes, recording the request bodies that tests inspect. Two pages
 * carry file bytes: a BeginDownload call stores bytes in _pendingDownload for the next download
 * request to stream and clear, and the upload page keeps its body in _uploaded. Every test logs
 * in, selects repository 1 and, where files are involved, builds its tree by hand and maps "$" to
 * a temporary working folder.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

using VaultClientNetLib;
using VaultLib;
using Xunit;

namespace VaultClientOperationsLib.Tests
{
	/// <summary>
	/// Get against a local listener that answers like the server: BeginDownloadFiles prepares
	/// the file (as a VCDIFF delta from the base version the client asks for), the download
	/// page streams header and delta, EndDownloadFiles ends it.
	/// </summary>
	public class GetTests : IDisposable
	{
		/// <summary>
		/// Every response body element is placed in this namespace so the client reads it as the
		/// server's answer.
		/// </summary>
		const string NS = "http://www.dorlaren.com/schemas/vault";
		readonly TempDir _tmp = new TempDir();
		readonly HttpListener _listener = new HttpListener();
		readonly string _strBase;
		/// <summary>
		/// Indexed by ObjVerID: entries 1 and 2 are file contents. Slot 0 stays null because a base
		/// of 0 means the client has no version, and Serve then builds the delta with no source.
		/// </summary>
		readonly string[] _versions = { null, "first version\n", "first version\nand a second line\n" };
		/// <summary>
		/// Filled by the BeginDownload handlers and cleared by the download page, so each prepared
		/// stream is sent once.
		/// </summary>
		byte[] _pendingDownload = null;
		/// <summary>
		/// Stays -1 until a BeginDownloadFiles arrives. 0 means the whole file was requested; 1
		/// means a delta from version 1.
		/// </summary>
		long _nLastBase = -1;
		/// <summary>
		/// These fields hold the last commit, end, shelve and upload requests the serving thread
		/// saw, for the tests' assertions.
		/// </summary>
		string _strCommitRequest = null;
		string _strEndTx = null;
		string _strShelveRequest = null;
		string _strUploadQuery = null;
		byte[] _uploaded = null;

		public GetTests()
		{
			// Binding port 0 finds a free port. The probe is stopped so the HttpListener can take
			// that port, and the prefix needs its trailing slash.
			TcpListener probe = new TcpListener( IPAddress.Loopback, 0 );
			probe.Start();
			int nPort = ( (IPEndPoint)probe.LocalEndpoint ).Port;
			probe.Stop();
			_strBase = "http://127.0.0.1:" + nPort + "/VaultService";
			_listener.Prefixes.Add( _strBase + "/" );
			_listener.Start();
			Thread t = new Thread( Serve );
			// A background thread does not keep the process alive. Closing the listener in Dispose
			// makes GetContext throw, which ends Serve.
			t.IsBackground = true;
			t.Start();
		}

		public void Dispose()
		{
			_listener.Close();
			_tmp.Dispose();
		}

		/// <summary>
		/// Builds a VCDIFF delta from strSource to strTarget. With a null source, SetSource gets no
		/// stream, so the delta carries the whole target, as for a first get or an added file.
		/// </summary>
		static byte[] Delta( string strSource, string strTarget )
		{
			VCDiff.VCDiff dif = new VCDiff.VCDiff();
			MemoryStream delta = new MemoryStream();
			if ( strSource != null )
			{
				dif.SetSource( new MemoryStream( Encoding.UTF8.GetBytes( strSource ) ) );
			}
			else
			{
				dif.SetSource();
			}
			dif.SetTarget( new MemoryStream( Encoding.UTF8.GetBytes( strTarget ) ) );
			dif.SetDelta( delta );
			Assert.True( dif.Create() );
			return delta.ToArray();
		}

		void Serve()
		{
			while ( _listener.IsListening )
			{
				HttpListenerContext ctx;
				try
				{
					ctx = _listener.GetContext();
				}
				catch ( Exception )
				{
					return;
				}
				byte[] buf;
				// Dispatch is by path: the upload page, the download page, and otherwise a SOAP
				// call.
				if ( ctx.Request.Url.AbsolutePath.EndsWith( "/" + VaultConnection.UPLOAD_PAGE ) )
				{
					MemoryStream ms = new MemoryStream();
					ctx.Request.InputStream.CopyTo( ms );
					_uploaded = ms.ToArray();
					// The query is kept so tests can check the transaction and file tokens the
					// client sent.
					_strUploadQuery = ctx.Request.Url.Query;
					buf = new byte[0];
				}
				else if ( ctx.Request.Url.AbsolutePath.EndsWith( "/" + VaultConnection.DOWNLOAD_PAGE ) )
				{
					// When nothing is prepared an empty body is sent. Clearing keeps a later
					// download from replaying old bytes.
					buf = _pendingDownload ?? new byte[0];
					_pendingDownload = null;
					ctx.Response.ContentType = "application/octet-stream";
				}
				else
				{
					string strRequest = new StreamReader( ctx.Request.InputStream ).ReadToEnd();
					// The SOAPAction value arrives in quotes. Handlers match only its last path
					// segment through EndsWith.
					string strAction = ctx.Request.Headers["SOAPAction"].Trim( '"' );
					string strBody;
					if ( strAction.EndsWith( "/Login" ) )
					{
						strBody = "<LoginResponse xmlns=\"" + NS + "\"><LoginResult>0</LoginResult><strAuthToken>tok</strAuthToken></LoginResponse>";
					}
					else if ( strAction.EndsWith( "/BeginDownloadFiles" ) )
					{
						// A first get of version 1 sends base 0 and target 1, giving Delta(null,
						// "first version\n"). A later get with baseline 1 sends base 1 and target
						// 2, giving a delta from _versions[1] to _versions[2].
						long nBase = long.Parse( Regex.Match( strRequest, "<BaseObjVerID>(\\d+)</BaseObjVerID>" ).Groups[1].Value );
						long nTarget = long.Parse( Regex.Match( strRequest, "<TargetObjVerID>(\\d+)</TargetObjVerID>" ).Groups[1].Value );
						_nLastBase = nBase;
						string strTarget = _versions[nTarget];
						byte[] delta = Delta( nBase == 0 ? null : _versions[nBase], strTarget );
						MemoryStream ms = new MemoryStream();
						// The stream header carries the delta length and the token tok-a, the same
						// FileToken as in the response body, so the client can pair the stream
						// with its request.
						new VaultStreamHeader( delta.Length, "tok-a", 1, 1 ).WriteToStream( ms );
						ms.Write( delta, 0, delta.Length );
						_pendingDownload = ms.ToArray();
						// The CRC is of the full target text, not of the delta, so it matches the
						// file the client rebuilds.
						uint crc = new FileCRC32().GetCRC( new MemoryStream( Encoding.UTF8.GetBytes( strTarget ) ) );
						strBody = "<BeginDownloadFilesResponse xmlns=\"" + NS + "\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><BeginDownloadFilesResult>0</BeginDownloadFilesResult>"
							+ "<requests><VaultRequestGetFile><ItemPath>$/a.txt</ItemPath><Response xsi:type=\"VaultResponseGetFile\"><Status>1590</Status><FileToken>tok-a</FileToken><FileCRC>" + crc + "</FileCRC></Response>"
							+ "<BaseObjVerID>" + nBase + "</BaseObjVerID><TargetObjVerID>" + nTarget + "</TargetObjVerID></VaultRequestGetFile></requests>"
							+ "<strDownloadID>dl-1</strDownloadID></BeginDownloadFilesResponse>";
					}
					else if ( strAction.EndsWith( "/BeginDownloadShelvedFiles" ) )
					{
						// as the server: the bytes kept are those uploaded; length and CRC are the request item's
						MemoryStream ms = new MemoryStream();
						// Streams back the bytes kept by an earlier shelve in the same test, which
						// is what filled _uploaded.
						new VaultStreamHeader( _uploaded.Length, "tok-s", 1, 1 ).WriteToStream( ms );
						ms.Write( _uploaded, 0, _uploaded.Length );
						_pendingDownload = ms.ToArray();
						strBody = "<BeginDownloadShelvedFilesResponse xmlns=\"" + NS + "\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><BeginDownloadShelvedFilesResult>0</BeginDownloadShelvedFilesResult>"
							+ "<requests><VaultRequestGetShelvedFile><ItemPath>$/a.txt</ItemPath><Response xsi:type=\"VaultResponseGetFile\"><Status>1590</Status><FileToken>tok-s</FileToken>"
							+ Regex.Match( strRequest, "<FileLength>\\d+</FileLength><FileCRC>\\d+</FileCRC>" ).Value + "</Response></VaultRequestGetShelvedFile></requests>"
							+ "<strDownloadID>dl-2</strDownloadID></BeginDownloadShelvedFilesResponse>";
					}
					else if ( strAction.EndsWith( "/CheckOutFiles" ) || strAction.EndsWith( "/UndoCheckOut" ) )
					{
						// The two calls differ only in wrapper names: CheckOutFiles answers in
						// vrcoCheckouts of VaultRequestCheckOut, UndoCheckOut in requests of
						// VaultRequestUndoCheckOut. Both report status 0 for $/a.txt.
						string strName = strAction.Substring( strAction.LastIndexOf( '/' ) + 1 );
						string strParam = strName == "CheckOutFiles" ? "vrcoCheckouts" : "requests";
						string strItem = strName == "CheckOutFiles" ? "VaultRequestCheckOut" : "VaultRequestUndoCheckOut";
						strBody = "<" + strName + "Response xmlns=\"" + NS + "\"><" + strName + "Result>0</" + strName + "Result><" + strParam + "><" + strItem
							+ "><ItemPath>$/a.txt</ItemPath><Response><Status>0</Status></Response></" + strItem + "></" + strParam + "></" + strName + "Response>";
					}
					else if ( strAction.EndsWith( "/BeginTx" ) )
					{
						// Kept so tests can read ObjVerID and Comment. The reply's FileToken up-1
						// and transaction tx-1 are what the client must then send in the upload
						// query.
						_strCommitRequest = strRequest;
						strBody = "<BeginTxResponse xmlns=\"" + NS + "\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><BeginTxResult>0</BeginTxResult><requests>"
							+ "<VaultRequestItem xsi:type=\"VaultRequestCheckIn\"><ItemPath>$/a.txt</ItemPath><Response xsi:type=\"VaultResponseCheckIn\"><Status>0</Status><FileToken>up-1</FileToken></Response></VaultRequestItem>"
							+ "</requests><strTxID>tx-1</strTxID></BeginTxResponse>";
					}
					else if ( strAction.EndsWith( "/BeginTxImport" ) )
					{
						// Import commit: the request is kept for nTxUserID, and the reply gives
						// token up-2 in transaction tx-2.
						_strCommitRequest = strRequest;
						strBody = "<BeginTxImportResponse xmlns=\"" + NS + "\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><BeginTxImportResult>0</BeginTxImportResult><requests>"
							+ "<VaultRequestItem xsi:type=\"VaultRequestAddFile\"><ItemPath>$/b.txt</ItemPath><Response xsi:type=\"VaultResponseAddFile\"><Status>0</Status><FileToken>up-2</FileToken></Response></VaultRequestItem>"
							+ "</requests><strTxID>tx-2</strTxID></BeginTxImportResponse>";
					}
					else if ( strAction.EndsWith( "/BeginSaveShelveSet" ) )
					{
						// Kept for its IDEClientRowNum values. The shelveset ID returned as the
						// result of Shelve comes from EndSaveShelveSet's ssid, 12.
						_strShelveRequest = strRequest;
						strBody = "<BeginSaveShelveSetResponse xmlns=\"" + NS + "\"><BeginSaveShelveSetResult>0</BeginSaveShelveSetResult><strShelveID>sv-1</strShelveID></BeginSaveShelveSetResponse>";
					}
					else if ( strAction.EndsWith( "/EndSaveShelveSet" ) )
					{
						strBody = "<EndSaveShelveSetResponse xmlns=\"" + NS + "\"><EndSaveShelveSetResult>0</EndSaveShelveSetResult><ssid>12</ssid></EndSaveShelveSetResponse>";
					}
					else if ( strAction.EndsWith( "/EndTx" ) )
					{
						// Kept for nTxAction. The new revision 7 reaches the caller, for example
						// as Commit_FolderImport's end revision.
						_strEndTx = strRequest;
						strBody = "<EndTxResponse xmlns=\"" + NS + "\"><EndTxResult>0</EndTxResult><nNewRevision>7</nNewRevision></EndTxResponse>";
					}
					else if ( strAction.EndsWith( "/GetRepositoryStructure" ) )
					{
						// Used when the client refreshes after a commit: a.txt now has ObjVerID 3
						// and version 2 at revision 7.
						strBody = "<GetRepositoryStructureResponse xmlns=\"" + NS + "\"><GetRepositoryStructureResult>0</GetRepositoryStructureResult><nReturnTargetRevision>7</nReturnTargetRevision>"
							+ "<rd><Root><ID>1</ID><Name>$</Name><Change>3</Change><Files><VaultFileDelta><ID>5</ID><ObjVerID>3</ObjVerID><Version>2</Version><Name>a.txt</Name><Change>3</Change></VaultFileDelta></Files></Root><TargetRevision>7</TargetRevision></rd>"
							+ "</GetRepositoryStructureResponse>";
					}
					else
					{
						// Any other action gets an empty success, with Result 0.
						string strName = strAction.Substring( strAction.LastIndexOf( '/' ) + 1 );
						strBody = "<" + strName + "Response xmlns=\"" + NS + "\"><" + strName + "Result>0</" + strName + "Result></" + strName + "Response>";
					}
					buf = Encoding.UTF8.GetBytes( "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" + strBody + "</soap:Body></soap:Envelope>" );
					ctx.Response.ContentType = "text/xml; charset=utf-8";
				}
				ctx.Response.OutputStream.Write( buf, 0, buf.Length );
				// Closing the response completes the client's HTTP call.
				ctx.Response.Close();
			}
		}

		[Fact]
		public void GetWritesTheFileAndTheNextGetIsADeltaFromItsBaseline()
		{
			ClientInstance ci = new ClientInstance();
			ci.InitFromShadowFolders( VaultConnection.AccessLevelType.Normal, _tmp.Sub( "cache" ) );
			Assert.Equal( 0, ci.Login( _strBase, "joe", "pw" ) );
			ci.SetActiveRepositoryID( 1, "joe", "guid-1", false, false );
			VaultClientFolder root = new VaultClientFolder();
			root.Name = "$";
			VaultClientFile f = new VaultClientFile();
			f.Name = "a.txt";
			f.ID = 5;
			f.ObjVerID = 1;
			f.Version = 1;
			f.Parent = root;
			root.Files.Add( f );
			ci.TreeCache.Repository.Root = root;
			string strLocal = _tmp.Sub( "wf" );
			ci.TreeCache.SetWorkingFolder( "$", strLocal );

			// No local file exists yet, so the client asks for base 0 and gets the whole version
			// 1.
			ci.Get( root, true, false, MakeWritableType.Off, SetFileTimeType.Current, MergeType.None, null );
			Assert.Equal( 0, _nLastBase );
			Assert.Equal( _versions[1], File.ReadAllText( Path.Combine( strLocal, "a.txt" ) ) );
			Assert.Equal( WorkingFolderFileStatus.Current, ci.GetWorkingFolder( root ).GetStatus( f ) );

			// Raising the ObjVerID on the client tree makes version 2 the latest while the
			// baseline stays at 1.
			f.ObjVerID = 2;
			f.Version = 2;
			Assert.Equal( WorkingFolderFileStatus.LatestNotInWorkingFolder, ci.GetWorkingFolder( root ).GetStatus( f ) );
			VaultGetResponse[] resp = ci.Get( new VaultClientFile[] { f }, false, MakeWritableType.Off, SetFileTimeType.Current, MergeType.None, null );
			// The second get asks for a delta from baseline 1. The 1590 status is echoed from the
			// canned response.
			Assert.Equal( 1, _nLastBase );
			Assert.Equal( 1590, Assert.Single( resp ).Response.Status );
			Assert.Equal( _versions[2], File.ReadAllText( Path.Combine( strLocal, "a.txt" ) ) );
			Assert.Equal( WorkingFolderFileStatus.Current, ci.GetWorkingFolder( root ).GetStatus( f ) );
		}

		[Fact]
		public void GetOfAMissingWorkingFileAsksForTheWholeFile()
		{
			ClientInstance ci = new ClientInstance();
			ci.InitFromShadowFolders( VaultConnection.AccessLevelType.Normal, _tmp.Sub( "cache" ) );
			ci.Login( _strBase, "joe", "pw" );
			ci.SetActiveRepositoryID( 1, "joe", "guid-1", false, false );
			VaultClientFolder root = new VaultClientFolder();
			root.Name = "$";
			VaultClientFile f = new VaultClientFile();
			f.Name = "a.txt";
			f.ID = 5;
			f.ObjVerID = 1;
			f.Parent = root;
			root.Files.Add( f );
			ci.TreeCache.Repository.Root = root;
			string strDisk = Path.Combine( _tmp.Sub( "wf" ), "a.txt" );
			ci.TreeCache.SetWorkingFolder( "$", Path.GetDirectoryName( strDisk ) );
			ci.Get( f, false, MakeWritableType.Off, SetFileTimeType.Current, MergeType.None, null );
			// The fetched file is read-only, so the attribute is cleared first or Delete would
			// throw.
			File.SetAttributes( strDisk, FileAttributes.Normal );
			File.Delete( strDisk );
			Assert.Equal( WorkingFolderFileStatus.Missing, ci.GetWorkingFolder( f ).GetStatus( f ) );

			ci.Get( f, false, MakeWritableType.Off, SetFileTimeType.Current, MergeType.None, null );
			// Even with a known baseline, a missing file makes the client ask for base 0, the
			// whole file.
			Assert.Equal( 0, _nLastBase );
			Assert.Equal( _versions[1], File.ReadAllText( strDisk ) );
			Assert.Equal( WorkingFolderFileStatus.Current, ci.GetWorkingFolder( f ).GetStatus( f ) );
		}

		[Fact]
		public void UndoCheckOutWithReplacePutsTheBaselineBackReadOnly()
		{
			ClientInstance ci = new ClientInstance();
			ci.InitFromShadowFolders( VaultConnection.AccessLevelType.Normal, _tmp.Sub( "cache" ) );
			ci.Login( _strBase, "joe", "pw" );
			ci.SetActiveRepositoryID( 1, "joe", "guid-1", false, false );
			VaultClientFolder root = new VaultClientFolder();
			root.Name = "$";
			VaultClientFile f = new VaultClientFile();
			f.Name = "a.txt";
			f.ID = 5;
			f.ObjVerID = 1;
			f.Parent = root;
			root.Files.Add( f );
			ci.TreeCache.Repository.Root = root;
			string strLocal = _tmp.Sub( "wf" );
			string strDisk = Path.Combine( strLocal, "a.txt" );
			ci.TreeCache.SetWorkingFolder( "$", strLocal );
			ci.Get( f, false, MakeWritableType.Off, SetFileTimeType.Current, MergeType.None, null );
			// With MakeWritableType.Off the fetched file is left read-only.
			Assert.True( ( File.GetAttributes( strDisk ) & FileAttributes.ReadOnly ) != 0 );

			Assert.Equal( 0, Assert.Single( ci.CheckOut( f, VaultCheckOutTypes.CheckOut, "editing" ) ).Status );
			Assert.True( ci.IsCheckedOutByMeOnThisMachine( f ) );
			File.WriteAllText( strDisk, "my edit" );
			Assert.Equal( WorkingFolderFileStatus.FileModified, ci.GetWorkingFolder( f ).GetStatus( f ) );

			// Replace puts back the baseline content, read-only, and clears the check-out.
			ci.UndoCheckOut( new VaultClientFile[] { f }, LocalCopyType.Replace );
			Assert.False( ci.IsCheckedOutByMeOnAnyMachine( f ) );
			Assert.Equal( _versions[1], File.ReadAllText( strDisk ) );
			Assert.True( ( File.GetAttributes( strDisk ) & FileAttributes.ReadOnly ) != 0 );
			Assert.Equal( WorkingFolderFileStatus.Current, ci.GetWorkingFolder( f ).GetStatus( f ) );
		}

		[Fact]
		public void AnImportCommitSendsTheExportedDeltaInTheExportedAuthorsName()
		{
			ClientInstance ci = new ClientInstance();
			ci.InitFromShadowFolders( VaultConnection.AccessLevelType.Normal, _tmp.Sub( "cache" ) );
			ci.Login( _strBase, "joe", "pw" );
			ci.SetActiveRepositoryID( 1, "joe", "guid-1", false, false );
			// Three bytes before and two after the delta mean the upload equals the delta only if
			// the client reads exactly the span described to the item, not the whole export
			// stream.
			byte[] delta = Delta( null, "imported\n" );
			MemoryStream export = new MemoryStream();
			export.Write( new byte[] { 9, 9, 9 }, 0, 3 );
			export.Write( delta, 0, delta.Length );
			export.Write( new byte[] { 7, 7 }, 0, 2 );
			ChangeSetItemColl items = new ChangeSetItemColl();
			items.Add( new ChangeSetItem_AddFile_Import( VaultDateTime.Now, 8, 1, 80, 9, 0, delta.Length, 0, 3, 0, export, "c", "", "$/b.txt" ) );

			long nEnd = 0;
			// Pre-set to 1 so the zeros checked below must come from the call.
			int[] nStatus = new int[] { 1, 1 };
			Assert.True( ci.Commit_FolderImport( items, VaultDateTime.Now, 42, "imported", ref nEnd, ref nStatus ) );
			Assert.Contains( "<nTxUserID>42</nTxUserID>", _strCommitRequest );
			Assert.Equal( delta, _uploaded );
			// nEnd is the 7 returned as EndTx's new revision.
			Assert.Equal( 7, nEnd );
			Assert.Equal( new int[] { 0, 0 }, nStatus );
			Assert.Equal( 0, items[0].Request.Response.Status );
		}

		[Fact]
		public void ShelveKeepsTheCaretLineOfEachFileOpenInTheIDE()
		{
			ClientInstance ci = new ClientInstance();
			ci.InitFromShadowFolders( VaultConnection.AccessLevelType.Normal, _tmp.Sub( "cache" ) );
			ci.Login( _strBase, "joe", "pw" );
			ci.SetActiveRepositoryID( 1, "joe", "guid-1", false, false );
			string strOpen = Path.Combine( _tmp.Sub( "wf" ), "open.txt" );
			string strClosed = Path.Combine( _tmp.Sub( "wf" ), "closed.txt" );
			File.WriteAllText( strOpen, "open\n" );
			File.WriteAllText( strClosed, "closed\n" );
			ChangeSetItemColl items = new ChangeSetItemColl();
			items.Add( new ChangeSetItem_AddFile( VaultDateTime.Now, null, null, strOpen, "$/open.txt" ) );
			items.Add( new ChangeSetItem_AddFile( VaultDateTime.Now, null, null, strClosed, "$/closed.txt" ) );
			System.Collections.Generic.Dictionary<string, int> caretLines = new System.Collections.Generic.Dictionary<string, int>();
			// Only the open file has a caret entry. The closed one is sent as 0, and rows follow
			// the order of the items.
			caretLines[strOpen] = 42;

			Assert.Equal( 12, ci.Shelve( "wip", "c", items, false, caretLines ) );
			MatchCollection rows = Regex.Matches( _strShelveRequest, "<IDEClientRowNum>(\\d+)</IDEClientRowNum>" );
			Assert.Equal( 2, rows.Count );
			Assert.Equal( "42", rows[0].Groups[1].Value );
			Assert.Equal( "0", rows[1].Groups[1].Value );
		}

		[Fact]
		public void UnshelveChecksTheServersCRCAgainstTheBytesItKeptNotTheRebuiltFile()
		{
			ClientInstance ci = new ClientInstance();
			ci.InitFromShadowFolders( VaultConnection.AccessLevelType.Normal, _tmp.Sub( "cache" ) );
			ci.Login( _strBase, "joe", "pw" );
			ci.SetActiveRepositoryID( 1, "joe", "guid-1", false, false );
			string strDisk = Path.Combine( _tmp.Sub( "wf" ), "a.txt" );
			File.WriteAllText( strDisk, "shelved\n" );
			ChangeSetItemColl items = new ChangeSetItemColl();
			items.Add( new ChangeSetItem_AddFile( VaultDateTime.Now, null, null, strDisk, "$/a.txt" ) );
			// Shelving uploads the file's bytes, which the listener keeps in _uploaded.
			ci.Shelve( "wip", "c", items, false );
			// The file is deleted so unshelve has to recreate it from the download.
			File.Delete( strDisk );

			ShelvesetItem si = new ShelvesetItem();
			si.RepositoryPath = "$/a.txt";
			si.FileLength = _uploaded.Length;
			// Length and CRC are of the uploaded bytes, which Serve echoes back as the shelved
			// file's length and CRC.
			si.FileCRC = new FileCRC32().GetCRC( new MemoryStream( _uploaded ) );
			UnshelveItem ui = new UnshelveItem( items[0], si );
			ui.NonWorkingFolderPath = Path.GetDirectoryName( strDisk );
			ci.Unshelve( ui, false, MakeWritableType.FileGetReadWrite, SetFileTimeType.Current, MergeType.None );
			Assert.Equal( "shelved\n", File.ReadAllText( strDisk ) );

			// A CRC off by one no longer matches the downloaded bytes, so the second unshelve
			// throws.
			si.FileCRC++;
			Assert.Throws<GetLatestVersionFailedException>( () => ci.Unshelve( ui, true, MakeWritableType.FileGetReadWrite, SetFileTimeType.Current, MergeType.None ) );
		}

		[Fact]
		public void CommitChecksInTheEditAsADeltaAndMakesItTheBaseline()
		{
			ClientInstance ci = new ClientInstance();
			ci.InitFromShadowFolders( VaultConnection.AccessLevelType.Normal, _tmp.Sub( "cache" ) );
			ci.Login( _strBase, "joe", "pw" );
			ci.SetActiveRepositoryID( 1, "joe", "guid-1", false, false );
			VaultClientFolder root = new VaultClientFolder();
			root.Name = "$";
			root.ID = 1;
			VaultClientFile f = new VaultClientFile();
			f.Name = "a.txt";
			f.ID = 5;
			f.ObjVerID = 1;
			f.Parent = root;
			root.Files.Add( f );
			ci.TreeCache.Repository.Root = root;
			string strLocal = _tmp.Sub( "wf" );
			string strDisk = Path.Combine( strLocal, "a.txt" );
			ci.TreeCache.SetWorkingFolder( "$", strLocal );
			ci.Get( f, false, MakeWritableType.Off, SetFileTimeType.Current, MergeType.None, null );
			ci.CheckOut( f, VaultCheckOutTypes.CheckOut, null );
			File.WriteAllText( strDisk, "first version\nedited here\n" );

			// After get, check-out and edit, the pending list holds one Modified item.
			ChangeSetItemColl items = ci.InternalChangeSet_GetItems( true );
			Assert.IsType<ChangeSetItem_Modified>( Assert.Single( items ) );
			Assert.True( ci.Commit( items, "my change" ) );

			// The base ObjVerID 1 and the comment travel in BeginTx. The upload query carries the
			// tx-1 and up-1 tokens from BeginTx's reply, and EndTx sends action 1.
			Assert.Contains( "<ObjVerID>1</ObjVerID>", _strCommitRequest );
			Assert.Contains( "<Comment>my change</Comment>", _strCommitRequest );
			Assert.Contains( "TxID=tx-1", _strUploadQuery );
			Assert.Contains( "FileID=up-1", _strUploadQuery );
			Assert.Contains( "<nTxAction>1</nTxAction>", _strEndTx );
			// Applying the uploaded bytes to version 1 must rebuild the edited text, which proves
			// the upload was a delta against the baseline.
			VCDiff.VCDiff dif = new VCDiff.VCDiff();
			MemoryStream rebuilt = new MemoryStream();
			dif.SetSource( new MemoryStream( Encoding.UTF8.GetBytes( _versions[1] ) ) );
			dif.SetDelta( new MemoryStream( _uploaded ) );
			dif.SetTarget( rebuilt );
			Assert.True( dif.Apply() );
			Assert.Equal( "first version\nedited here\n", Encoding.UTF8.GetString( rebuilt.ToArray() ) );

			// After the commit the tree is reloaded from GetRepositoryStructure, where a.txt has
			// ObjVerID 3. Status Current means the edit became the new baseline; the pending list
			// is empty, and the file is read-only again.
			VaultClientFile fNew = ci.Repository.Root.FindFileRecursive( "$/a.txt" );
			Assert.Equal( 3, fNew.ObjVerID );
			Assert.Equal( WorkingFolderFileStatus.Current, ci.GetWorkingFolder( fNew ).GetStatus( fNew ) );
			Assert.Empty( ci.InternalChangeSet_GetItems( false ) );
			Assert.True( ( File.GetAttributes( strDisk ) & FileAttributes.ReadOnly ) != 0 );
		}
	}
}
