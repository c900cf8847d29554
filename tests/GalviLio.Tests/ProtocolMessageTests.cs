/*
 * Round-trips ProtocolMessage objects over a real loopback TCP connection. Each test writes with
 * Send on one socket and reads back with ParseStream on the other. The cases are: no Crypto, the
 * same key on both ends, different keys, and hand-built encrypted bytes. The constructor pairs the
 * two sockets before every test and Dispose closes both, so no test sees bytes left over from
 * another. ParseStream blocks on the receiving socket, so the receive timeout turns a parser
 * waiting for bytes that never come into a failure after ten seconds instead of a hung run.
 */
using System;
using System.Net;
using System.Net.Sockets;
using GalviLio;
using Xunit;

namespace GalviLio.Tests
{
	public class ProtocolMessageTests : IDisposable
	{
		private readonly Socket _sender;
		private readonly Socket _receiver;

		public ProtocolMessageTests()
		{
			// Port 0 lets the system pick a free port; LocalEndpoint then holds the real one that
			// Connect dials.
			TcpListener listener = new TcpListener( IPAddress.Loopback, 0 );
			listener.Start();
			_sender = new Socket( AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp );
			_sender.Connect( (IPEndPoint) listener.LocalEndpoint );
			// AcceptSocket returns the server end of the one connection. The listener is stopped
			// right after because no further connections are wanted.
			_receiver = listener.AcceptSocket();
			_receiver.ReceiveTimeout = 10000;
			listener.Stop();
		}

		public void Dispose()
		{
			_sender.Close();
			_receiver.Close();
		}

		/// <summary>
		/// Random with a fixed seed yields the same bytes each run, so two Crypto objects built
		/// from Key(7, 24) share a key, while seeds 1 and 2 give different keys.
		/// </summary>
		private static byte[] Key( int nSeed, int nLength )
		{
			byte[] key = new byte[nLength];
			new Random( nSeed ).NextBytes( key );
			return key;
		}

		/// <summary>
		/// Setting Compress is what the reader later sees as the USE_COMPRESSION header with value
		/// "yes".
		/// </summary>
		private static ProtocolMessage Login( Crypto crypto )
		{
			ProtocolMessage msg = new ProtocolMessage( crypto );
			msg.Number = ProtocolMessage.LOGIN;
			msg.AddHeader( new ProtocolHeader( ProtocolHeader.USERNAME, "admin" ) );
			msg.AddHeader( new ProtocolHeader( ProtocolHeader.PROJECT, "$/src/a:b" ) );
			msg.Compress = true;
			return msg;
		}

		[Fact]
		public void PlainMessageIsParsedBack()
		{
			Assert.True( Login( null ).Send( _sender ) );

			ProtocolMessage got = ProtocolMessage.ParseStream( _receiver, null );

			Assert.Equal( ProtocolMessage.LOGIN, got.Number );
			// This lookup uses the literal "username" while the header was added under
			// ProtocolHeader.USERNAME, so the two must resolve to the same header.
			Assert.Equal( "admin", got.GetHeaderValue( "username" ) );
			Assert.Equal( "$/src/a:b", got.GetHeaderValue( ProtocolHeader.PROJECT ) );
			Assert.Equal( "yes", got.GetHeaderValue( ProtocolHeader.USE_COMPRESSION ) );
		}

		[Fact]
		public void EncryptedMessageIsParsedBackWithTheSameKey()
		{
			byte[] key = Key( 7, 24 );

			Assert.True( Login( new Crypto( key ) ).Send( _sender ) );

			ProtocolMessage got = ProtocolMessage.ParseStream( _receiver, new Crypto( key ) );

			Assert.Equal( ProtocolMessage.LOGIN, got.Number );
			Assert.Equal( "admin", got.GetHeaderValue( ProtocolHeader.USERNAME ) );
			Assert.Equal( "$/src/a:b", got.GetHeaderValue( ProtocolHeader.PROJECT ) );
			Assert.Equal( "yes", got.GetHeaderValue( ProtocolHeader.USE_COMPRESSION ) );
		}

		[Fact]
		public void EncryptedMessageWithAnotherKeyIsRefused()
		{
			// Send's result is not checked here; only the reader's refusal matters.
			Login( new Crypto( Key( 1, 16 ) ) ).Send( _sender );

			Exception ex = Assert.ThrowsAny<Exception>( () => ProtocolMessage.ParseStream( _receiver, new Crypto( Key( 2, 16 ) ) ) );
			Assert.StartsWith( "Invalid", ex.Message );
		}

		[Fact]
		public void MalformedHeaderIsRefused()
		{
			// Builds the encrypted framing by hand: a nonce, then the encrypted body length, then
			// the encrypted body. Parsing gets past the length and body and fails on the header
			// line.
			Crypto crypto = new Crypto( Key( 3, 16 ) );
			byte[] nonce = new byte[8];
			// a header line without the ':' that ends its name
			string body = "100\r\nUsername admin\r\n\r\n";
			_sender.Send( nonce );
			// The body is 23 characters, so the length field is "23" padded with 14 spaces to 16
			// characters.
			_sender.Send( crypto.Encrypt( nonce, body.Length.ToString().PadRight( 16 ) ) );
			_sender.Send( crypto.Encrypt( nonce, body ) );

			Exception ex = Assert.ThrowsAny<Exception>( () => ProtocolMessage.ParseStream( _receiver, crypto ) );
			Assert.Equal( "Invalid message", ex.Message );
		}
	}
}
