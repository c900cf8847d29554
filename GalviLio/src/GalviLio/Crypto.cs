using System;
using System.Security.Cryptography;

namespace GalviLio
{
	/// <summary>
	/// The block cipher of the encrypted VSS protocol.  Every message is sent as an 8 byte
	///  nonce followed by blocks of 8 bytes; each call to Encrypt or Decrypt starts again
	///  from the nonce, so the length block and the body can be read separately.
	/// </summary>
	public class Crypto
	{
		public const int BLOCK_SIZE = 8;

		private byte[] _key;

		/// <summary>
		/// Creates the cipher for the session key (16 or 24 bytes) agreed at login.
		/// </summary>
		public Crypto( byte[] key )
		{
			if( key == null || ( key.Length != 16 && key.Length != 24 ) )
				throw new ArgumentException( "Invalid key length", "key" );
			_key = (byte[]) key.Clone();
		}

		/// <summary>
		/// Encrypts a string, zero padded to whole blocks (at least one), chained from the nonce.
		/// </summary>
		public byte[] Encrypt( byte[] nonce, string strData )
		{
			byte[] data = StringToBlocks( strData );
			int nLength = Math.Max( BLOCK_SIZE, ( data.Length + BLOCK_SIZE - 1 ) / BLOCK_SIZE * BLOCK_SIZE );
			byte[] padded = new byte[nLength];
			Array.Copy( data, padded, data.Length );
			using( ICryptoTransform transform = CreateCipher().CreateEncryptor( _key, nonce ) )
			{
				return transform.TransformFinalBlock( padded, 0, padded.Length );
			}
		}

		/// <summary>
		/// Decrypts whole blocks of dataIn into dataOut, chained from the nonce.
		/// </summary>
		public void Decrypt( byte[] nonce, byte[] dataIn, byte[] dataOut )
		{
			if( dataIn.Length % BLOCK_SIZE != 0 )
				throw new ArgumentException( "Data is not a whole number of blocks", "dataIn" );
			using( ICryptoTransform transform = CreateCipher().CreateDecryptor( _key, nonce ) )
			{
				byte[] plain = transform.TransformFinalBlock( dataIn, 0, dataIn.Length );
				Array.Copy( plain, dataOut, Math.Min( plain.Length, dataOut.Length ) );
			}
		}

		/// <summary>
		/// Turns a string into the bytes sent on the wire, one byte a character
		///  (the reverse of ProtocolMessage.BlocksToString).
		/// </summary>
		public static byte[] StringToBlocks( string strData )
		{
			if( strData == null )
				return new byte[0];
			byte[] blocks = new byte[strData.Length];
			for( int i = 0; i < strData.Length; i++ )
				blocks[i] = (byte) strData[i];
			return blocks;
		}

		private TripleDES CreateCipher()
		{
			TripleDES cipher = TripleDES.Create();
			cipher.Mode = CipherMode.CBC;
			cipher.Padding = PaddingMode.None;
			return cipher;
		}
	}
}
