/*
 * Reads and writes a line-based message format over sockets: a numeric code line, then Name:Value
 * header lines each ended by CR LF, then a blank line. ProtocolHeader holds one name/value pair
 * along with the header-name constants. ProtocolMessage holds the code, an ordered header list and
 * an optional Crypto object. ParseStream builds a message from a socket and picks plain or
 * encrypted framing by whether a Crypto is passed. Send picks its framing by the Crypto given at
 * construction, so both ends must agree on it. ToString produces the exact text that Send
 * transmits, and BlocksToString turns received bytes back into text one byte per character.
 */
using System;
using System.Diagnostics;
using System.Net.Sockets;
using System.Text;
using System.IO;
using System.Collections;
using System.Security.Cryptography;

namespace GalviLio
{
	/// <summary>
	/// This contains the constants for all of the headers in our application
	///  level VSS protocol.
	/// </summary>
	public class ProtocolHeader
	{
		/// <summary>
		/// Header names exactly as they appear before the colon on the wire; GetHeaderValue
		/// compares them without regard to case, so a peer's spelling only has to match up to
		/// letter case.
		/// </summary>
		public const string DATABASE = "Database";
		public const string USERNAME = "Username";
		public const string PASSWORD = "Password";
		public const string PROTOCOL_VERSION = "Protocol-Version";
		public const string MESSAGE_ID = "Message-ID";
		public const string RESPONSE_TO = "Response-To";
		public const string CONTENT_LENGTH = "Content-Length";
		public const string PROJECT = "Project";
		public const string SHARE_PROJECT = "Share-Project";
		public const string MOVETO_PROJECT = "MoveTo-Project";
		public const string FILE = "File";
		public const string VERSION = "Version";
		public const string LABEL = "Label";
		public const string LOG = "Log";
		public const string RECURSIVE = "Recursive";
		public const string LOCKED_BY = "Locked-By";
		public const string LOCKED_PROJECT = "Locked-Project";
		public const string DATE = "Date";
		public const string CLIENT_COOKIE = "Client-Cookie";
		public const string PERMANENT = "Permanent";
		public const string NAME = "Name";
		public const string USE_COMPRESSION = "Use-Compression";
		public const string ORIGINAL_SIZE = "Original-Size";
		public const string DAYS_LEFT = "Days-Left";
		public const string KEEP_CHECKED_OUT = "Keep-Checked-Out";
		public const string UNIX_EOL_MARKER = "Unix-EOL-Marker";
		public const string MAC_EOL_MARKER = "Mac-EOL-Marker";
		public const string SEND_CHECKSUM = "Send-Checksum";
		public const string SEND_CHECKOUT_PROJECT = "Send-Checkout-Project";
		public const string SEND_ACTION = "Send-Action";
		public const string SEND_PIN_STATUS = "Send-Pin-Status";
		public const string PIN_STATUS = "Pin-Status";
		public const string SUPPORT_PIN_STATUS = "Support-Pin-Status";
		public const string VSS6_BUILD = "VSS6 Build";
		public const string ERROR_ID = "Error-ID";
		public const string FROM_DATE = "From-Date";
		public const string TO_DATE = "To-Date";
		public const string IGNORE_FILES = "Ignore-Files";
		public const string DEPLOY_DIR = "Deploy-Directory";
		public const string READONLY = "Read-only";
		public const string SEARCH_STRING = "Search string";
		public const string DATABASE_ALIASES = "Database Aliases";
		public const string SEND_SHARE_INFO = "Send Share Info";
		public const string SEND_LABEL_COMMENT = "Send Label Comment";
		public const string KEY_LENGTH = "Key Length";
		public const string BRANCH_AFTER_SHARE = "Branch After Share";
		public const string HEADER_NEW_PROJECT_NAME = "New Project Name";
		public const string MOD_TIME = "Mod Time";
		public const string TYPE = "Type";
		public const string SIZE = "Size";
		public const string NUM_CHECKOUTS = "Num-Checkouts";
		public const string NUM_LINKS = "Num-Links";
		public const string NUM_FILES = "Num-Files";
		public const string NUM_DELETED_FILES = "Num-Deleted-Files";
		public const string NUM_PROJECTS = "Num-Projects";
		public const string NUM_DELETED_PROJECTS = "Num-Deleted-Projects";
		public const string IGNORE_REMOTE_DATES ="Ignore-Remote-Dates";

		public const string ERROR_ID_USER_NOT_FOUND = "421";

		private string _name;
		private string _value;

        /// <summary>
        /// Both parts start null; ParseStream fills in Name and then Value as it reads them off the
        /// wire.
        /// </summary>
        public ProtocolHeader()
        {
            _name = null;
            _value = null;
        }

		public ProtocolHeader(string strName, string strValue)
		{
			_name = strName;
			_value = strValue;
		}

		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}
		public string Value
		{
			get
			{
				return _value;
			}
			set
			{
				_value = value;
			}
		}
	}
	
	/// <summary>
	/// This class impliments the server end of the DorlaRen VSS protocol.
	///  This is the class you will instanate when the accept a new port to
	///  the elrerio.
	///  
	/// To use it, all you need to do is call ParseStream with a new open
	///  socket on the server.  After that, the ProtocolMessage class will
	///  handle reading information off of the wire and parsing it into
	///  headers.  You just need to setup the enums you define in your
	///  derived class, and then call GetHeaderValue to find the specifics
	///  of the message.
	///  
	/// To send back messages just use create a new message and call send.
	/// </summary>
	/// 
	public class ProtocolMessage
	{
		/// <summary>
		/// Codes written on the first line of every message, grouped by hundreds (1xx, 2xx, 250,
		/// 3xx, 4xx); ToString writes Number as decimal text and ParseStream reads it back with
		/// Int32.Parse.
		/// </summary>
		public const int LOGIN = 100;
		public const int GET_PROJECT_TREE = 101;
		public const int GET_FILE_LIST = 102;
		public const int CREATE_PROJECT = 103;
		public const int ADD_FILE = 104;
		public const int GET_FILE = 105;
		public const int LOCK_FILE = 106;
		public const int UNLOCK_FILE = 107;
		public const int GET_FILE_HISTORY= 108;
		public const int ADD_LABEL = 109;
		public const int CHECKIN = 110;
		public const int GET_PROJECT = 111;
		public const int GET_FILE_INFO = 112;
		public const int DELETE = 113;
		public const int RENAME = 114;
		public const int CHECKOUT_PROJECT = 115;
		public const int SHARE_FILE = 116;
		public const int GET_PROJECT_HISTORY = 117;
		public const int PIN_FILE = 118;
		public const int UNPIN_FILE = 119;
		public const int DEPLOY = 120;
		public const int BRANCH = 121;
		public const int SEARCH = 122;
		public const int NOOP = 123;
		public const int CHANGE_PASSWORD = 124;
		public const int SHARE_PROJECT = 125;
		public const int GET_PROPERTIES = 126;
		public const int RECOVER = 127;
		public const int PURGE = 128;
		public const int MOVE_PROJECT = 129;
		public const int MOVE_FILE = 130;
		public const int EXIT = 199;

		public const int CHALLENGE = 200;
		public const int PROJECT_TREE = 201;
		public const int FILE_LIST = 202;
		public const int FILE = 203;
		public const int FILE_HISTORY = 204;
		public const int FILE_INFO = 205;
		public const int PROJECT_HISTORY = 206;
		public const int SEARCH_RESULTS = 207;
		public const int PROPERTIES = 208;

		public const int SECURE_CHALLENGE = 250;

		public const int SUCCESS = 300;
		public const int CHECKIN_COMPLETE = 301;
		public const int FILE_UNLOCKED = 302;
		public const int FILE_ADDED = 303;
		public const int FILE_LOCKED = 304;

		public const int OPERATION_FAILED = 400;
		public const int NO_SUCH_FILE_OR_PROJECT = 401;
		public const int NOT_LOCKED = 402;
		public const int AUTHENTICATION_FAILED = 403;  //if we want to reject them
		public const int MISSING_HEADER = 404;
		public const int INVALID_LABEL = 405;
		public const int INVALID_VERSION = 406;
		public const int UNRECOGNIZED_MESSAGE = 407;
		public const int INVALID_PROTOCOL_VERSION = 408;
		public const int ALREADY_EXISTS = 409;
		public const int ALREADY_LOCKED = 410;
		public const int UNAUTHORIZED_USER = 411;
		public const int SERVER_EXPIRED = 412;
		public const int KEY_NOT_FOUND = 413;
		public const int KEY_EXPIRED= 414;
		public const int INVALID_KEY= 415;
		public const int BAD_SRCSAFE_INI= 416;
		public const int MISSING_SRCSAFE_AUTO = 417;
		public const int MISSING_CRYPTO = 418;
		public const int CHECKIN_MERGE_FAILED = 419;
		public const int FAILED_DATABASE_OPEN = 420;
		public const int BAD_PERMISSIONS = 421;
		public const int PINNED_TO_VERSION = 422;

		/// <summary>
		/// Zero means no code is set: ToString returns null for it, and ParseStream leaves it zero
		/// when the code line does not parse.
		/// </summary>
		private int _number;
		/// <summary>
		/// Headers in insertion order; ToString writes them in this order and duplicates are kept,
		/// not merged.
		/// </summary>
		private ArrayList _headers;
		/// <summary>
		/// Only stored and returned by the code here; it is never sent or parsed.
		/// </summary>
		private object _userData;
		/// <summary>
		/// When true, Send appends a Use-Compression header with value "yes" before serializing;
		/// the shown code does not alter the body itself.
		/// </summary>
		private bool _bCompress;
		/// <summary>
		/// Null selects plain framing in Send; otherwise Send writes a clear nonce, an encrypted
		/// length block and an encrypted body.
		/// </summary>
		private Crypto _crypto;

		public ProtocolMessage(Crypto crypto)
		{
			_crypto = crypto;
			_number = 0;
			_headers = new ArrayList();
			_userData = null;
			_bCompress = false;
		}

		public int Number
		{
			get
			{
				return _number;
			}
			set
			{
				_number = value;
			}
		}

		public bool Compress
		{
			get
			{
				return _bCompress;
			}
			set
			{
				_bCompress = value;
			}
		}

		public object UserData
		{
			get
			{
				return _userData;
			}
			set
			{
				_userData = value;
			}
		}


		/// <summary>
		/// This is the main entry point of the class.  It parses a socket,
		///  turning it into a derived ProtocolMessage class.
		/// </summary>
		/// <param name="socket">The socket to parse</param>
		/// <returns></returns>
		public static ProtocolMessage ParseStream(Socket socket, Crypto crypto)
		{
			// A null socket gives null, the same result as a closed connection, so callers can
			// treat null as "no message".
			if (socket == null)
				return null;

			int iBytesReceived;

			//
			//get an encrypted message block
			//
			if( crypto != null )
			{
				//
				// Get header bytes
				//
				int totalBytesReceived = 0;
				// An encrypted frame opens with 24 bytes: an 8-byte clear nonce, then 16 encrypted
				// bytes holding the body length as decimal text padded with spaces, as Send writes
				// it. The loop is needed because Receive may return fewer bytes than asked; a
				// result of zero or less means the peer closed.
				byte[] inData = new byte[24];
				while( totalBytesReceived < 24 )
				{
					iBytesReceived = socket.Receive( inData, totalBytesReceived, 24 - totalBytesReceived, SocketFlags.None );
					if( iBytesReceived <= 0 )
					{
						socket.Shutdown( SocketShutdown.Both );
						socket.Close();
						return null;
					}

					totalBytesReceived += iBytesReceived;
				}
			
				// Use the Client nonce, server nonce, and first 16 bytes of data to determine the key
				// Everything dealing with the key comes from there
				// Get the Nonce (unencrypted) from the first block
				byte[] nonce = new byte[8]; 
				Array.Copy( inData, nonce, 8 );
				// It will still be encrypted, so decrypt it
				byte[] decryptData = new byte[16];
				byte[] decryptedDataOut = new byte[16];
				Array.Copy( inData, 8, decryptData, 0, 16 );
				// The same nonce decrypts both the length block and the body, matching Send, which
				// encrypts both with one nonce.
				crypto.Decrypt( nonce, decryptData, decryptedDataOut );
				// Get length of message
				string lengthString = BlocksToString( decryptedDataOut );
				// Drops the space padding, e.g. "57" followed by 14 spaces becomes "57".
				int index = lengthString.IndexOf( " " );
				if( index != -1 )
					lengthString = lengthString.Substring( 0, index );
				int dataLength;
				try 
				{ 
					// A length that does not parse is rethrown as an "Invalid Key" exception,
					// unlike a closed connection, which returns null.
					dataLength = Int32.Parse( lengthString );
				} 
				catch ( Exception e ) 
				{
					throw new Exception( "Invalid Key " + e.Message );
				}
				// The upper bound keeps the rounding below from overflowing int.
				if( dataLength < 0 || dataLength > Int32.MaxValue - 8 )
					throw new Exception( "Invalid Key" );

				// Extend to multiple of 8 if necessary
				int toDecryptCount = dataLength;
				// Rounds the length up to whole 8-byte blocks: 0→8, 5→8, 13→16, 16→16.
				if( toDecryptCount < 8 )
					toDecryptCount = 8;
				else
				{
					int remainder = toDecryptCount % 8;
					if( remainder > 0 )
						toDecryptCount += 8 - remainder;
				}
			
				totalBytesReceived = 0;
				MemoryStream received = new MemoryStream();
				// The buffer is capped at 4096 bytes, and each Receive asks for no more than
				// remains, so bytes belonging to a following frame are never consumed here.
				byte[] chunk = new byte[Math.Min( toDecryptCount, 4096 )];
				while( totalBytesReceived < toDecryptCount )
				{
					iBytesReceived = socket.Receive( chunk, 0, Math.Min( chunk.Length, toDecryptCount - totalBytesReceived ), SocketFlags.None );
					if( iBytesReceived <= 0 )
					{
						socket.Shutdown( SocketShutdown.Both );
						socket.Close();
						return null;
					}
					received.Write( chunk, 0, iBytesReceived );
					totalBytesReceived += iBytesReceived;
				}
				byte[] toDecrypt = received.ToArray();
				received.Close();
				byte[] decryptedData = new byte[toDecryptCount];

				// decryptedData has the padded size, so it can extend past dataLength; the parser
				// below stops at the blank line and does not use dataLength.
				crypto.Decrypt( nonce, toDecrypt, decryptedData );

				//create a new message to return
				ProtocolMessage messageOut = new ProtocolMessage( crypto );

				//
				// Get the sequence number
				//
				int seq = 0;
				StringBuilder sb = new StringBuilder();
				// Reads at most 10 bytes up to the CR; i and seq advance together, so seq ends on
				// the CR, e.g. "105\r\n" leaves seq at 3.
				for( int i = 0; ( seq < 10 && seq < decryptedData.Length ) && decryptedData[i] != 0x0D; seq++ )
				{
					byte[] b = new byte[1];
					b[0] = decryptedData[i++];
					string number = BlocksToString( b );
					sb.Append( number );
				}
				try
				{
					// A code that does not parse leaves Number at 0 instead of failing the
					// message.
					messageOut.Number = Int32.Parse( sb.ToString() );
				}
				catch{}
				sb = null;

				// The two increments skip the two bytes after the digits, which ToString writes as
				// CR LF, e.g. seq goes from 3 to 5, the first header byte.
				seq++;  //add one for the end of line
				seq++;  //add one for the null byte

				// Each pass reads one header line; a line that begins with CR is the blank line
				// that ends the headers. Every index is checked first, so a truncated block throws
				// "Invalid message" rather than an index exception.
				for( ; ; )
				{
					if( seq >= decryptedData.Length )
						throw new Exception( "Invalid message" );
					if( decryptedData[seq] == 0x0D )
					{
						seq++;
						break;
					}

					ProtocolHeader header = new ProtocolHeader();
					// Names and values are each limited to 1024 bytes; a longer one throws
					// "Invalid message".
					byte[] bkey = new byte[1024];

					int keyCounter = 0;

					//add key bytes
					while( seq < decryptedData.Length && decryptedData[seq] != ':' )
					{
						if( keyCounter >= bkey.Length )
							throw new Exception( "Invalid message" );
						bkey[keyCounter++] = decryptedData[seq++];
					}
					if( seq >= decryptedData.Length )
						throw new Exception( "Invalid message" );
					header.Name = ProtocolMessage.BlocksToString(bkey, 0, keyCounter );

					keyCounter = 0; //reset counter
					bkey = new byte[1024];
					// Steps past the colon; the value starts right after it with no trimming, so
					// "File: a" yields the value " a".
					seq++;

					bool bNext = true;
					while( true )
					{
						bNext = true;
						if( seq >= decryptedData.Length )
							throw new Exception( "Invalid message" );
						// Only CR followed by LF ends the value; a CR followed by anything else is
						// dropped and the next byte is kept, so 'a' CR 'b' yields "ab".
						if( decryptedData[seq] == 0x0D )
						{
							if( seq + 1 >= decryptedData.Length )
								throw new Exception( "Invalid message" );

							//a line feed ends the value
							if( decryptedData[seq + 1] == 0x0A )
								break;

							//skip the <cr> and add the character after it
							seq++;
							if( keyCounter >= bkey.Length )
								throw new Exception( "Invalid message" );
							bkey[keyCounter++] = decryptedData[seq++];
							bNext = false;
						}

						if( bNext )
						{
							if( keyCounter >= bkey.Length )
								throw new Exception( "Invalid message" );
							bkey[keyCounter++] = decryptedData[seq++];
						}
					}

					header.Value = ProtocolMessage.BlocksToString(bkey, 0, keyCounter );
					messageOut.AddHeader( header );

					// These two increments skip the CR and LF that end the header line, leaving
					// seq on the next line's first byte.
					seq++;

					seq++;
				}
			
				return messageOut;
			}
//
//This is the unencrypted section
//
			
			ProtocolMessage message = new ProtocolMessage( crypto );

			/// Parse the message number...
			byte[] bnumber = new byte[10];
		
			// Plain framing reads one byte per Receive call, so header bytes are consumed exactly
			// up to the end of this message.
			if( socket != null && socket.Connected == true )
			{
				byte[] byteBuffer = new byte[1];
				// Zero bytes on the first read means the peer closed before sending anything.
				int iBytesReceivedLocal = socket.Receive(byteBuffer, 1, SocketFlags.None);
				if (iBytesReceivedLocal == 0)
				{					
					socket.Shutdown(SocketShutdown.Both);
					socket.Close();
					return null;
				}
			
				int count = 1;

				// Stores up to 9 bytes before the CR in bnumber; slots left unused stay zero bytes
				// and become part of the string passed to Int32.Parse.
				while (byteBuffer[0] != 0x0D && count < 10)
				{
					bnumber[count-1] = byteBuffer[0];
					socket.Receive(byteBuffer, 1, SocketFlags.None);
					count++;
				}

				string numberString = ProtocolMessage.BlocksToString(bnumber);
			
				try
				{
					int number = Int32.Parse(numberString);
					message.Number = number;
				}
				catch{}

				// Consumes the LF that follows the CR of the code line.
				socket.Receive(byteBuffer, 1, SocketFlags.None);
			
				///
				/// Parse the headers...
				/// 
				iBytesReceivedLocal = socket.Receive(byteBuffer, 1, SocketFlags.None);

				for (;;)
				{
					if (byteBuffer[0] == 0x0D)
					{
						// A line starting with CR is the blank line; its LF is consumed so the
						// socket is left at the start of the next message.
						socket.Receive(byteBuffer, 1, SocketFlags.None);
						break;
					}

					ProtocolHeader header = new ProtocolHeader();
					
					
					byte[] bkey = new byte[1024];

					int keyCounter = 0;
				
					//add key bytes
					while(byteBuffer[0] != ':')
					{
						if (keyCounter >= bkey.Length)
							throw new Exception("Invalid message");
						bkey[keyCounter++] = byteBuffer[0];
						socket.Receive(byteBuffer, 1, SocketFlags.None);
					}
				
					header.Name = ProtocolMessage.BlocksToString(bkey, 0, keyCounter );
				

					keyCounter = 0;	//reset counter
					bkey = new byte[1024];
					socket.Receive(byteBuffer, 1, SocketFlags.None);

					bool bNext = true;
					for(;;)
					{
						bNext = true;
						if( byteBuffer[0] == 0x0D )
						{
							//pick up the line feed
							byte[] tempBytes = new byte[1];
							socket.Receive(tempBytes, 1, SocketFlags.None);
						
							// Unlike the encrypted path, a CR not followed by LF is kept in the
							// value together with the byte after it, so 'a' CR 'b' yields "a\rb".
							if( tempBytes[0] == 0x0A )
							{
								break;
							}
							else
							{
								if (keyCounter >= bkey.Length)
									throw new Exception("Invalid message");
								//add the <cr> that we needlessly ate up
								bkey[keyCounter++] = byteBuffer[0];
								//add the character that we just grabbed
								byteBuffer[0] = tempBytes[0];
								//next is already parsed
								bNext = false;
							}
						}
					
						if( bNext )
						{
							if (keyCounter >= bkey.Length)
								throw new Exception("Invalid message");
							bkey[keyCounter++] = byteBuffer[0];
							socket.Receive(byteBuffer, 1, SocketFlags.None);
						}
					}

					header.Value = ProtocolMessage.BlocksToString(bkey, 0, keyCounter );
			
					message.AddHeader(header);

					// Loads the first byte of the next line, which may be the CR of the closing
					// blank line.
					socket.Receive(byteBuffer, 1, SocketFlags.None);
				}
			}

			return message;
		}


		/// <summary>
		/// Returns the value of a header given the header's name.
		/// </summary>
		/// <param name="name">The name of the header you want the value of</param>
		/// <returns></returns>
		public string GetHeaderValue(string name)
		{
			// A null or empty name never matches and returns null, the same as a missing header.
			if (name == null || name.Length == 0)
				return null;

			foreach (ProtocolHeader x in _headers)
			{
				// The match ignores case and the first one wins, so an earlier duplicate hides any
				// later ones.
				if (String.Compare(x.Name, name, true) == 0)
					return x.Value;
			}

			return null;
		}


		/// <summary>
		/// Adds a header to our list of headers
		/// </summary>
		/// <param name="header"></param>
		public bool AddHeader(ProtocolHeader header)
		{
			if (header == null)
				return false;

			_headers.Add(header);

			return true;
		}



		/// <summary>
		/// Removes all of the current headers
		/// </summary>
		public void RemoveAllHeaders()
		{
			// Keeps the two headers that tie a reply to its request. If either was absent it is
			// re-added with a null value, which ToString writes as the name and colon with nothing
			// after. After the clear, Response-To comes before Message-ID.
			string strMsgID = GetHeaderValue("Message-ID");
			string strRespTo = GetHeaderValue("Response-To");

			_headers.Clear();
			AddHeader(new ProtocolHeader("Response-To", strRespTo));
			AddHeader(new ProtocolHeader("Message-ID", strMsgID));
		}


		/// <summary>
		/// Sends the message to the requested socket.
		/// </summary>
		/// <param name="socket">The socket to send over.</param>
		/// <returns></returns>
		public bool Send(Socket socket)
		{
			try
			{
			if (socket == null || socket.Connected == false)
				return false;

			//set the bcompress flag if set
			if( _bCompress == true )
				AddHeader( new ProtocolHeader( ProtocolHeader.USE_COMPRESSION, "yes" ) );

			//
			//Encrypt Message for Sending
			//
			if( _crypto != null )
			{
				MemoryStream stream = new MemoryStream( 1024 );

				byte[] bNonce = new byte[8];
				// A fresh random 8-byte nonce is made for each message and sent in the clear
				// first, so the receiver can decrypt with it.
				GetRandomNumber(bNonce, 8);
				stream.Write( bNonce, 0, 8 );

				//put message into a string
				string messageString = this.ToString();

				//get the message length
				string messageLength = messageString.Length.ToString();
				int length = messageLength.Length;
			
				//set padding
				for( int i = length; i < 16; i++ )
					messageLength += " ";

				//encrypt length
				byte[] header = _crypto.Encrypt( bNonce, messageLength );
			
				//write encrypted length to stream
				stream.Write( header, 0, header.Length );

				//encrypt message
				byte[] encryptedBlock = _crypto.Encrypt( bNonce, messageString );
			
				//write message to stream
				stream.Write( encryptedBlock, 0, encryptedBlock.Length );

				//write to socket
				byte[] streamBytes = stream.ToArray();

				// One Send call; Trace.Assert reports a short write, but the method still returns
				// true.
				int sendBytes = socket.Send( streamBytes, 0, streamBytes.Length, SocketFlags.None );

				Trace.Assert(sendBytes == streamBytes.Length, "Not all bytes sent.", "ProtocolMessage.Send() didn't send all of its bytes.");
				stream.Close();
				stream = null;

				return true;
			}

			// Plain framing sends the ToString text converted by Crypto.StringToBlocks, with no
			// nonce or length prefix; the receiver finds the end by the blank line.
			byte[] bytesToSend = Crypto.StringToBlocks(this.ToString());

			int iBytesToSend = socket.Send(bytesToSend, 0, bytesToSend.Length, SocketFlags.None);

			Trace.Assert(iBytesToSend == bytesToSend.Length, "Not all bytes sent.", "ProtocolMessage.Send() didn't send all of its bytes.");
			return true;

			}
			catch(Exception ex)
			{
				// Any exception is logged and turned into a false return, so callers see failure
				// only through the result.
				Trace.WriteLine("Send failed: " + ex.Message);
			}

			return false;
		}



		/// <summary>
		/// Converts the message to a string for sending over the wire
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// An unset code yields null instead of text.
			if( _number == 0 )
				return null;

			StringBuilder sbOutput = new StringBuilder(_number.ToString());
			sbOutput.Append("\r\n");
			if (_headers.Count > 0)
			{
				foreach (ProtocolHeader header in _headers)
				{
					sbOutput.Append(header.Name);
					sbOutput.Append(":");
					sbOutput.Append(header.Value);
					sbOutput.Append("\r\n");
				}
			}
			// The final CR LF forms the blank line that ends the header section for both
			// ParseStream paths.
			sbOutput.Append("\r\n"); //According to proto spec, must end with cr:lf
			return sbOutput.ToString();
		}

		public static void GetRandomNumber( byte[] randNumber, int nLength )
		{
			// Fills every byte of randNumber with cryptographically strong random data, and the
			// provider is disposed right after.
			using( RNGCryptoServiceProvider random = new RNGCryptoServiceProvider() )
			{
				random.GetBytes( randNumber );
			}
		}

		public static string BlocksToString( byte[] dataIn )
		{
			// Each byte becomes the char with the same code, 0 to 255, with no multi-byte
			// decoding, so UTF-8 text would come out as separate characters.
			StringBuilder strCrackPass = new StringBuilder( dataIn.Length );
			for( int i = 0; i < dataIn.Length; i++ )
				strCrackPass.Append( ( char )dataIn[i] );
			return strCrackPass.ToString();
		}

		public static string BlocksToString( byte[] dataIn, int index, int nCount )
		{
			StringBuilder strCrackPass = new StringBuilder( dataIn.Length );
			// Copies up to nCount bytes starting at index and stops silently at the end of the
			// array, e.g. index 2 with count 5 on a 4-byte array gives 2 characters.
			for( int i = 0; (i < nCount) && (i + index < dataIn.Length); i++ )
				strCrackPass.Append( ( char )dataIn[i + index] );
			return strCrackPass.ToString();
		}
	}
}
