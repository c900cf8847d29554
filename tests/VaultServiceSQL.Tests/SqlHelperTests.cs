/*
 * Checks VaultSqlBase's parameter helpers and a VaultSqlConn made with no connection string, using
 * bare SqlCommand objects. No test here opens a connection.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using VaultLib;
using VaultServiceSQL;
using Xunit;

namespace VaultServiceSQL.Tests
{
	public class SqlHelperTests
	{
		[Fact]
		public void ParamHelpers_BindNullStringsAsEmpty_BoolsAsBits_AndOutputsAsTheRequestedType()
		{
			SqlCommand cmd = new SqlCommand();

			SqlParameter p = VaultSqlBase.AddParam(cmd, "@s", (string)null);
			// A null string is bound as the empty string with Size 0 rather than as DBNull, and
			// true is bound as the value 1 with type Bit.
			Assert.Equal("", p.Value);
			Assert.Equal(0, p.Size);
			Assert.Equal(1, VaultSqlBase.AddParam(cmd, "@b", true).Value);
			Assert.Equal(SqlDbType.Bit, cmd.Parameters["@b"].SqlDbType);

			SqlParameter o = VaultSqlBase.AddOutputParam(cmd, SqlDbType.BigInt, "@o");
			Assert.Equal(SqlDbType.BigInt, o.SqlDbType);
			Assert.Equal(ParameterDirection.Output, o.Direction);
			Assert.Equal(DBNull.Value, o.Value);
		}

		[Fact]
		public void DateParam_IsSentAsUniversalTime()
		{
			SqlCommand cmd = new SqlCommand();
			DateTime dtLocal = new DateTime(2024, 6, 1, 12, 0, 0, DateTimeKind.Local);

			// The local 12:00 passed with LocalKind comes back as the same instant converted to
			// UTC, with its Kind set to Utc.
			SqlParameter p = VaultSqlBase.AddParam(cmd, "@d", new VaultDateTime(dtLocal, VaultDateTime.LocalKind));

			Assert.Equal(SqlDbType.DateTime, p.SqlDbType);
			Assert.Equal(dtLocal.ToUniversalTime(), (DateTime)p.Value);
			Assert.Equal(DateTimeKind.Utc, ((DateTime)p.Value).Kind);
		}

		[Fact]
		public void Conn_WithoutTransaction_RefusesCommitAndRollback_AndBuildsPlainCommands()
		{
			VaultSqlConn conn = new VaultSqlConn(null, 30, null);

			// With no open connection, BeginTransaction returns false instead of throwing, and
			// commit and rollback then refuse as well.
			Assert.False(conn.BeginTransaction());
			Assert.False(conn.TransactionStarted);
			Assert.False(conn.CommitTransaction());
			Assert.False(conn.RollbackTransaction());

			// The resource name GetObjIDSortedShareHints resolves to the lowercase procedure name.
			// The command gets the connection's timeout of 30 and no transaction.
			SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("GetObjIDSortedShareHints"));
			Assert.Equal("spgetobjidsortedsharehints", cmd.CommandText);
			Assert.Equal(CommandType.StoredProcedure, cmd.CommandType);
			Assert.Equal(30, cmd.CommandTimeout);
			Assert.Null(cmd.Transaction);
		}
	}
}
