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
		const string NS = "http://www.dorlaren.com/schemas/vault";
		readonly TempDir _tmp = new TempDir();
		readonly HttpListener _listener = new HttpListener();
		readonly string _strBase;
		readonly string[] _versions = { null, "first version\n", "first version\nand a second line\n" };
		byte[] _pendingDownload = null;
		long _nLastBase = -1;

		public GetTests()
		{
			TcpListener probe = new TcpListener( IPAddress.Loopback, 0 );
			probe.Start();
			int nPort = ( (IPEndPoint)probe.LocalEndpoint ).Port;
			probe.Stop();
			_strBase = "http://127.0.0.1:" + nPort + "/VaultService";
			_listener.Prefixes.Add( _strBase + "/" );
			_listener.Start();
			Thread t = new Thread( Serve );
			t.IsBackground = true;
			t.Start();
		}

		public void Dispose()
		{
			_listener.Close();
			_tmp.Dispose();
		}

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
				if ( ctx.Request.Url.AbsolutePath.EndsWith( "/" + VaultConnection.DOWNLOAD_PAGE ) )
				{
					buf = _pendingDownload ?? new byte[0];
					_pendingDownload = null;
					ctx.Response.ContentType = "application/octet-stream";
				}
				else
				{
					string strRequest = new StreamReader( ctx.Request.InputStream ).ReadToEnd();
					string strAction = ctx.Request.Headers["SOAPAction"].Trim( '"' );
					string strBody;
					if ( strAction.EndsWith( "/Login" ) )
					{
						strBody = "<LoginResponse xmlns=\"" + NS + "\"><LoginResult>0</LoginResult><strAuthToken>tok</strAuthToken></LoginResponse>";
					}
					else if ( strAction.EndsWith( "/BeginDownloadFiles" ) )
					{
						long nBase = long.Parse( Regex.Match( strRequest, "<BaseObjVerID>(\\d+)</BaseObjVerID>" ).Groups[1].Value );
						long nTarget = long.Parse( Regex.Match( strRequest, "<TargetObjVerID>(\\d+)</TargetObjVerID>" ).Groups[1].Value );
						_nLastBase = nBase;
						string strTarget = _versions[nTarget];
						byte[] delta = Delta( nBase == 0 ? null : _versions[nBase], strTarget );
						MemoryStream ms = new MemoryStream();
						new VaultStreamHeader( delta.Length, "tok-a", 1, 1 ).WriteToStream( ms );
						ms.Write( delta, 0, delta.Length );
						_pendingDownload = ms.ToArray();
						uint crc = new FileCRC32().GetCRC( new MemoryStream( Encoding.UTF8.GetBytes( strTarget ) ) );
						strBody = "<BeginDownloadFilesResponse xmlns=\"" + NS + "\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><BeginDownloadFilesResult>0</BeginDownloadFilesResult>"
							+ "<requests><VaultRequestGetFile><ItemPath>$/a.txt</ItemPath><Response xsi:type=\"VaultResponseGetFile\"><Status>1590</Status><FileToken>tok-a</FileToken><FileCRC>" + crc + "</FileCRC></Response>"
							+ "<BaseObjVerID>" + nBase + "</BaseObjVerID><TargetObjVerID>" + nTarget + "</TargetObjVerID></VaultRequestGetFile></requests>"
							+ "<strDownloadID>dl-1</strDownloadID></BeginDownloadFilesResponse>";
					}
					else if ( strAction.EndsWith( "/CheckOutFiles" ) || strAction.EndsWith( "/UndoCheckOut" ) )
					{
						string strName = strAction.Substring( strAction.LastIndexOf( '/' ) + 1 );
						string strParam = strName == "CheckOutFiles" ? "vrcoCheckouts" : "requests";
						string strItem = strName == "CheckOutFiles" ? "VaultRequestCheckOut" : "VaultRequestUndoCheckOut";
						strBody = "<" + strName + "Response xmlns=\"" + NS + "\"><" + strName + "Result>0</" + strName + "Result><" + strParam + "><" + strItem
							+ "><ItemPath>$/a.txt</ItemPath><Response><Status>0</Status></Response></" + strItem + "></" + strParam + "></" + strName + "Response>";
					}
					else
					{
						strBody = "<EndDownloadFilesResponse xmlns=\"" + NS + "\"><EndDownloadFilesResult>0</EndDownloadFilesResult></EndDownloadFilesResponse>";
					}
					buf = Encoding.UTF8.GetBytes( "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" + strBody + "</soap:Body></soap:Envelope>" );
					ctx.Response.ContentType = "text/xml; charset=utf-8";
				}
				ctx.Response.OutputStream.Write( buf, 0, buf.Length );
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

			ci.Get( root, true, false, MakeWritableType.Off, SetFileTimeType.Current, MergeType.None, null );
			Assert.Equal( 0, _nLastBase );
			Assert.Equal( _versions[1], File.ReadAllText( Path.Combine( strLocal, "a.txt" ) ) );
			Assert.Equal( WorkingFolderFileStatus.Current, ci.GetWorkingFolder( root ).GetStatus( f ) );

			f.ObjVerID = 2;
			f.Version = 2;
			Assert.Equal( WorkingFolderFileStatus.LatestNotInWorkingFolder, ci.GetWorkingFolder( root ).GetStatus( f ) );
			VaultGetResponse[] resp = ci.Get( new VaultClientFile[] { f }, false, MakeWritableType.Off, SetFileTimeType.Current, MergeType.None, null );
			Assert.Equal( 1, _nLastBase );
			Assert.Equal( 1590, Assert.Single( resp ).Response.Status );
			Assert.Equal( _versions[2], File.ReadAllText( Path.Combine( strLocal, "a.txt" ) ) );
			Assert.Equal( WorkingFolderFileStatus.Current, ci.GetWorkingFolder( root ).GetStatus( f ) );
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
			Assert.True( ( File.GetAttributes( strDisk ) & FileAttributes.ReadOnly ) != 0 );

			Assert.Equal( 0, Assert.Single( ci.CheckOut( f, VaultCheckOutTypes.CheckOut, "editing" ) ).Status );
			Assert.True( ci.IsCheckedOutByMeOnThisMachine( f ) );
			File.WriteAllText( strDisk, "my edit" );
			Assert.Equal( WorkingFolderFileStatus.FileModified, ci.GetWorkingFolder( f ).GetStatus( f ) );

			ci.UndoCheckOut( new VaultClientFile[] { f }, LocalCopyType.Replace );
			Assert.False( ci.IsCheckedOutByMeOnAnyMachine( f ) );
			Assert.Equal( _versions[1], File.ReadAllText( strDisk ) );
			Assert.True( ( File.GetAttributes( strDisk ) & FileAttributes.ReadOnly ) != 0 );
			Assert.Equal( WorkingFolderFileStatus.Current, ci.GetWorkingFolder( f ).GetStatus( f ) );
		}
	}
}
