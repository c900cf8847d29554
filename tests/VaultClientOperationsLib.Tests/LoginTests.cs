/*
 * Runs ClientInstance against an in-process HttpListener that stands in for the server's SOAP
 * service. The constructor picks a free loopback port, starts the listener and starts a background
 * thread running Serve. Serve answers each request by its SOAPAction and by plain substrings of
 * the request body. Only the expected password, the token issued at login or the correctly hashed
 * password pair get a success reply; any other request gets an HTTP 500 SOAP fault. Each test logs
 * in first, so later calls succeed only if the client carries the login state forward.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web.Services.Protocols;

using VaultClientNetLib;
using VaultLib;
using Xunit;

namespace VaultClientOperationsLib.Tests
{
	/// <summary>
	/// The client against a local HTTP listener that answers VaultService.asmx calls the way
	/// the server's SOAP service does (wrapped document/literal).
	/// </summary>
	public class LoginTests : IDisposable
	{
		/// <summary>
		/// Namespace of every response element; it must match the one the client expects, or the
		/// replies will not deserialize.
		/// </summary>
		const string NS = "http://www.dorlaren.com/schemas/vault";
		readonly TempDir _tmp = new TempDir();
		readonly HttpListener _listener = new HttpListener();
		readonly string _strBase;
		readonly Thread _thread;

		public LoginTests()
		{
			// Binding port 0 lets the operating system choose a free port. The probe is stopped so
			// HttpListener can take that port.
			TcpListener probe = new TcpListener( IPAddress.Loopback, 0 );
			probe.Start();
			int nPort = ( (IPEndPoint)probe.LocalEndpoint ).Port;
			probe.Stop();
			_strBase = "http://127.0.0.1:" + nPort + "/VaultService";
			// HttpListener prefixes must end with a slash. This one covers every path under the
			// base, including the .asmx form used by the refused-login test.
			_listener.Prefixes.Add( _strBase + "/" );
			_listener.Start();
			_thread = new Thread( Serve );
			// As a background thread it does not keep the test process alive while blocked in
			// GetContext.
			_thread.IsBackground = true;
			_thread.Start();
		}

		public void Dispose()
		{
			// Closing the listener makes the pending GetContext throw, which ends Serve.
			_listener.Close();
			_tmp.Dispose();
		}

		static string Envelope( string strBody )
		{
			// Wraps a body element in a SOAP 1.1 envelope, the framing the client's SOAP proxy
			// parses.
			return "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" + strBody + "</soap:Body></soap:Envelope>";
		}

		void Serve()
		{
			while ( _listener.IsListening )
			{
				HttpListenerContext ctx;
				try
				{
					// GetContext blocks until a request arrives; any exception means the listener
					// was closed, so the thread returns.
					ctx = _listener.GetContext();
				}
				catch ( Exception )
				{
					return;
				}
				string strRequest = new StreamReader( ctx.Request.InputStream ).ReadToEnd();
				// Clients send SOAPAction in quotes; trimming them lets EndsWith match on the
				// method name.
				string strAction = ctx.Request.Headers["SOAPAction"].Trim( '"' );
				string strBody;
				ctx.Response.StatusCode = 200;
				if ( strAction.EndsWith( "/Login" ) && strRequest.Contains( "<strEncryptedPassword>right</strEncryptedPassword>" ) )
				{
					// Result 0 means success, and the token here is what GetRepositories below
					// requires.
					strBody = "<LoginResponse xmlns=\"" + NS + "\"><LoginResult>0</LoginResult><strAuthToken>tok123</strAuthToken></LoginResponse>";
				}
				else if ( strAction.EndsWith( "/GetRepositories" ) && strRequest.Contains( "<Token>tok123</Token>" ) )
				{
					// One repository is returned, and the test checks its ID 3 and name Main.
					strBody = "<GetRepositoriesResponse xmlns=\"" + NS + "\"><GetRepositoriesResult>0</GetRepositoriesResult><reps><VaultRepositoryInfo><RepID>3</RepID><RepName>Main</RepName><RevID>42</RevID></VaultRepositoryInfo></reps></GetRepositoriesResponse>";
				}
				else if ( strAction.EndsWith( "/ChangePassword" ) && strRequest.Contains( "<strOldPass>" + VaultUserCrypt.HashPassword( "joe", "right" ) + "</strOldPass><strNewPass>" + VaultUserCrypt.HashPassword( "joe", "new" ) + "</strNewPass>" ) )
				{
					// the server compares the stored hash with the old password and stores the new one as sent
					strBody = "<ChangePasswordResponse xmlns=\"" + NS + "\"><ChangePasswordResult>0</ChangePasswordResult></ChangePasswordResponse>";
				}
				else if ( strAction.EndsWith( "/GetUserOptions" ) )
				{
					// A single option, Recursive, set to False; the client reads it during login.
					strBody = "<GetUserOptionsResponse xmlns=\"" + NS + "\"><GetUserOptionsResult>0</GetUserOptionsResult><names><string>Recursive</string></names><values><string>False</string></values></GetUserOptionsResponse>";
				}
				else
				{
					ctx.Response.StatusCode = 500;
					// The fault string starts with a status number and " : ".
					// GetSoapExceptionStatusCodeInt reads 1004 from it.
					strBody = "<soap:Fault><faultcode>soap:Server</faultcode><faultstring>1004 : The login failed.</faultstring><detail /></soap:Fault>";
				}
				byte[] buf = Encoding.UTF8.GetBytes( Envelope( strBody ) );
				ctx.Response.ContentType = "text/xml; charset=utf-8";
				ctx.Response.OutputStream.Write( buf, 0, buf.Length );
				ctx.Response.Close();
			}
		}

		ClientInstance NewClient()
		{
			ClientInstance ci = new ClientInstance();
			// The client is initialised with its cache in the temp folder, so the tests never
			// touch a real cache.
			ci.InitFromShadowFolders( VaultConnection.AccessLevelType.Normal, _tmp.Sub( "cache" ) );
			return ci;
		}

		[Fact]
		public void LoginSendsTheTokenWithLaterCallsAndReadsTheUserOptions()
		{
			ClientInstance ci = NewClient();
			Assert.Equal( 0, ci.Login( _strBase, "joe", "right" ) );
			Assert.Equal( ConnectionStateType.LoggedIn, ci.ConnectionStateType );
			// The user options come from the GetUserOptions reply, so this shows login also
			// fetched them.
			Assert.False( ci.UserOptions.GetBool( "Recursive" ) );

			VaultRepositoryInfo[] reps = null;
			ci.ListRepositories( ref reps );
			VaultRepositoryInfo r = Assert.Single( reps );
			Assert.Equal( 3, r.RepID );
			Assert.Equal( "Main", r.RepName );
		}

		[Fact]
		public void ChangePasswordSendsBothPasswordsHashedWithTheLogin()
		{
			ClientInstance ci = NewClient();
			Assert.Equal( 0, ci.Login( _strBase, "joe", "right" ) );
			// The call returns true only if the listener found the exact hashed pair.
			Assert.True( ci.ChangePassword( "right", "new" ) );
		}

		[Fact]
		public void ARefusedLoginLeavesTheClientInErrorWithTheServerStatus()
		{
			ClientInstance ci = NewClient();
			// A wrong password reaches the fault branch. ThrowsAny also accepts subclasses of
			// SoapException.
			SoapException e = Assert.ThrowsAny<SoapException>( () => ci.Login( _strBase + "/VaultService.asmx", "joe", "wrong" ) );
			Assert.Equal( 1004, VaultConnection.GetSoapExceptionStatusCodeInt( e ) );
			Assert.Equal( ConnectionStateType.Error, ci.ConnectionStateType );
			// After the refused login, the client must report the error state and no open
			// connection.
			Assert.False( ci.Connection.Connected );
		}
	}
}
