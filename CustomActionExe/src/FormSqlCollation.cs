using System;
using System.Data.SqlClient;

namespace CustomActionExe
{
    /// <summary>
    /// The collation dialog that a new installation shows: FormChooseSqlCollation with the
    /// case-insensitive SQL Server default preselected.
    /// </summary>
    public class FormSqlCollation : FormChooseSqlCollation
    {
        /// <summary>
        /// The collation preselected when the dialog opens.
        /// </summary>
        public const string DEFAULT_COLLATION = "SQL_Latin1_General_CP1_CI_AS";

        /// <summary>
        /// Lists the server's case-insensitive collations read through conn.
        /// </summary>
        public FormSqlCollation(SqlConnection conn) : base(conn, DEFAULT_COLLATION)
        {
        }
    }
}
