/*
 * Runs the SOAP proxy against an HttpListener on loopback that answers one request with a fixed
 * GetProject reply. The listener captures the SOAPAction header and the body it receives. The test
 * then checks both what the proxy sent and what it parsed from the reply.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MantisLib;
using VaultLib;
using VaultWebLib.DragnetService;
using Xunit;

/// <summary>
/// The work item tracking proxy against a one-shot HTTP listener on the loopback address: what it
/// sends for a project call and how it reads the reply.
/// </summary>
public class DragnetProxyTests
{
	/// <summary>
	/// The canned reply carries result code 0 and a project with ID 5 named Alpha.
	/// </summary>
	private const string Reply =
		"<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
		"<GetProjectResponse xmlns=\"http://www.dorlaren.com/schemas/dragnet\"><GetProjectResult>0</GetProjectResult>" +
		"<mProject><ID>5</ID><Name>Alpha</Name></mProject></GetProjectResponse></soap:Body></soap:Envelope>";

	[Fact]
	public void GetProject_SendsActionSessionAndID_AndReadsTheProject()
	{
		// Binding to port 0 lets the system pick a free port, which is released and then reused
		// for the HttpListener.
		TcpListener port = new TcpListener(IPAddress.Loopback, 0);
		port.Start();
		int nPort = ((IPEndPoint)port.LocalEndpoint).Port;
		port.Stop();

		HttpListener listener = new HttpListener();
		listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", nPort));
		listener.Start();
		string strAction = null, strBody = null;
		Thread server = new Thread(() =>
		{
			// GetContext blocks until the proxy's request arrives; the thread serves only that one
			// request.
			HttpListenerContext ctx = listener.GetContext();
			strAction = ctx.Request.Headers["SOAPAction"];
			using (StreamReader sr = new StreamReader(ctx.Request.InputStream))
				strBody = sr.ReadToEnd();
			byte[] arReply = Encoding.UTF8.GetBytes(Reply);
			ctx.Response.ContentType = "text/xml; charset=utf-8";
			ctx.Response.OutputStream.Write(arReply, 0, arReply.Length);
			// Closing the response completes the reply, so the proxy's call can return.
			ctx.Response.Close();
		});
		server.Start();
		try
		{
			DragnetWebService svc = new DragnetWebService();
			svc.Url = string.Format("http://127.0.0.1:{0}/VaultPro/DragnetWebService.asmx", nPort);
			svc.VaultAuthValue = new VaultAuth();
			svc.VaultAuthValue.VaultSessionID = "session-42";

			MantisProject mp;
			int nRet = svc.GetProject(5, out mp);
			// Waiting on the thread, with a ten second limit, ensures the captured header and body
			// are set before they are checked.
			Assert.True(server.Join(10000));

			Assert.Equal(0, nRet);
			Assert.Equal(5, mp.ID);
			Assert.Equal("Alpha", mp.Name);
			Assert.Equal("\"http://www.dorlaren.com/schemas/dragnet/GetProject\"", strAction);
			Assert.Contains("<VaultSessionID>session-42</VaultSessionID>", strBody);
			Assert.Contains("<nPID>5</nPID>", strBody);
		}
		finally
		{
			// The listener is closed even when an assert fails, which frees the port.
			listener.Close();
		}
	}
}
