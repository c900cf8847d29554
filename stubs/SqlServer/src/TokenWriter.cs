// Stands in for SQL Server: builds the token stream of a TDS reply (MS-TDS 2.2.7).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SqlServer
{
	/// <summary>
	/// Buffer of TDS tokens for one reply, with the tokens SqlClient reads.
	/// </summary>
	internal sealed class TokenWriter
	{
		public const ushort DONE_FINAL = 0x00, DONE_MORE = 0x01, DONE_ERROR = 0x02, DONE_COUNT = 0x10, DONE_ATTN = 0x20;
		public const byte TOKEN_DONE = 0xFD, TOKEN_DONEPROC = 0xFE, TOKEN_DONEINPROC = 0xFF;

		readonly MemoryStream _ms = new MemoryStream();

		public int Length { get { return (int)_ms.Length; } }
		public byte[] ToArray() { return _ms.ToArray(); }
		public void Clear() { _ms.SetLength(0); }

		public void Byte(byte b) { _ms.WriteByte(b); }
		public void Bytes(byte[] b) { _ms.Write(b, 0, b.Length); }
		public void UShort(ushort n) { Bytes(BitConverter.GetBytes(n)); }
		public void Short(short n) { Bytes(BitConverter.GetBytes(n)); }
		public void Int(int n) { Bytes(BitConverter.GetBytes(n)); }
		public void Long(long n) { Bytes(BitConverter.GetBytes(n)); }

		public void BVarChar(string s)
		{
			s = s ?? "";
			if (s.Length > 255)
				s = s.Substring(0, 255);
			Byte((byte)s.Length);
			Bytes(Encoding.Unicode.GetBytes(s));
		}

		public void UsVarChar(string s)
		{
			s = s ?? "";
			if (s.Length > 65535)
				s = s.Substring(0, 65535);
			UShort((ushort)s.Length);
			Bytes(Encoding.Unicode.GetBytes(s));
		}

		public void Plp(byte[] data)
		{
			if (data == null)
			{
				Long(-1);
				return;
			}
			Long(data.Length);
			if (data.Length > 0)
			{
				Int(data.Length);
				Bytes(data);
			}
			Int(0);
		}

		/// <summary>A token whose body starts with a 2-byte length.</summary>
		void Sized(byte token, Action<TokenWriter> body)
		{
			TokenWriter b = new TokenWriter();
			body(b);
			Byte(token);
			UShort((ushort)b.Length);
			Bytes(b.ToArray());
		}

		/// <summary>ENVCHANGE with string values (database, language, packet size).</summary>
		public void EnvChange(byte nType, string strNew, string strOld)
		{
			Sized(0xE3, b => { b.Byte(nType); b.BVarChar(strNew); b.BVarChar(strOld); });
		}

		/// <summary>ENVCHANGE with binary values (collation, transaction descriptors, reset acknowledgement).</summary>
		public void EnvChangeBytes(byte nType, byte[] newValue, byte[] oldValue)
		{
			Sized(0xE3, b =>
			{
				b.Byte(nType);
				b.Byte((byte)newValue.Length);
				b.Bytes(newValue);
				b.Byte((byte)oldValue.Length);
				b.Bytes(oldValue);
			});
		}

		public void LoginAck(string strProgName)
		{
			Sized(0xAD, b =>
			{
				b.Byte(1);
				b.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
				b.BVarChar(strProgName);
				b.Bytes(new byte[] { 11, 0, 0x0C, 0x38 });
			});
		}

		/// <summary>ERROR (class above 10) or INFO token.</summary>
		public void Message(bool bError, int nNumber, byte nClass, string strMessage, string strProc)
		{
			Sized((byte)(bError ? 0xAA : 0xAB), b =>
			{
				b.Int(nNumber);
				b.Byte(1);
				b.Byte(nClass);
				b.UsVarChar(strMessage);
				b.BVarChar("SqlServerStandIn");
				b.BVarChar(strProc);
				b.Int(1);
			});
		}

		public void Done(byte token, ushort nStatus, ushort nCurCmd, long nRows)
		{
			Byte(token);
			UShort(nStatus);
			UShort(nCurCmd);
			Long(nRows);
		}

		public void ReturnStatus(int nStatus)
		{
			Byte(0x79);
			Int(nStatus);
		}

		public void ReturnValue(ushort nOrdinal, string strName, TdsType type, object value)
		{
			Byte(0xAC);
			UShort(nOrdinal);
			BVarChar(strName);
			Byte(1);
			Int(0);
			UShort(0x0001);
			type.WriteInfo(this);
			type.WriteValue(this, value);
		}

		/// <summary>COLMETADATA, one ROW per row, and the closing DONE/DONEINPROC with the row count.</summary>
		public void ResultSet(ResultSet rs, byte doneToken)
		{
			// built aside first, so that a value that does not convert leaves no half-written row before the ERROR token
			TokenWriter t = new TokenWriter();
			t.ResultSetTokens(rs, doneToken);
			Bytes(t.ToArray());
		}

		void ResultSetTokens(ResultSet rs, byte doneToken)
		{
			Byte(0x81);
			UShort((ushort)rs.Columns.Count);
			foreach (ResultColumn col in rs.Columns)
			{
				Int(0);
				UShort(0x0001);
				col.Type.WriteInfo(this);
				if (col.Type.IsLong)
					Byte(0);
				BVarChar(col.Name);
			}
			foreach (object[] row in rs.Rows)
			{
				Byte(0xD1);
				for (int i = 0; i < row.Length; i++)
					rs.Columns[i].Type.WriteValue(this, row[i]);
			}
			Done(doneToken, DONE_MORE | DONE_COUNT, 0xC1, rs.Rows.Count);
		}
	}
}
