// Stands in for SQL Server: generic T-SQL to PostgreSQL rewriting of batch text (no product logic): statement splitting,
// [name] -> name, db.dbo.x -> db.x, db..x -> db.x, dbo.x -> x, FROM ::f() -> FROM f(), N'..' -> '..', @p -> Npgsql parameters,
// nvarchar/nchar/ntext -> varchar/char/text, count( -> count_int( (int, as in SQL Server), CONVERT(type, x) -> fn_convert(NULL::type, x), LIKE '[_]' -> LIKE '\_', db..sysusers -> fn_sysusers('db') (system.sql), and parsing of EXEC / DECLARE /
// USE / SET options (ignored) / ALTER DATABASE .. SET options (sp_dboption) / DROP DATABASE / BEGIN TRAN, COMMIT, ROLLBACK / IF .. ELSE /
// BEGIN .. END blocks / CREATE, ALTER, DROP LOGIN.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServer
{
	/// <summary>
	/// Splits and rewrites T-SQL batch text for PostgreSQL.
	/// </summary>
	internal static class SqlDialect
	{
		enum Kind { Code, Literal, Quoted, Bracket, Comment, Dollar, Semicolon, Go }

		struct Piece
		{
			public Kind Kind;
			public string Text;
		}

		static readonly Regex s_rxDollarTag = new Regex(@"\G\$([A-Za-z_][A-Za-z_0-9]*)?\$");
		static readonly Regex s_rxGo = new Regex(@"\G[ \t]*GO[ \t]*(?=\r?\n|$)", RegexOptions.IgnoreCase);
		static readonly Regex s_rxBracketName = new Regex(@"^[A-Za-z_#@][^\]\r\n]*$");
		static readonly Regex s_rxPlainName = new Regex(@"^[A-Za-z_][A-Za-z0-9_$]*$");
		static readonly Regex s_rxDbDbo = new Regex(@"(?<![\w.$])([A-Za-z_][\w$]*)\s*\.\s*dbo\s*\.\s*", RegexOptions.IgnoreCase);
		static readonly Regex s_rxDbDotDot = new Regex(@"(?<![\w.$])([A-Za-z_][\w$]*)\.\.(?=[A-Za-z_""])");
		static readonly Regex s_rxDbo = new Regex(@"(?<![\w.$])dbo\s*\.\s*", RegexOptions.IgnoreCase);
		static readonly Regex s_rxFromColons = new Regex(@"(?<=\bFROM\s+)::", RegexOptions.IgnoreCase);
		static readonly Regex s_rxNationalType = new Regex(@"(?<![\w.$""])n(varchar|char|text)\b", RegexOptions.IgnoreCase);
		static readonly Regex s_rxCount = new Regex(@"(?<![\w.$""])count\s*\(", RegexOptions.IgnoreCase);
		static readonly Regex s_rxSysUsers = new Regex(@"(?<![\w.$])(?:([A-Za-z_][\w$]*)\s*\.\s*)?sysusers\b", RegexOptions.IgnoreCase);
		static readonly Regex s_rxParam = new Regex(@"@@?[A-Za-z_#][\w#$@]*");
		static readonly Regex s_rxLikeEnd = new Regex(@"\bLIKE\s*$", RegexOptions.IgnoreCase);
		static readonly Regex s_rxLikeClass = new Regex(@"\[([^\]])\]");
		static readonly Regex s_rxConvert = new Regex(@"(?<![\w.$""])CONVERT\s*\(\s*([A-Za-z_]\w*(?:\s+[A-Za-z_]\w*)?)\s*(?:\(\s*(max|\d+(?:\s*,\s*\d+)?)\s*\))?\s*,", RegexOptions.IgnoreCase);

		static bool IsIdentChar(char c)
		{
			return char.IsLetterOrDigit(c) || c == '_' || c == '$';
		}

		static List<Piece> Scan(string sql)
		{
			List<Piece> pieces = new List<Piece>();
			StringBuilder code = new StringBuilder();
			int i = 0, n = sql.Length;
			Action<Kind, int, int> add = (kind, nStart, nEnd) =>
			{
				if (code.Length > 0)
				{
					pieces.Add(new Piece { Kind = Kind.Code, Text = code.ToString() });
					code.Clear();
				}
				pieces.Add(new Piece { Kind = kind, Text = sql.Substring(nStart, nEnd - nStart) });
			};
			while (i < n)
			{
				char c = sql[i];
				char prev = i > 0 ? sql[i - 1] : '\n';
				if (prev == '\n' && s_rxGo.IsMatch(sql, i))
				{
					Match m = s_rxGo.Match(sql, i);
					add(Kind.Go, i, i + m.Length);
					i += m.Length;
				}
				else if (c == '\'')
				{
					bool bEscapes = (prev == 'E' || prev == 'e') && (i < 2 || !IsIdentChar(sql[i - 2]));
					int j = i + 1;
					while (j < n)
					{
						if (bEscapes && sql[j] == '\\')
							j += 2;
						else if (sql[j] == '\'' && j + 1 < n && sql[j + 1] == '\'')
							j += 2;
						else if (sql[j] == '\'')
							break;
						else
							j++;
					}
					j = Math.Min(j + 1, n);
					add(Kind.Literal, i, j);
					i = j;
				}
				else if (c == '"')
				{
					int j = sql.IndexOf('"', i + 1);
					while (j >= 0 && j + 1 < n && sql[j + 1] == '"')
						j = sql.IndexOf('"', j + 2);
					j = j < 0 ? n : j + 1;
					add(Kind.Quoted, i, j);
					i = j;
				}
				else if (c == '-' && i + 1 < n && sql[i + 1] == '-')
				{
					int j = sql.IndexOf('\n', i);
					j = j < 0 ? n : j;
					add(Kind.Comment, i, j);
					i = j;
				}
				else if (c == '/' && i + 1 < n && sql[i + 1] == '*')
				{
					int nDepth = 0, j = i;
					while (j < n)
					{
						if (sql[j] == '/' && j + 1 < n && sql[j + 1] == '*') { nDepth++; j += 2; }
						else if (sql[j] == '*' && j + 1 < n && sql[j + 1] == '/') { j += 2; if (--nDepth == 0) break; }
						else j++;
					}
					j = Math.Min(j, n);
					add(Kind.Comment, i, j);
					i = j;
				}
				else if (c == '$' && !IsIdentChar(prev) && s_rxDollarTag.IsMatch(sql, i))
				{
					string strTag = s_rxDollarTag.Match(sql, i).Value;
					int j = sql.IndexOf(strTag, i + strTag.Length, StringComparison.Ordinal);
					j = j < 0 ? n : j + strTag.Length;
					add(Kind.Dollar, i, j);
					i = j;
				}
				else if (c == '[' && !IsIdentChar(prev) && prev != ']' && prev != ')' && sql.IndexOf(']', i) > i
					&& s_rxBracketName.IsMatch(sql.Substring(i + 1, sql.IndexOf(']', i) - i - 1)))
				{
					int j = sql.IndexOf(']', i);
					add(Kind.Bracket, i + 1, j);
					i = j + 1;
				}
				else if (c == ';')
				{
					add(Kind.Semicolon, i, i + 1);
					i++;
				}
				else
				{
					code.Append(c);
					i++;
				}
			}
			if (code.Length > 0)
				pieces.Add(new Piece { Kind = Kind.Code, Text = code.ToString() });
			return pieces;
		}

		static readonly Regex s_rxBlockWord = new Regex(@"\b(BEGIN|CASE|END)\b", RegexOptions.IgnoreCase);
		static readonly Regex s_rxStatementBegin = new Regex(@"\G\s*($|;|(TRAN|TRANSACTION|WORK|DISTRIBUTED|ISOLATION)\b)", RegexOptions.IgnoreCase);

		/// <summary>Follows T-SQL blocks (BEGIN ... END, CASE ... END) through a piece of code; a BEGIN that starts a
		/// transaction (BEGIN TRAN, or BEGIN alone) opens none.</summary>
		static int BlockDepth(string strCode, int nDepth)
		{
			foreach (Match m in s_rxBlockWord.Matches(strCode))
			{
				if (m.Index > 0 && (IsIdentChar(strCode[m.Index - 1]) || strCode[m.Index - 1] == '.' || strCode[m.Index - 1] == '@'))
					continue;
				string strWord = m.Value.ToUpperInvariant();
				if (strWord == "END")
				{
					if (nDepth > 0)
						nDepth--;
				}
				else if (strWord == "CASE" || !s_rxStatementBegin.IsMatch(strCode, m.Index + m.Length))
					nDepth++;
			}
			return nDepth;
		}

		struct Word
		{
			public string Text;
			public int Pos;
			public int Parens;
		}

		/// <summary>The words (identifiers, keywords) of a statement with their positions and parenthesis depth; literals,
		/// quoted and bracketed names and comments are skipped.</summary>
		static List<Word> Words(string s)
		{
			List<Word> words = new List<Word>();
			int nParens = 0, i = 0, n = s.Length;
			while (i < n)
			{
				char c = s[i];
				if (c == '\'' || c == '"' || c == '[')
				{
					char cEnd = c == '[' ? ']' : c;
					int j = i + 1;
					while (j < n && !(s[j] == cEnd && !(j + 1 < n && s[j + 1] == cEnd)))
						j += s[j] == cEnd ? 2 : 1;
					i = j + 1;
				}
				else if (c == '-' && i + 1 < n && s[i + 1] == '-')
				{
					int j = s.IndexOf('\n', i);
					i = j < 0 ? n : j;
				}
				else if (c == '/' && i + 1 < n && s[i + 1] == '*')
				{
					int j = s.IndexOf("*/", i + 2, StringComparison.Ordinal);
					i = j < 0 ? n : j + 2;
				}
				else if (c == '(') { nParens++; i++; }
				else if (c == ')') { nParens--; i++; }
				else if ((char.IsLetter(c) || c == '_') && (i == 0 || (!IsIdentChar(s[i - 1]) && s[i - 1] != '@' && s[i - 1] != '.' && s[i - 1] != '#')))
				{
					int j = i;
					while (j < n && IsIdentChar(s[j]))
						j++;
					words.Add(new Word { Text = s.Substring(i, j - i).ToUpperInvariant(), Pos = i, Parens = nParens });
					i = j;
				}
				else
					i++;
			}
			return words;
		}

		static readonly HashSet<string> s_statementStarts = new HashSet<string>
		{
			"BEGIN", "EXEC", "EXECUTE", "SELECT", "INSERT", "UPDATE", "DELETE", "CREATE", "ALTER", "DROP", "SET", "PRINT", "RAISERROR",
			"RETURN", "DECLARE", "USE", "IF", "GRANT", "REVOKE", "DENY", "TRUNCATE"
		};

		/// <summary>
		/// Parses IF condition statement [ELSE statement]: the condition runs up to the first statement keyword outside
		/// parentheses; a statement is a BEGIN ... END block or runs up to the ELSE of this IF. Returns false when the
		/// statement is no IF.
		/// </summary>
		public static bool ParseIf(string stmt, out string strCondition, out string strThen, out string strElse)
		{
			strCondition = strThen = strElse = null;
			List<Word> words = Words(stmt);
			if (words.Count < 2 || words[0].Text != "IF" || words[0].Pos != stmt.Length - stmt.TrimStart().Length)
				return false;
			int k = 1;
			while (k < words.Count && !(words[k].Parens == 0 && s_statementStarts.Contains(words[k].Text)))
				k++;
			if (k == words.Count)
				throw new StandInException(102, "Incorrect syntax near the end of the IF statement.");
			strCondition = stmt.Substring(words[0].Pos + 2, words[k].Pos - words[0].Pos - 2).Trim();
			int nDepth = 0, nElse = -1;
			for (int j = k; j < words.Count && nElse < 0; j++)
			{
				Word wd = words[j];
				if (wd.Parens != 0)
					continue;
				if (wd.Text == "CASE" || (wd.Text == "BEGIN" && !s_rxStatementBegin.IsMatch(stmt, wd.Pos + 5)))
					nDepth++;
				else if (wd.Text == "END" && nDepth > 0)
					nDepth--;
				else if (wd.Text == "ELSE" && nDepth == 0)
					nElse = j;
				else if (wd.Text == "IF" && j > k && nDepth == 0)
					break;	// a nested IF takes the ELSE that follows
			}
			// Without an ELSE, the whole rest of the statement becomes the THEN part. So in IF c
			// SELECT 1 SELECT 2 written without semicolons, both SELECTs are conditional here,
			// while SQL Server puts only the first statement under the IF.
			if (nElse < 0)
				strThen = stmt.Substring(words[k].Pos).Trim();
			else
			{
				strThen = stmt.Substring(words[k].Pos, words[nElse].Pos - words[k].Pos).Trim();
				strElse = stmt.Substring(words[nElse].Pos + 4).Trim();
			}
			return true;
		}

		static readonly Regex s_rxBlock = new Regex(@"^\s*BEGIN\b(?!\s*($|;|(TRAN|TRANSACTION|WORK|DISTRIBUTED|ISOLATION)\b))(?<body>.*)\bEND\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

		/// <summary>The statements of a BEGIN ... END block, or null when the statement is no block.</summary>
		public static string BlockBody(string stmt)
		{
			Match m = s_rxBlock.Match(stmt);
			return m.Success ? m.Groups["body"].Value : null;
		}

		static readonly Regex s_rxLogin = new Regex(@"^\s*(?<verb>CREATE|ALTER|DROP)\s+LOGIN\s+(?<name>\[(?:[^\]]|\]\])*\]|[^\s\[\]]+)(?<rest>.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

		/// <summary>
		/// CREATE LOGIN name {FROM WINDOWS | WITH PASSWORD = '..' [, DEFAULT_DATABASE = db] ...}, ALTER LOGIN name WITH
		/// PASSWORD = '..', DROP LOGIN name: as the system procedure that does the same (sp_addlogin, sp_grantlogin,
		/// sp_password, sp_droplogin) and its arguments. Returns false for other statements.
		/// </summary>
		public static bool ParseLogin(string stmt, out string strProc, out List<ProcArg> args)
		{
			strProc = null;
			args = null;
			Match m = s_rxLogin.Match(stmt);
			if (!m.Success)
				return false;
			string strName = m.Groups["name"].Value;
			if (strName.StartsWith("[", StringComparison.Ordinal))
				strName = strName.Substring(1, strName.Length - 2).Replace("]]", "]");
			string strRest = m.Groups["rest"].Value;
			Match mPwd = Regex.Match(strRest, @"\bPASSWORD\s*=\s*N?'((?:[^']|'')*)'", RegexOptions.IgnoreCase);
			Match mDb = Regex.Match(strRest, @"\bDEFAULT_DATABASE\s*=\s*\[?([^\s,\]]+)\]?", RegexOptions.IgnoreCase);
			args = new List<ProcArg> { new ProcArg { Name = "loginame", Value = strName } };
			switch (m.Groups["verb"].Value.ToUpperInvariant())
			{
				case "CREATE":
					if (Regex.IsMatch(strRest, @"^\s*FROM\s+WINDOWS\b", RegexOptions.IgnoreCase))
						strProc = "sp_grantlogin";
					else if (mPwd.Success)
					{
						strProc = "sp_addlogin";
						args.Add(new ProcArg { Name = "passwd", Value = mPwd.Groups[1].Value.Replace("''", "'") });
						if (mDb.Success)
							args.Add(new ProcArg { Name = "defdb", Value = mDb.Groups[1].Value });
					}
					break;
				case "ALTER":
					if (mPwd.Success)
					{
						strProc = "sp_password";
						args.Add(new ProcArg { Name = "new", Value = mPwd.Groups[1].Value.Replace("''", "'") });
					}
					break;
				default:
					strProc = "sp_droplogin";
					break;
			}
			// An ALTER LOGIN without PASSWORD (for example ENABLE, DISABLE or WITH NAME) and a
			// CREATE LOGIN FROM CERTIFICATE or ASYMMETRIC KEY reach this throw as error 102 in
			// this stub, while SQL Server accepts them.
			if (strProc == null)
				throw new StandInException(102, "Incorrect syntax near '" + strRest.Trim() + "'.");
			return true;
		}

		static readonly Regex s_rxAlterDatabase = new Regex(@"^\s*ALTER\s+DATABASE\s+\[?(?<db>[A-Za-z_][\w$#]*)\]?\s+SET\s+(?<opt>[A-Za-z_]\w*)(?:\s*=?\s*(?<val>(?!WITH\b)\w+))?(?:\s+WITH\s+\w+(?:\s+\w+)?)?\s*$", RegexOptions.IgnoreCase);

		/// <summary>
		/// ALTER DATABASE db SET option [value] [WITH termination]: as the system procedure that sets a database option
		/// (sp_dboption) and its arguments. Returns false for other statements.
		/// </summary>
		public static bool ParseAlterDatabase(string stmt, out string strProc, out List<ProcArg> args)
		{
			strProc = null;
			args = null;
			Match m = s_rxAlterDatabase.Match(stmt);
			if (!m.Success)
				return false;
			strProc = "sp_dboption";
			args = new List<ProcArg>
			{
				new ProcArg { Name = "dbname", Value = m.Groups["db"].Value },
				new ProcArg { Name = "optname", Value = m.Groups["opt"].Value },
				new ProcArg { Name = "optvalue", Value = m.Groups["val"].Success ? m.Groups["val"].Value : null }
			};
			return true;
		}

		/// <summary>Splits a batch at top-level semicolons and GO lines; returns the non-empty statements.</summary>
		public static List<string> Split(string sql)
		{
			List<string> list = new List<string>();
			StringBuilder sb = new StringBuilder();
			bool bHasCode = false;
			int nBlock = 0;
			foreach (Piece p in Scan(sql))
			{
				if (p.Kind == Kind.Code)
					nBlock = BlockDepth(p.Text, nBlock);
				if (p.Kind == Kind.Semicolon && nBlock > 0)
				{
					sb.Append(';');
					continue;
				}
				if (p.Kind == Kind.Semicolon || p.Kind == Kind.Go)
				{
					nBlock = 0;
					if (bHasCode)
						list.Add(sb.ToString().Trim());
					sb.Clear();
					bHasCode = false;
					continue;
				}
				if (p.Kind == Kind.Bracket)
					sb.Append('[').Append(p.Text).Append(']');
				else
					sb.Append(p.Text);
				if (p.Kind != Kind.Comment && p.Text.Trim().Length > 0)
					bHasCode = true;
			}
			if (bHasCode)
				list.Add(sb.ToString().Trim());
			return list;
		}

		/// <summary>
		/// Rewrites one statement for PostgreSQL. paramName maps a referenced @name (lower case, without @) to the Npgsql
		/// parameter name to use, or null to leave the text alone.
		/// </summary>
		public static string Rewrite(string stmt, Func<string, string> paramName)
		{
			StringBuilder sb = new StringBuilder();
			StringBuilder code = new StringBuilder();
			Action flush = () =>
			{
				string s = code.ToString();
				s = s_rxDbDbo.Replace(s, "$1.");
				s = s_rxDbDotDot.Replace(s, "$1.");
				s = s_rxDbo.Replace(s, "");
				s = s_rxFromColons.Replace(s, "");
				s = s_rxNationalType.Replace(s, "$1");
				s = s_rxCount.Replace(s, "count_int(");
				s = s_rxConvert.Replace(s, m => "fn_convert(NULL::" + m.Groups[1].Value
					+ (m.Groups[2].Success && !string.Equals(m.Groups[2].Value, "max", StringComparison.OrdinalIgnoreCase) ? "(" + m.Groups[2].Value + ")" : "") + ", ");
				s = s_rxSysUsers.Replace(s, m => "fn_sysusers(" + (m.Groups[1].Success ? "'" + m.Groups[1].Value.ToLowerInvariant() + "'" : "fn_currentdb()") + ")");
				s = s_rxParam.Replace(s, m =>
				{
					if (m.Value.StartsWith("@@", StringComparison.Ordinal))
						return m.Value;
					string strName = paramName(m.Value.Substring(1).ToLowerInvariant());
					return strName == null ? m.Value : "@" + strName;
				});
				sb.Append(s);
				code.Clear();
			};
			foreach (Piece p in Scan(stmt))
			{
				switch (p.Kind)
				{
					case Kind.Code:
						code.Append(p.Text);
						break;
					case Kind.Bracket:
						code.Append(s_rxPlainName.IsMatch(p.Text) ? p.Text : "\"" + p.Text.Replace("\"", "\"\"") + "\"");
						break;
					case Kind.Literal:
						// N'..' is a plain string in PostgreSQL
						if (code.Length > 0 && (code[code.Length - 1] == 'N' || code[code.Length - 1] == 'n')
							&& (code.Length == 1 || !IsIdentChar(code[code.Length - 2])))
							code.Length--;
						// a one-character class [c] of a LIKE pattern is PostgreSQL's escaped \c
						bool bLike = s_rxLikeEnd.IsMatch(code.ToString());
						flush();
						// Only a one-character class directly after LIKE is rewritten. A class
						// such as [a-c] stays in the pattern, and PostgreSQL's LIKE matches it as
						// literal characters, while SQL Server treats it as a range.
						sb.Append(bLike ? s_rxLikeClass.Replace(p.Text, @"\$1") : p.Text);
						break;
					case Kind.Comment:
						flush();
						break;
					default:
						flush();
						sb.Append(p.Text);
						break;
				}
			}
			flush();
			return sb.ToString().Trim();
		}

		/// <summary>
		/// These options are matched only so they can be skipped. SET ROWCOUNT, SET XACT_ABORT or
		/// SET DATEFORMAT therefore change nothing in later statements here, unlike SQL Server,
		/// where each one alters how the session's statements run.
		/// </summary>
		static readonly Regex s_rxSetOption = new Regex(@"^\s*SET\s+(NOCOUNT|ANSI_\w+|QUOTED_IDENTIFIER|ARITHABORT|CONCAT_NULL_YIELDS_NULL|XACT_ABORT|TEXTSIZE|DATEFORMAT|DATEFIRST|LANGUAGE|LOCK_TIMEOUT|DEADLOCK_PRIORITY|NUMERIC_ROUNDABORT|IMPLICIT_TRANSACTIONS|ROWCOUNT|NOEXEC|FMTONLY|NO_BROWSETABLE|STATISTICS\s+\w+|TRANSACTION\s+ISOLATION)\b", RegexOptions.IgnoreCase);
		static readonly Regex s_rxAlterDatabaseSet = new Regex(@"^\s*ALTER\s+DATABASE\s+\S+\s+SET\s", RegexOptions.IgnoreCase);
		static readonly Regex s_rxDropDatabase = new Regex(@"^\s*DROP\s+DATABASE\s+\[?([A-Za-z_][\w$#]*)\]?\s*$", RegexOptions.IgnoreCase);
		static readonly Regex s_rxUse = new Regex(@"^\s*USE\s+\[?([A-Za-z_][\w$#]*)\]?\s*$", RegexOptions.IgnoreCase);
		/// <summary>
		/// A bare BEGIN counts as a transaction start in this stub. In SQL Server a bare BEGIN
		/// opens a BEGIN ... END statement block.
		/// </summary>
		static readonly Regex s_rxBegin = new Regex(@"^\s*(BEGIN\s+TRAN(SACTION)?(\s+\w+)?|BEGIN(\s+WORK)?|START\s+TRANSACTION)\s*$", RegexOptions.IgnoreCase);
		static readonly Regex s_rxCommit = new Regex(@"^\s*(COMMIT|END)(\s+(TRAN|TRANSACTION|WORK))?(\s+\w+)?\s*$", RegexOptions.IgnoreCase);
		static readonly Regex s_rxRollback = new Regex(@"^\s*ROLLBACK(\s+(TRAN|TRANSACTION|WORK))?\s*$", RegexOptions.IgnoreCase);
		static readonly Regex s_rxDeclare = new Regex(@"^\s*DECLARE\s+@", RegexOptions.IgnoreCase);
		const string NamePart = @"(?:\[[^\]]+\]|""[^""]+""|[A-Za-z_#][\w$#]*)";
		static readonly Regex s_rxExec = new Regex(@"^\s*(?<exec>EXEC(?:UTE)?\s+)?(?:@(?<status>\w+)\s*=\s*)?(?<name>" + NamePart + @"(?:\s*\.\s*" + NamePart + @"?)*)(?<rest>(?:\s.*)?)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
		static readonly HashSet<string> s_keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"select", "insert", "update", "delete", "create", "alter", "drop", "with", "declare", "set", "truncate", "grant", "revoke",
			"comment", "do", "call", "begin", "commit", "rollback", "end", "values", "table", "explain", "analyze", "vacuum", "copy",
			"lock", "show", "reset", "prepare", "execute", "exec", "deallocate", "fetch", "close", "move", "savepoint", "release",
			"listen", "notify", "discard", "refresh", "reindex", "cluster", "checkpoint", "security", "import", "load", "merge",
			"print", "raiserror", "if", "while", "return", "use", "go", "start", "abort", "open", "save"
		};

		/// <summary>SET session options and ALTER DATABASE .. SET database options (PostgreSQL has neither): no-ops.</summary>
		public static bool IsIgnoredSet(string stmt) { return s_rxSetOption.IsMatch(stmt) || s_rxAlterDatabaseSet.IsMatch(stmt); }
		public static bool IsBeginTran(string stmt) { return s_rxBegin.IsMatch(stmt); }
		public static bool IsCommitTran(string stmt) { return s_rxCommit.IsMatch(stmt); }
		public static bool IsRollbackTran(string stmt) { return s_rxRollback.IsMatch(stmt); }

		/// <summary>The database of a DROP DATABASE statement, or null.</summary>
		public static string DropDatabase(string stmt)
		{
			Match m = s_rxDropDatabase.Match(stmt);
			return m.Success ? m.Groups[1].Value : null;
		}

		/// <summary>The database of a USE statement, or null.</summary>
		public static string UseDatabase(string stmt)
		{
			Match m = s_rxUse.Match(stmt);
			return m.Success ? m.Groups[1].Value : null;
		}

		/// <summary>Parses EXEC [@status =] name args; without EXEC only when the statement is the first of its batch.
		/// Returns false when the statement is no procedure call.</summary>
		public static bool ParseExec(string stmt, bool bFirst, out string strName, out string strStatusVar, out List<ProcArg> args)
		{
			strName = strStatusVar = null;
			args = null;
			Match m = s_rxExec.Match(stmt);
			if (!m.Success)
				return false;
			string strRest = m.Groups["rest"].Value.Trim();
			if (!m.Groups["exec"].Success)
			{
				if (!bFirst || s_keywords.Contains(m.Groups["name"].Value) || (strRest.Length > 0 && strRest[0] != '@'))
					return false;
			}
			strName = m.Groups["name"].Value;
			strStatusVar = m.Groups["status"].Success ? m.Groups["status"].Value.ToLowerInvariant() : null;
			args = new List<ProcArg>();
			int i = 0;
			while (i < strRest.Length)
			{
				ProcArg a = new ProcArg();
				SkipSpace(strRest, ref i);
				Match mName = Regex.Match(strRest.Substring(i), @"^@(\w+)\s*=\s*");
				if (mName.Success)
				{
					a.Name = mName.Groups[1].Value.ToLowerInvariant();
					i += mName.Length;
				}
				bool bDefault;
				a.Value = ReadValue(strRest, ref i, out a.VarName, out bDefault);
				SkipSpace(strRest, ref i);
				Match mOut = Regex.Match(strRest.Substring(i), @"^OUT(PUT)?\b", RegexOptions.IgnoreCase);
				if (mOut.Success)
				{
					a.IsOutput = true;
					i += mOut.Length;
					SkipSpace(strRest, ref i);
				}
				if (i < strRest.Length && strRest[i] != ',')
					throw new StandInException(102, "Incorrect syntax near '" + strRest.Substring(i) + "'.");
				i++;
				if (!bDefault)
					args.Add(a);
			}
			return true;
		}

		/// <summary>Parses DECLARE @a type [= value], ... into variables.</summary>
		public static List<SqlVariable> ParseDeclare(string stmt)
		{
			if (!s_rxDeclare.IsMatch(stmt))
				return null;
			List<SqlVariable> vars = new List<SqlVariable>();
			string s = Regex.Replace(stmt, @"^\s*DECLARE\s+", "", RegexOptions.IgnoreCase);
			int nDepth = 0, nStart = 0;
			for (int i = 0; i <= s.Length; i++)
			{
				char c = i < s.Length ? s[i] : ',';
				if (c == '(') nDepth++;
				else if (c == ')') nDepth--;
				else if (c == '\'')
				{
					i = s.IndexOf('\'', i + 1);
					if (i < 0) i = s.Length - 1;
				}
				else if (c == ',' && nDepth == 0)
				{
					string strDecl = s.Substring(nStart, i - nStart).Trim();
					nStart = i + 1;
					// The [^=]* part drops the declared type, so the value is kept exactly as
					// ReadValue read it. SQL Server converts it to the declared type, for example
					// storing 'abc' as 'ab' in a varchar(2).
					Match m = Regex.Match(strDecl, @"^@(\w+)[^=]*(=\s*(.*))?$", RegexOptions.Singleline);
					if (!m.Success)
						throw new StandInException(102, "Incorrect syntax near '" + strDecl + "'.");
					SqlVariable v = new SqlVariable { Name = m.Groups[1].Value.ToLowerInvariant() };
					if (m.Groups[3].Success)
					{
						int j = 0;
						string strVar;
						bool bDefault;
						v.Value = ReadValue(m.Groups[3].Value, ref j, out strVar, out bDefault);
					}
					vars.Add(v);
				}
			}
			return vars;
		}

		static void SkipSpace(string s, ref int i)
		{
			while (i < s.Length && char.IsWhiteSpace(s[i]))
				i++;
		}

		/// <summary>Reads a literal (number, string, 0x.., NULL, DEFAULT, bare word) or a @variable reference.</summary>
		static object ReadValue(string s, ref int i, out string strVar, out bool bDefault)
		{
			strVar = null;
			bDefault = false;
			SkipSpace(s, ref i);
			string strRest = s.Substring(i);
			Match m;
			if ((m = Regex.Match(strRest, @"^@(\w+)")).Success)
			{
				i += m.Length;
				strVar = m.Groups[1].Value.ToLowerInvariant();
				return null;
			}
			if ((m = Regex.Match(strRest, @"^N?'((?:[^']|'')*)'", RegexOptions.IgnoreCase)).Success)
			{
				i += m.Length;
				return m.Groups[1].Value.Replace("''", "'");
			}
			if ((m = Regex.Match(strRest, @"^0x([0-9A-Fa-f]*)")).Success)
			{
				i += m.Length;
				string strHex = m.Groups[1].Value;
				if (strHex.Length % 2 == 1)
					strHex = "0" + strHex;
				byte[] b = new byte[strHex.Length / 2];
				for (int k = 0; k < b.Length; k++)
					b[k] = byte.Parse(strHex.Substring(2 * k, 2), NumberStyles.HexNumber);
				return b;
			}
			if ((m = Regex.Match(strRest, @"^[-+]?\d+(\.\d*)?([eE][-+]?\d+)?")).Success)
			{
				i += m.Length;
				long n;
				if (long.TryParse(m.Value, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out n))
				{
					// An integer beyond the int range comes back as long in this stub. SQL Server
					// types such a constant as decimal (numeric), not bigint.
					if (n >= int.MinValue && n <= int.MaxValue)
						return (int)n;
					return n;
				}
				if (m.Groups[2].Success)
					return double.Parse(m.Value, CultureInfo.InvariantCulture);
				return decimal.Parse(m.Value, NumberStyles.Float, CultureInfo.InvariantCulture);
			}
			if ((m = Regex.Match(strRest, @"^[A-Za-z_][\w.]*")).Success)
			{
				i += m.Length;
				if (string.Equals(m.Value, "NULL", StringComparison.OrdinalIgnoreCase))
					return null;
				if (string.Equals(m.Value, "DEFAULT", StringComparison.OrdinalIgnoreCase))
				{
					bDefault = true;
					return null;
				}
				return m.Value;
			}
			throw new StandInException(102, "Incorrect syntax near '" + strRest + "'.");
		}
	}
}
