// Stands in for SQL Server: sql_variant values. A PostgreSQL json/jsonb result column carries a value with its own type
// (SQL Server functions such as DATABASEPROPERTYEX return sql_variant; system.sql returns them as jsonb): the stand-in sends
// it as a sql_variant whose base type follows the JSON value.
using System;
using System.Globalization;
using System.Text;

namespace SqlServer
{
	/// <summary>
	/// Reads the value a sql_variant column carries from its JSON text.
	/// </summary>
	internal static class SqlVariant
	{
		/// <summary>A JSON scalar as the sql_variant base value: null, bit (true/false), int, bigint or float (numbers),
		/// nvarchar (strings); objects and arrays stay their JSON text.</summary>
		public static object FromJson(string strJson)
		{
			string s = strJson.Trim();
			if (s == "null")
				return null;
			if (s == "true" || s == "false")
				return s == "true";
			if (s.StartsWith("\"", StringComparison.Ordinal))
				return Unescape(s);
			if (s.StartsWith("{", StringComparison.Ordinal) || s.StartsWith("[", StringComparison.Ordinal))
				return s;
			long n;
			if (long.TryParse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out n))
				return (n >= int.MinValue && n <= int.MaxValue) ? (object)(int)n : n;
			return double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		/// <summary>The text of a JSON string literal.</summary>
		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 1; i < s.Length - 1; i++)
			{
				char c = s[i];
				if (c != '\\')
				{
					sb.Append(c);
					continue;
				}
				c = s[++i];
				switch (c)
				{
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'u': sb.Append((char)int.Parse(s.Substring(i + 1, 4), NumberStyles.HexNumber)); i += 4; break;
					default: sb.Append(c); break;
				}
			}
			return sb.ToString();
		}
	}
}
