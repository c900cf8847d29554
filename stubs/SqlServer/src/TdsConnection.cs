// Stands in for SQL Server: one client connection speaking TDS 7.4 (PRELOGIN without encryption, LOGIN7, SQL batches,
// RPC calls incl. sp_executesql, transaction-manager requests, attention), each request run by a PgSession on PostgreSQL.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net.Sockets;
using System.Text;
using Npgsql;

namespace SqlServer
{
	/// <summary>
	/// Reads TDS messages from one client and answers them.
	/// </summary>
	internal sealed class TdsConnection
	{
		const byte PKT_BATCH = 0x01, PKT_RPC = 0x03, PKT_REPLY = 0x04, PKT_ATTENTION = 0x06, PKT_TRANSACTION = 0x0E, PKT_LOGIN7 = 0x10, PKT_PRELOGIN = 0x12;
		const byte STATUS_EOM = 0x01, STATUS_RESET = 0x08, STATUS_RESET_SKIPTRAN = 0x10;
		const ushort PROCID_EXECUTESQL = 10;

		readonly TcpClient _client;
		readonly NetworkStream _stream;
		readonly Settings _settings;
		int _nPacketSize = 4096;
		byte _nPacketId;
		PgSession _session;

		public TdsConnection(TcpClient client, Settings settings)
		{
			_client = client;
			_client.NoDelay = true;
			_stream = client.GetStream();
			_settings = settings;
		}

		/// <summary>Serves the client until it disconnects.</summary>
		public void Serve()
		{
			try
			{
				for (;;)
				{
					byte nType, nStatus;
					byte[] payload = ReadMessage(out nType, out nStatus);
					if (payload == null)
						break;
					TokenWriter w = new TokenWriter();
					switch (nType)
					{
						case PKT_PRELOGIN:
							// The reply always declares encryption not supported, so the login
							// travels without TLS, whereas SQL Server can negotiate encryption at
							// this step.
							Send(PreLoginReply());
							continue;
						case PKT_LOGIN7:
							if (!Login(payload, w))
							{
								Send(w.ToArray());
								return;
							}
							break;
						case PKT_ATTENTION:
							// Requests here run to completion before the next message is read, so
							// an attention cancels nothing and only gets the DONE with the
							// attention bit that SQL Server also sends after cancelling.
							w.Done(TokenWriter.TOKEN_DONE, TokenWriter.DONE_ATTN, 0, 0);
							break;
						case PKT_BATCH:
						case PKT_RPC:
						case PKT_TRANSACTION:
							if (_session == null)
								throw new InvalidDataException("request before login");
							Request(nType, nStatus, payload, w);
							break;
						default:
							throw new InvalidDataException("unknown TDS packet type 0x" + nType.ToString("X2"));
					}
					Send(w.ToArray());
				}
			}
			catch (Exception ex)
			{
				if (!(ex is IOException || ex is SocketException || ex is ObjectDisposedException))
					Console.Error.WriteLine("SqlServer stand-in: connection dropped: " + ex);
			}
			finally
			{
				if (_session != null)
					_session.Dispose();
				_client.Close();
			}
		}

		#region Packets

		void ReadExactly(byte[] buf, int nCount)
		{
			int nRead = 0;
			while (nRead < nCount)
			{
				int n = _stream.Read(buf, nRead, nCount - nRead);
				if (n <= 0)
					throw new EndOfStreamException();
				nRead += n;
			}
		}

		/// <summary>Reads one message (packets up to end-of-message); null when the client closed the connection.</summary>
		byte[] ReadMessage(out byte nType, out byte nStatus)
		{
			nType = nStatus = 0;
			MemoryStream ms = new MemoryStream();
			byte[] header = new byte[8];
			for (bool bFirst = true; ; bFirst = false)
			{
				int n = _stream.Read(header, 0, 1);
				if (n <= 0)
					return null;
				int nRead = 1;
				while (nRead < 8)
				{
					int k = _stream.Read(header, nRead, 8 - nRead);
					if (k <= 0)
						throw new EndOfStreamException();
					nRead += k;
				}
				if (bFirst)
				{
					nType = header[0];
					nStatus = header[1];
				}
				int nLen = (header[2] << 8) | header[3];
				byte[] body = new byte[nLen - 8];
				ReadExactly(body, body.Length);
				ms.Write(body, 0, body.Length);
				if ((header[1] & STATUS_EOM) != 0)
					return ms.ToArray();
			}
		}

		/// <summary>Sends a reply split into packets of the negotiated size.</summary>
		void Send(byte[] data)
		{
			int nMax = _nPacketSize - 8;
			int nOffset = 0;
			do
			{
				int nLen = Math.Min(nMax, data.Length - nOffset);
				bool bLast = nOffset + nLen >= data.Length;
				byte[] packet = new byte[nLen + 8];
				packet[0] = PKT_REPLY;
				packet[1] = (byte)(bLast ? STATUS_EOM : 0);
				packet[2] = (byte)((nLen + 8) >> 8);
				packet[3] = (byte)(nLen + 8);
				// The SPID bytes 4 and 5 of the header stay zero, while SQL Server fills them with
				// the session's process id.
				packet[6] = ++_nPacketId;
				Array.Copy(data, nOffset, packet, 8, nLen);
				_stream.Write(packet, 0, packet.Length);
				nOffset += nLen;
			}
			while (nOffset < data.Length);
		}

		#endregion

		#region Login

		static byte[] PreLoginReply()
		{
			// options: VERSION, ENCRYPTION (NOT_SUP), INSTOPT, THREADID, MARS; then the terminator and the data
			byte[][] data =
			{
				new byte[] { 11, 0, 0x0C, 0x38, 0, 0 },
				new byte[] { 0x02 },
				new byte[] { 0x00 },
				new byte[0],
				new byte[] { 0x00 }
			};
			MemoryStream ms = new MemoryStream();
			int nOffset = data.Length * 5 + 1;
			for (int i = 0; i < data.Length; i++)
			{
				ms.WriteByte((byte)i);
				ms.WriteByte((byte)(nOffset >> 8));
				ms.WriteByte((byte)nOffset);
				ms.WriteByte((byte)(data[i].Length >> 8));
				ms.WriteByte((byte)data[i].Length);
				nOffset += data[i].Length;
			}
			ms.WriteByte(0xFF);
			foreach (byte[] d in data)
				ms.Write(d, 0, d.Length);
			return ms.ToArray();
		}

		/// <summary>LOGIN7: opens the PostgreSQL session on the catalog's schema; any user name and password are accepted.</summary>
		bool Login(byte[] payload, TokenWriter w)
		{
			int nPacketSize = BitConverter.ToInt32(payload, 8);
			int nDbOffset = BitConverter.ToUInt16(payload, 68);
			int nDbLen = BitConverter.ToUInt16(payload, 70);
			string strDatabase = Encoding.Unicode.GetString(payload, nDbOffset, nDbLen * 2);
			try
			{
				_session = new PgSession(_settings.PgConnectionString, strDatabase);
			}
			catch (Exception ex)
			{
				w.Message(true, 18456, 14, "Login failed: the PostgreSQL behind the SQL Server stand-in refused: " + ex.Message, "");
				w.Done(TokenWriter.TOKEN_DONE, TokenWriter.DONE_ERROR, 0, 0);
				return false;
			}
			if (nPacketSize >= 512 && nPacketSize <= 32767)
				_nPacketSize = nPacketSize;
			w.EnvChange(1, _session.Database, "master");
			w.Message(false, 5701, 0, "Changed database context to '" + _session.Database + "'.", "");
			w.EnvChangeBytes(7, TdsType.DefaultCollation, new byte[0]);
			w.EnvChange(2, "us_english", "");
			w.LoginAck("Microsoft SQL Server");
			w.EnvChange(4, _nPacketSize.ToString(), "4096");
			w.Done(TokenWriter.TOKEN_DONE, TokenWriter.DONE_FINAL, 0, 0);
			return true;
		}

		#endregion

		#region Requests

		void Request(byte nType, byte nStatus, byte[] payload, TokenWriter w)
		{
			if ((nStatus & (STATUS_RESET | STATUS_RESET_SKIPTRAN)) != 0)
			{
				_session.Reset((nStatus & STATUS_RESET_SKIPTRAN) != 0, w);
				w.EnvChangeBytes(18, new byte[0], new byte[0]);
			}
			TdsReader r = new TdsReader(payload, 0);
			r.SkipAllHeaders();
			if (nType == PKT_TRANSACTION)
			{
				TransactionRequest(r, w);
				return;
			}
			if (nType == PKT_BATCH)
			{
				string sql = r.ReadUnicode((payload.Length - r.Position) / 2);
				if (_settings.Verbose)
					Console.WriteLine("batch: " + sql);
				bool bOk = Run(w, () => _session.RunBatch(sql, new Dictionary<string, SqlVariable>(), w, TokenWriter.TOKEN_DONE));
				w.Done(TokenWriter.TOKEN_DONE, bOk ? TokenWriter.DONE_FINAL : TokenWriter.DONE_ERROR, 0, 0);
				return;
			}
			while (!r.AtEnd)
			{
				Rpc(r, w);
				if (!r.AtEnd && (r.Peek() == 0x80 || r.Peek() == 0xFE || r.Peek() == 0xFF))
					r.ReadByte();
			}
		}

		/// <summary>Runs a request in its transaction; a failure becomes an ERROR token. Returns whether it succeeded.</summary>
		bool Run(TokenWriter w, Action body)
		{
			bool bOk = false;
			try
			{
				_session.BeginRequest();
				body();
				bOk = true;
				_session.EndRequest(true);
			}
			catch (Exception ex)
			{
				WriteError(w, ex);
				if (bOk)
					return false;
				try
				{
					_session.EndRequest(false);
				}
				catch (Exception exRollback)
				{
					if (_settings.Verbose)
						Console.WriteLine("rollback failed: " + exRollback.Message);
				}
				bOk = false;
			}
			finally
			{
				foreach (string strNotice in _session.TakeNotices())
					w.Message(false, 0, 0, strNotice, "");
			}
			return bOk;
		}

		void WriteError(TokenWriter w, Exception ex)
		{
			if (ex is System.Reflection.TargetInvocationException && ex.InnerException != null)
				ex = ex.InnerException;
			// Every PostgreSQL error and every unexpected exception is reported as number 50000
			// with severity 16, not with the number SQL Server would give for the same failure.
			int nNumber = 50000;
			string strMessage = ex.Message;
			PostgresException pg = ex as PostgresException;
			if (pg != null)
				strMessage = pg.MessageText + (string.IsNullOrEmpty(pg.Detail) ? "" : " (" + pg.Detail + ")");
			else if (ex is StandInException)
				nNumber = ((StandInException)ex).Number;
			else
				Console.Error.WriteLine("SqlServer stand-in: " + ex);
			if (_settings.Verbose)
				Console.WriteLine("error: " + strMessage);
			w.Message(true, nNumber, 16, strMessage, "");
		}

		sealed class RpcParam
		{
			public string Name;
			public byte Status;
			public TdsType Type;
			public object Value;
		}

		/// <summary>One RPC: sp_executesql, or a stored procedure called by name.</summary>
		void Rpc(TdsReader r, TokenWriter w)
		{
			string strName = null;
			ushort nNameLen = r.ReadUInt16();
			ushort nProcId = 0;
			if (nNameLen == 0xFFFF)
				nProcId = r.ReadUInt16();
			else
				strName = r.ReadUnicode(nNameLen);
			r.ReadUInt16();
			List<RpcParam> ps = new List<RpcParam>();
			while (!r.AtEnd && r.Peek() != 0x80 && r.Peek() != 0xFE && r.Peek() != 0xFF)
			{
				RpcParam p = new RpcParam { Name = r.ReadBVarChar(), Status = r.ReadByte() };
				p.Type = TdsType.Read(r);
				p.Value = p.Type.ReadValue(r);
				ps.Add(p);
			}
			bool bMore = !r.AtEnd;
			if (_settings.Verbose)
				Console.WriteLine("rpc: " + (strName ?? "#" + nProcId) + " " + string.Join(", ", ps.ConvertAll(p => p.Name + "=" + (p.Value == null ? "NULL" : TdsType.ToText(p.Value)))));

			int nStatus = 0;
			Dictionary<string, object> outputs = new Dictionary<string, object>();
			// Only procedure id 10, sp_executesql, is handled; other ids that SQL Server accepts,
			// such as those of sp_prepare or sp_execute, end in error 2812 below.
			bool bExecuteSql = nProcId == PROCID_EXECUTESQL || (strName != null && strName.Trim().ToLowerInvariant().EndsWith("sp_executesql"));
			bool bOk = Run(w, () =>
			{
				if (bExecuteSql)
				{
					if (ps.Count == 0 || !(ps[0].Value is string))
						throw new StandInException(214, "Procedure expects parameter '@statement' of type 'ntext/nchar/nvarchar'.");
					int nFirst = ps.Count > 1 && (ps[1].Name == "" || ps[1].Name.Equals("@params", StringComparison.OrdinalIgnoreCase)) ? 2 : 1;
					Dictionary<string, SqlVariable> vars = new Dictionary<string, SqlVariable>();
					for (int i = nFirst; i < ps.Count; i++)
					{
						string strVar = ps[i].Name.TrimStart('@').ToLowerInvariant();
						vars[strVar] = new SqlVariable { Name = strVar, Value = ps[i].Value, Type = ps[i].Type };
					}
					_session.RunBatch((string)ps[0].Value, vars, w, TokenWriter.TOKEN_DONEINPROC);
					foreach (SqlVariable v in vars.Values)
						if (v.Type != null)
							outputs[v.Name] = v.Value;
				}
				else if (strName == null)
					throw new StandInException(2812, "The SQL Server stand-in does not support system procedure #" + nProcId + ".");
				else
				{
					List<ProcArg> args = new List<ProcArg>();
					foreach (RpcParam p in ps)
					{
						if ((p.Status & 0x02) != 0)
							continue;
						string strArg = p.Name.TrimStart('@').ToLowerInvariant();
						args.Add(new ProcArg { Name = strArg.Length == 0 ? null : strArg, Value = p.Value, IsOutput = (p.Status & 1) != 0 });
					}
					nStatus = _session.CallProcedure(strName, args, w, TokenWriter.TOKEN_DONEINPROC, out outputs);
				}
				TokenWriter t = new TokenWriter();
				t.ReturnStatus(nStatus);
				for (int i = 0; i < ps.Count; i++)
				{
					RpcParam p = ps[i];
					if ((p.Status & 1) == 0)
						continue;
					object value;
					if (!outputs.TryGetValue(p.Name.TrimStart('@').ToLowerInvariant(), out value))
						value = p.Value;
					t.ReturnValue((ushort)i, p.Name, ReturnType(p.Type), value);
				}
				w.Bytes(t.ToArray());
			});
			ushort nDone = (ushort)((bOk ? TokenWriter.DONE_FINAL : TokenWriter.DONE_ERROR) | (bMore ? TokenWriter.DONE_MORE : 0));
			w.Done(TokenWriter.TOKEN_DONEPROC, nDone, 0, 0);
		}

		/// <summary>The type an output parameter comes back as: the declared one, with text/ntext/image as their max forms.</summary>
		static TdsType ReturnType(TdsType t)
		{
			switch (t.Type)
			{
				case TdsType.NTEXT: return new TdsType(TdsType.NVARCHAR, 0xFFFF);
				case TdsType.TEXT: return new TdsType(TdsType.BIGVARCHAR, 0xFFFF);
				case TdsType.IMAGE: return new TdsType(TdsType.BIGVARBINARY, 0xFFFF);
				case TdsType.NULLTYPE: return new TdsType(TdsType.NVARCHAR, 0xFFFF);
				default: return t;
			}
		}

		/// <summary>Transaction-manager request: begin, commit, rollback, save.</summary>
		void TransactionRequest(TdsReader r, TokenWriter w)
		{
			ushort nRequest = r.ReadUInt16();
			if (_settings.Verbose)
				Console.WriteLine("transaction request " + nRequest);
			try
			{
				switch (nRequest)
				{
					case 5:
					{
						IsolationLevel level = IsolationFromTds(r.ReadByte());
						// The transaction name is read and dropped, unlike SQL Server, which gives
						// the transaction that name.
						r.ReadBVarChar();
						w.EnvChangeBytes(8, BitConverter.GetBytes(_session.BeginClientTransaction(level)), new byte[0]);
						break;
					}
					case 7:
					case 8:
					{
						string strName = r.ReadBVarChar();
						byte nFlags = r.AtEnd ? (byte)0 : r.ReadByte();
						if (nRequest == 8 && strName.Length > 0)
						{
							_session.Savepoint(strName, true);
							break;
						}
						w.EnvChangeBytes((byte)(nRequest == 7 ? 9 : 10), new byte[0], BitConverter.GetBytes(_session.EndClientTransaction(nRequest == 7)));
						if ((nFlags & 1) != 0)
						{
							IsolationLevel level = IsolationFromTds(r.ReadByte());
							r.ReadBVarChar();
							w.EnvChangeBytes(8, BitConverter.GetBytes(_session.BeginClientTransaction(level)), new byte[0]);
						}
						break;
					}
					case 9:
						_session.Savepoint(r.ReadBVarChar(), false);
						break;
					// Only begin (5), commit (7), rollback (8) and save (9) are served; the other
					// transaction-manager requests that SQL Server accepts, such as DTC
					// propagation, end in error 50000.
					default:
						throw new StandInException(50000, "The SQL Server stand-in does not support transaction request " + nRequest + ".");
				}
				w.Done(TokenWriter.TOKEN_DONE, TokenWriter.DONE_FINAL, 0, 0);
			}
			catch (Exception ex)
			{
				WriteError(w, ex);
				w.Done(TokenWriter.TOKEN_DONE, TokenWriter.DONE_ERROR, 0, 0);
			}
		}

		static IsolationLevel IsolationFromTds(byte n)
		{
			switch (n)
			{
				case 1: return IsolationLevel.ReadUncommitted;
				case 3: return IsolationLevel.RepeatableRead;
				case 4: return IsolationLevel.Serializable;
				case 5: return IsolationLevel.Snapshot;
				default: return IsolationLevel.ReadCommitted;
			}
		}

		#endregion
	}
}
