// Stands in for SQL Server: one client session run on PostgreSQL through Npgsql. The catalog (SQL Server database) selects
// the PostgreSQL schema; procedure calls become CALL schema.proc(name => value, ...) with the cursors rs1, rs2, ... fetched
// as result sets; plain batches are rewritten generically and executed. It holds no product logic.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Npgsql;

namespace SqlServer
{
	/// <summary>
	/// PostgreSQL connection, transaction state and execution of batches and procedure calls for one TDS connection.
	/// </summary>
	internal sealed class PgSession : IDisposable
	{
		const string RETURN_VALUE = "returnvalue";
		static long s_nLastDescriptor;
		static readonly MethodInfo s_miGetField = typeof(NpgsqlDataReader).GetMethod("CheckRowDescriptionAndGetField", BindingFlags.NonPublic | BindingFlags.Instance);

		readonly NpgsqlConnection _conn;
		readonly string _strLoginDatabase;
		readonly Dictionary<long, bool> _tinyintColumns = new Dictionary<long, bool>();
		readonly List<string> _notices = new List<string>();
		NpgsqlTransaction _tx;
		bool _bClientTx;
		bool _bSavepoint;
		bool _bInRequest;
		long _nDescriptor;

		/// <summary>Current catalog (SQL Server database name, as the client gave it).</summary>
		public string Database { get; private set; }

		public PgSession(string strConnString, string strDatabase)
		{
			_conn = new NpgsqlConnection(strConnString);
			_conn.Notice += (sender, e) => { lock (_notices) _notices.Add(e.Notice.MessageText); };
			_conn.Open();
			_strLoginDatabase = string.IsNullOrEmpty(strDatabase) ? "master" : strDatabase;
			SetDatabase(_strLoginDatabase);
		}

		public void Dispose()
		{
			_conn.Dispose();
		}

		void Exec(string sql)
		{
			using (NpgsqlCommand cmd = new NpgsqlCommand(sql, _conn))
				cmd.ExecuteNonQuery();
		}

		static string QuoteIdent(string s)
		{
			return "\"" + s.Replace("\"", "\"\"") + "\"";
		}

		/// <summary>Selects the schema of a SQL Server database (search_path schema, public).</summary>
		public void SetDatabase(string strDatabase)
		{
			// The name is lower-cased and the schema is not checked for existence, so switching to
			// an unknown database succeeds here, whereas SQL Server's USE fails for a database
			// that does not exist.
			using (NpgsqlCommand cmd = new NpgsqlCommand("SELECT set_config('search_path', quote_ident(@s) || ', public', false)", _conn))
			{
				cmd.Parameters.AddWithValue("s", strDatabase.ToLowerInvariant());
				cmd.ExecuteNonQuery();
			}
			Database = strDatabase;
		}

		/// <summary>DROP DATABASE: empties the database's schema (a database exists while its schema holds tables, see
		/// master.sysdatabases in system.sql) and removes the database's users and role members.</summary>
		void DropDatabase(string strDatabase)
		{
			string strName = strDatabase.ToLowerInvariant();
			if (strName == "master")
				throw new StandInException(3708, "Cannot drop the database 'master' because it is a system database.");
			using (NpgsqlCommand cmd = new NpgsqlCommand("SELECT public.db_id(@s)", _conn))
			{
				cmd.Parameters.AddWithValue("s", strName);
				if (cmd.ExecuteScalar() is DBNull)
					throw new StandInException(3701, "Cannot drop the database '" + strDatabase + "', because it does not exist or you do not have permission.");
			}
			// The schema is created again empty rather than removed, unlike SQL Server, where a
			// dropped database no longer exists afterwards.
			using (NpgsqlCommand cmd = new NpgsqlCommand("DROP SCHEMA " + QuoteIdent(strName) + " CASCADE; CREATE SCHEMA " + QuoteIdent(strName)
				+ "; DELETE FROM master.dbusers WHERE lower(dbname) = @s; DELETE FROM master.dbrolemembers WHERE lower(dbname) = @s", _conn))
			{
				cmd.Parameters.AddWithValue("s", strName);
				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>Takes the PostgreSQL notices (RAISE NOTICE) raised since the last call.</summary>
		public List<string> TakeNotices()
		{
			lock (_notices)
			{
				List<string> list = new List<string>(_notices);
				_notices.Clear();
				return list;
			}
		}

		#region Transactions

		/// <summary>Starts one client request: its own transaction, or a savepoint inside the client's.</summary>
		public void BeginRequest()
		{
			_bInRequest = true;
			if (_bClientTx)
			{
				Exec("SAVEPOINT tds_request");
				_bSavepoint = true;
			}
			else
				_tx = _conn.BeginTransaction();
		}

		/// <summary>Ends the request: commits its own transaction or releases the savepoint; undoes it on failure.</summary>
		public void EndRequest(bool bOk)
		{
			_bInRequest = false;
			try
			{
				if (_bClientTx)
				{
					if (_bSavepoint)
						Exec(bOk ? "RELEASE SAVEPOINT tds_request" : "ROLLBACK TO SAVEPOINT tds_request");
				}
				else if (_tx != null)
				{
					if (bOk)
						_tx.Commit();
					else
						_tx.Rollback();
				}
			}
			finally
			{
				_bSavepoint = false;
				if (!_bClientTx)
					_tx = null;
			}
			if (!bOk && _conn.State == ConnectionState.Open)
				SetDatabase(Database);
		}

		/// <summary>Begins a client transaction; returns its new descriptor.</summary>
		public long BeginClientTransaction(IsolationLevel level)
		{
			if (!_bClientTx)
			{
				if (_tx == null)
					_tx = _conn.BeginTransaction(level == IsolationLevel.Snapshot ? IsolationLevel.RepeatableRead : level);
				_bClientTx = true;
				_bSavepoint = false;
				_nDescriptor = Interlocked.Increment(ref s_nLastDescriptor);
			}
			return _nDescriptor;
		}

		/// <summary>Commits or rolls back the client transaction; returns the descriptor it had.</summary>
		public long EndClientTransaction(bool bCommit)
		{
			if (!_bClientTx)
				throw new StandInException(bCommit ? 3902 : 3903, bCommit
					? "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION."
					: "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
			long nOld = _nDescriptor;
			_bClientTx = false;
			_bSavepoint = false;
			_nDescriptor = 0;
			NpgsqlTransaction tx = _tx;
			_tx = null;
			if (bCommit)
				tx.Commit();
			else
				tx.Rollback();
			if (!bCommit)
				SetDatabase(Database);
			if (_bInRequest)
				_tx = _conn.BeginTransaction();
			return nOld;
		}

		/// <summary>SAVE TRANSACTION name / ROLLBACK TRANSACTION name.</summary>
		public void Savepoint(string strName, bool bRollbackTo)
		{
			// Outside a client transaction, SAVE TRANSACTION also gets error 3903 with the
			// ROLLBACK text here, while SQL Server reports its own error for a SAVE with no active
			// transaction.
			if (!_bClientTx)
				throw new StandInException(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
			Exec((bRollbackTo ? "ROLLBACK TO SAVEPOINT " : "SAVEPOINT ") + QuoteIdent(strName));
		}

		/// <summary>Connection reset by a pooled client: ends its transaction (unless kept) and returns to the login database.
		/// Returns true when the database changed.</summary>
		public bool Reset(bool bKeepTransaction, TokenWriter w)
		{
			if (_bClientTx && !bKeepTransaction)
				w.EnvChangeBytes(10, new byte[0], BitConverter.GetBytes(EndClientTransaction(false)));
			if (Database != _strLoginDatabase)
			{
				string strOld = Database;
				SetDatabase(_strLoginDatabase);
				w.EnvChange(1, _strLoginDatabase, strOld);
				return true;
			}
			return false;
		}

		#endregion

		#region Batches

		/// <summary>
		/// Runs a T-SQL batch statement by statement. vars holds the sp_executesql parameters (and gets DECLAREd variables
		/// and EXEC outputs). Each result set is written to w, closed by doneToken.
		/// </summary>
		public void RunBatch(string sql, Dictionary<string, SqlVariable> vars, TokenWriter w, byte doneToken)
		{
			bool bFirst = true;
			foreach (string stmt in SqlDialect.Split(sql))
			{
				RunStatement(stmt, bFirst, vars, w, doneToken);
				bFirst = false;
			}
		}

		void RunStatement(string stmt, bool bFirst, Dictionary<string, SqlVariable> vars, TokenWriter w, byte doneToken)
		{
			string strOptionProc;
			List<ProcArg> optionArgs;
			if (SqlDialect.ParseAlterDatabase(stmt, out strOptionProc, out optionArgs))
			{
				Dictionary<string, object> optionOutputs;
				CallProcedure(strOptionProc, optionArgs, w, doneToken, out optionOutputs);
				return;
			}
			// SET statements that SqlDialect.IsIgnoredSet accepts are dropped with no effect here,
			// whereas SQL Server would apply the option to the session.
			if (SqlDialect.IsIgnoredSet(stmt))
				return;
			string strUse = SqlDialect.UseDatabase(stmt);
			if (strUse != null)
			{
				string strOld = Database;
				SetDatabase(strUse);
				w.EnvChange(1, strUse, strOld);
				return;
			}
			string strDrop = SqlDialect.DropDatabase(stmt);
			if (strDrop != null)
			{
				DropDatabase(strDrop);
				return;
			}
			if (SqlDialect.IsBeginTran(stmt))
			{
				// A BEGIN TRAN inside a client transaction is ignored rather than nested. SQL
				// Server raises @@TRANCOUNT and needs a COMMIT for each BEGIN, but here the first
				// COMMIT or ROLLBACK ends the whole transaction.
				if (!_bClientTx)
					w.EnvChangeBytes(8, BitConverter.GetBytes(BeginClientTransaction(IsolationLevel.ReadCommitted)), new byte[0]);
				return;
			}
			if (SqlDialect.IsCommitTran(stmt) || SqlDialect.IsRollbackTran(stmt))
			{
				bool bCommit = SqlDialect.IsCommitTran(stmt);
				w.EnvChangeBytes((byte)(bCommit ? 9 : 10), new byte[0], BitConverter.GetBytes(EndClientTransaction(bCommit)));
				return;
			}
			string strBody = SqlDialect.BlockBody(stmt);
			if (strBody != null)
			{
				RunBatch(strBody, vars, w, doneToken);
				return;
			}
			string strCondition, strThen, strElse;
			if (SqlDialect.ParseIf(stmt, out strCondition, out strThen, out strElse))
			{
				using (NpgsqlCommand cmd = RewrittenCommand("SELECT CASE WHEN (" + strCondition + ") THEN 1 ELSE 0 END", vars))
				{
					string strBranch = Convert.ToInt32(cmd.ExecuteScalar(), CultureInfo.InvariantCulture) == 1 ? strThen : strElse;
					if (strBranch != null)
						RunBatch(strBranch, vars, w, doneToken);
				}
				return;
			}
			string strLoginProc;
			List<ProcArg> loginArgs;
			if (SqlDialect.ParseLogin(stmt, out strLoginProc, out loginArgs))
			{
				Dictionary<string, object> loginOutputs;
				CallProcedure(strLoginProc, loginArgs, w, doneToken, out loginOutputs);
				return;
			}
			List<SqlVariable> declared = SqlDialect.ParseDeclare(stmt);
			if (declared != null)
			{
				foreach (SqlVariable v in declared)
					vars[v.Name] = v;
				return;
			}
			string strProc, strStatusVar;
			List<ProcArg> args;
			if (SqlDialect.ParseExec(stmt, bFirst, out strProc, out strStatusVar, out args))
			{
				foreach (ProcArg a in args)
				{
					if (a.VarName == null)
						continue;
					SqlVariable v;
					if (!vars.TryGetValue(a.VarName, out v))
						throw new StandInException(137, "Must declare the scalar variable \"@" + a.VarName + "\".");
					a.Value = v.Value;
				}
				Dictionary<string, object> outputs;
				int nStatus = CallProcedure(strProc, args, w, doneToken, out outputs);
				foreach (ProcArg a in args)
				{
					object o;
					if (a.IsOutput && a.VarName != null && a.Name != null && outputs.TryGetValue(a.Name, out o))
						vars[a.VarName].Value = o;
				}
				if (strStatusVar != null && vars.ContainsKey(strStatusVar))
					vars[strStatusVar].Value = nStatus;
				return;
			}
			using (NpgsqlCommand cmd = RewrittenCommand(stmt, vars))
			{
				long nAffected;
				List<ResultSet> results = ReadResults(cmd, out nAffected);
				foreach (ResultSet rs in results)
					w.ResultSet(rs, doneToken);
				if (results.Count == 0 && nAffected >= 0)
					w.Done(doneToken, TokenWriter.DONE_MORE | TokenWriter.DONE_COUNT, 0, nAffected);
			}
		}

		/// <summary>A statement rewritten for PostgreSQL, its @variables bound as parameters.</summary>
		NpgsqlCommand RewrittenCommand(string stmt, Dictionary<string, SqlVariable> vars)
		{
			NpgsqlCommand cmd = new NpgsqlCommand();
			cmd.Connection = _conn;
			cmd.CommandText = SqlDialect.Rewrite(stmt, strName =>
			{
				SqlVariable v;
				if (!vars.TryGetValue(strName, out v))
					return null;
				string strParam = "p_" + strName;
				if (!cmd.Parameters.Contains(strParam))
					cmd.Parameters.Add(new NpgsqlParameter(strParam, ToPg(v.Value)));
				return strParam;
			});
			return cmd;
		}

		/// <summary>A client value as Npgsql takes it.</summary>
		static object ToPg(object v)
		{
			if (v == null)
				return DBNull.Value;
			if (v is byte)
				return (short)(byte)v;
			return v;
		}

		#endregion

		#region Procedures

		sealed class ProcSignature
		{
			public string Schema;
			public string Name;
			public bool IsProcedure;
			public string[] ArgNames;
			public string[] Modes;
			public string[] Types;
		}

		static string[] SplitName(string strName)
		{
			List<string> parts = new List<string>();
			StringBuilder sb = new StringBuilder();
			char cClose = '\0';
			foreach (char c in strName.Trim())
			{
				if (cClose != '\0')
				{
					if (c == cClose) cClose = '\0';
					else sb.Append(c);
				}
				else if (c == '[') cClose = ']';
				else if (c == '"') cClose = '"';
				else if (c == '.') { parts.Add(sb.ToString().Trim()); sb.Clear(); }
				else if (!char.IsWhiteSpace(c)) sb.Append(c);
			}
			parts.Add(sb.ToString().Trim());
			return parts.ToArray();
		}

		List<ProcSignature> FindProcedures(string strSchema, string strName)
		{
			List<ProcSignature> list = new List<ProcSignature>();
			const string sql = "SELECT n.nspname, p.prokind::text, p.proargnames, p.proargmodes::text[], "
				+ "ARRAY(SELECT format_type(t, NULL) FROM unnest(coalesce(p.proallargtypes, p.proargtypes::oid[])) WITH ORDINALITY u(t, i) ORDER BY i) "
				+ "FROM pg_proc p JOIN pg_namespace n ON n.oid = p.pronamespace "
				+ "WHERE p.proname = @n AND n.nspname IN (@s, 'public') AND p.prokind IN ('p', 'f') ORDER BY n.nspname = @s DESC, p.oid";
			using (NpgsqlCommand cmd = new NpgsqlCommand(sql, _conn))
			{
				cmd.Parameters.AddWithValue("n", strName);
				cmd.Parameters.AddWithValue("s", strSchema);
				using (NpgsqlDataReader r = cmd.ExecuteReader())
				{
					while (r.Read())
					{
						ProcSignature sig = new ProcSignature { Schema = r.GetString(0), Name = strName, IsProcedure = r.GetString(1) == "p" };
						sig.Types = (string[])r.GetValue(4);
						sig.ArgNames = r.IsDBNull(2) ? new string[sig.Types.Length] : (string[])r.GetValue(2);
						sig.Modes = r.IsDBNull(3) ? Enumerable.Repeat("i", sig.Types.Length).ToArray() : (string[])r.GetValue(3);
						list.Add(sig);
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Calls a stored procedure by its SQL Server name. Writes its result sets (cursors rs1, rs2, ... or a function's rows)
		/// to w; returns the return status and the final values of its INOUT/OUT parameters by (lower-case) name.
		/// </summary>
		public int CallProcedure(string strProcName, List<ProcArg> args, TokenWriter w, byte doneToken, out Dictionary<string, object> outputs)
		{
			string[] parts = SplitName(strProcName);
			string strName = parts[parts.Length - 1].ToLowerInvariant();
			string strSchema = (parts.Length >= 3 && parts[parts.Length - 3].Length > 0 ? parts[parts.Length - 3] : Database).ToLowerInvariant();
			ProcSignature sig = null;
			List<ProcSignature> candidates = FindProcedures(strSchema, strName);
			foreach (ProcSignature cand in candidates)
			{
				List<string> inNames = InArgNames(cand);
				if (args.Count(a => a.Name == null) <= inNames.Count
					&& args.All(a => a.Name == null || cand.ArgNames.Contains(a.Name)))
				{
					sig = cand;
					break;
				}
			}
			if (sig == null && candidates.Count > 0)
			{
				ProcArg unknown = args.FirstOrDefault(a => a.Name != null && !candidates[0].ArgNames.Contains(a.Name));
				// Too many positional arguments also get number 8145 here, while SQL Server gives
				// that case 8144.
				throw new StandInException(8145, unknown != null
					? "@" + unknown.Name + " is not a parameter for procedure " + strName + "."
					: "Procedure or function " + strName + " has too many arguments specified.");
			}
			if (sig == null)
				throw new StandInException(2812, "Could not find stored procedure '" + strProcName + "'.");

			// positional arguments take the T-SQL parameter order (PostgreSQL order without returnvalue)
			List<string> positional = InArgNames(sig);
			int nPos = 0;
			foreach (ProcArg a in args)
				if (a.Name == null)
					a.Name = positional[nPos++];

			outputs = new Dictionary<string, object>();
			List<ResultSet> results;
			using (NpgsqlCommand cmd = new NpgsqlCommand())
			{
				cmd.Connection = _conn;
				StringBuilder sb = new StringBuilder(sig.IsProcedure ? "CALL " : "SELECT * FROM ");
				sb.Append(QuoteIdent(sig.Schema)).Append('.').Append(QuoteIdent(sig.Name)).Append('(');
				List<string> items = new List<string>();
				HashSet<string> given = new HashSet<string>();
				foreach (ProcArg a in args)
				{
					if (!given.Add(a.Name))
						throw new StandInException(8143, "Parameter '@" + a.Name + "' was supplied multiple times.");
					int i = Array.IndexOf(sig.ArgNames, a.Name);
					string strParam = "p" + items.Count;
					cmd.Parameters.Add(new NpgsqlParameter(strParam, ToPg(a.Value)));
					items.Add(QuoteIdent(a.Name) + " => @" + strParam + "::" + sig.Types[i]);
				}
				if (sig.IsProcedure)
				{
					for (int i = 0; i < sig.ArgNames.Length; i++)
					{
						string strArg = sig.ArgNames[i];
						if (strArg == null || given.Contains(strArg))
							continue;
						if (strArg == RETURN_VALUE && (sig.Modes[i] == "b" || sig.Modes[i] == "o"))
							items.Add(QuoteIdent(strArg) + " => " + (sig.Modes[i] == "b" ? "0" : "NULL"));
						else if (sig.Modes[i] == "o")
							items.Add(QuoteIdent(strArg) + " => NULL");
					}
				}
				sb.Append(string.Join(", ", items)).Append(')');
				cmd.CommandText = sb.ToString();
				long nAffected;
				// a procedure runs in its own database, as in SQL Server: its schema comes first while it runs; a system
				// procedure (in public, system.sql) runs in the database it is called in (the three-part name's, else the current)
				string strCurrent = Database;
				string strRunIn = sig.Schema == "public" ? strSchema : sig.Schema;
				bool bOtherSchema = strRunIn != strCurrent.ToLowerInvariant();
				if (bOtherSchema)
					SetDatabase(strRunIn);
				try
				{
					results = ReadResults(cmd, out nAffected);
				}
				finally
				{
					if (bOtherSchema && _conn.State == ConnectionState.Open)
						SetSearchPathAfterCall(strCurrent);
				}
			}

			int nStatus = 0;
			if (sig.IsProcedure)
			{
				if (results.Count > 0 && results[0].Rows.Count > 0)
				{
					ResultSet outRow = results[0];
					for (int i = 0; i < outRow.Columns.Count; i++)
						outputs[outRow.Columns[i].Name.ToLowerInvariant()] = outRow.Rows[0][i];
				}
				object oStatus;
				if (outputs.TryGetValue(RETURN_VALUE, out oStatus) && oStatus != null)
					nStatus = Convert.ToInt32(oStatus, CultureInfo.InvariantCulture);
				results = FetchCursors();
			}
			else
				results.RemoveAll(rs => rs.Columns.Count == 1 && rs.Columns[0].TypeOid == 2278);
			foreach (ResultSet rs in results)
				w.ResultSet(rs, doneToken);
			return nStatus;
		}

		/// <summary>Restores the caller's schema after a call into another; in a failed transaction the rollback restores it.</summary>
		void SetSearchPathAfterCall(string strDatabase)
		{
			try
			{
				SetDatabase(strDatabase);
			}
			catch (PostgresException)
			{
				Database = strDatabase;
			}
		}

		/// <summary>Names of the parameters a T-SQL caller passes, in order (everything but OUT-only and returnvalue).</summary>
		static List<string> InArgNames(ProcSignature sig)
		{
			List<string> list = new List<string>();
			for (int i = 0; i < sig.ArgNames.Length; i++)
				if (sig.Modes[i] != "o" && sig.Modes[i] != "t" && sig.ArgNames[i] != RETURN_VALUE)
					list.Add(sig.ArgNames[i]);
			return list;
		}

		/// <summary>Fetches every open cursor rs1, rs2, ... in order as result sets, then closes them.</summary>
		List<ResultSet> FetchCursors()
		{
			List<string> names = new List<string>();
			using (NpgsqlCommand cmd = new NpgsqlCommand("SELECT name FROM pg_cursors WHERE name ~ '^rs[0-9]+$' ORDER BY substr(name, 3)::int", _conn))
			using (NpgsqlDataReader r = cmd.ExecuteReader())
				while (r.Read())
					names.Add(r.GetString(0));
			if (names.Count == 0)
				return new List<ResultSet>();
			StringBuilder sb = new StringBuilder();
			foreach (string strName in names)
				sb.Append("FETCH ALL FROM ").Append(QuoteIdent(strName)).Append(";");
			foreach (string strName in names)
				sb.Append("CLOSE ").Append(QuoteIdent(strName)).Append(";");
			using (NpgsqlCommand cmd = new NpgsqlCommand(sb.ToString(), _conn))
			{
				long nAffected;
				return ReadResults(cmd, out nAffected);
			}
		}

		#endregion

		#region Results

		/// <summary>Executes a command and reads all its result sets, with TDS column types chosen.</summary>
		List<ResultSet> ReadResults(NpgsqlCommand cmd, out long nAffected)
		{
			List<ResultSet> list = new List<ResultSet>();
			using (NpgsqlDataReader r = cmd.ExecuteReader())
			{
				do
				{
					if (r.FieldCount == 0)
						continue;
					ResultSet rs = new ResultSet();
					for (int i = 0; i < r.FieldCount; i++)
					{
						object field = s_miGetField.Invoke(r, new object[] { i });
						Type t = field.GetType();
						BindingFlags bf = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
						rs.Columns.Add(new ResultColumn
						{
							Name = r.GetName(i),
							TypeOid = (uint)t.GetProperty("TypeOID", bf).GetValue(field),
							TypeModifier = (int)t.GetProperty("TypeModifier", bf).GetValue(field),
							TableOid = (uint)t.GetProperty("TableOID", bf).GetValue(field),
							AttNum = (short)t.GetProperty("ColumnAttributeNumber", bf).GetValue(field)
						});
					}
					while (r.Read())
					{
						object[] row = new object[r.FieldCount];
						for (int i = 0; i < row.Length; i++)
							row[i] = r.IsDBNull(i) ? null : r.GetValue(i);
						rs.Rows.Add(row);
					}
					list.Add(rs);
				}
				while (r.NextResult());
				nAffected = r.RecordsAffected;
			}
			FindTinyintColumns(list);
			foreach (ResultSet rs in list)
				for (int i = 0; i < rs.Columns.Count; i++)
					rs.Columns[i].Type = ChooseType(rs, i);
			return list;
		}

		static long ColumnKey(ResultColumn col)
		{
			return ((long)col.TableOid << 16) | (ushort)col.AttNum;
		}

		/// <summary>smallint columns that are table columns of the domain tinyint (PostgreSQL reports domains by their base type).</summary>
		void FindTinyintColumns(List<ResultSet> list)
		{
			List<ResultColumn> unknown = list.SelectMany(rs => rs.Columns)
				.Where(c => c.TypeOid == 21 && c.TableOid != 0 && !_tinyintColumns.ContainsKey(ColumnKey(c))).ToList();
			if (unknown.Count == 0)
				return;
			foreach (ResultColumn c in unknown)
				_tinyintColumns[ColumnKey(c)] = false;
			const string sql = "SELECT a.attrelid, a.attnum FROM pg_attribute a JOIN pg_type t ON t.oid = a.atttypid "
				+ "WHERE t.typname = 'tinyint' AND t.typtype = 'd' AND a.attrelid = ANY(@rels)";
			using (NpgsqlCommand cmd = new NpgsqlCommand(sql, _conn))
			{
				cmd.Parameters.AddWithValue("rels", NpgsqlTypes.NpgsqlDbType.Array | NpgsqlTypes.NpgsqlDbType.Oid, unknown.Select(c => c.TableOid).Distinct().ToArray());
				using (NpgsqlDataReader r = cmd.ExecuteReader())
					while (r.Read())
						_tinyintColumns[((long)r.GetFieldValue<uint>(0) << 16) | (ushort)r.GetInt16(1)] = true;
			}
		}

		TdsType ChooseType(ResultSet rs, int i)
		{
			ResultColumn col = rs.Columns[i];
			switch (col.TypeOid)
			{
				case 23: return new TdsType(TdsType.INTN, 4);
				case 20: case 26: return new TdsType(TdsType.INTN, 8);
				case 21:
					bool bTiny;
					return new TdsType(TdsType.INTN, col.TableOid != 0 && _tinyintColumns.TryGetValue(ColumnKey(col), out bTiny) && bTiny ? 1 : 2);
				case 16: return new TdsType(TdsType.BITN, 1);
				case 700: return new TdsType(TdsType.FLTN, 4);
				case 701: return new TdsType(TdsType.FLTN, 8);
				case 790: return new TdsType(TdsType.MONEYN, 8);
				case 1114: case 1184: case 1082: return new TdsType(TdsType.DATETIMN, 8);
				case 17: return new TdsType(TdsType.BIGVARBINARY, 0xFFFF);
				case 2950: return new TdsType(TdsType.GUID, 16);
				case 114: case 3802: return new TdsType(TdsType.SSVARIANT, 8009);
				case 1700:
				{
					TdsType t = new TdsType(TdsType.DECIMALN, 17) { Precision = 38 };
					if (col.TypeModifier >= 4)
					{
						t.Precision = (byte)Math.Min(38, ((col.TypeModifier - 4) >> 16) & 0xFFFF);
						t.Scale = (byte)((col.TypeModifier - 4) & 0xFFFF);
					}
					else
					{
						int nScale = 0;
						foreach (object[] row in rs.Rows)
							if (row[i] is decimal)
								nScale = Math.Max(nScale, TdsType.ScaleOf((decimal)row[i]));
						// The scale of a numeric without a declared precision is capped at 28
						// here, below the 38 that a SQL Server decimal allows.
						t.Scale = (byte)Math.Min(nScale, 28);
					}
					return t;
				}
				case 1043:
				case 1042:
					if (col.TypeModifier > 4 && col.TypeModifier - 4 <= 4000)
						return new TdsType(TdsType.NVARCHAR, 2 * (col.TypeModifier - 4));
					return new TdsType(TdsType.NVARCHAR, 0xFFFF);
				default:
					return new TdsType(TdsType.NVARCHAR, 0xFFFF);
			}
		}

		#endregion
	}
}
