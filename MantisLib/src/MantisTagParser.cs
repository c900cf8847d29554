using System;
using System.Collections.Generic;
using System.Text;

namespace MantisLib
{
	/// <summary>
	/// Splits and joins item tag lists. Tags are separated by white space or commas; a tag in
	/// double quotes may hold spaces. Normalized tags are trimmed, lower case and unique.
	/// </summary>
	public sealed class MantisTagParser
	{
		private MantisTagParser() {}

		/// <summary>
		/// Splits strTags into normalized tags, in order of first appearance. Null gives an empty array.
		/// </summary>
		public static string[] ParseAndNormalize(string strTags)
		{
			List<string> lTags = new List<string>();
			if (strTags == null)
			{
				return lTags.ToArray();
			}

			StringBuilder sbCur = new StringBuilder();
			bool bInQuote = false;
			for (int i = 0; i <= strTags.Length; i++)
			{
				char ch = (i < strTags.Length) ? strTags[i] : ',';
				if (ch == '"')
				{
					bInQuote = !bInQuote;
				}
				else if (!bInQuote && (ch == ',' || char.IsWhiteSpace(ch)))
				{
					string strTag = sbCur.ToString().Trim().ToLowerInvariant();
					if (strTag.Length > 0 && !lTags.Contains(strTag))
					{
						lTags.Add(strTag);
					}
					sbCur.Length = 0;
				}
				else
				{
					sbCur.Append(ch);
				}
			}
			return lTags.ToArray();
		}

		/// <summary>
		/// Joins tags with spaces, quoting those holding white space or commas. Null gives "".
		/// </summary>
		public static string ConvertToString(string[] arTags)
		{
			StringBuilder sb = new StringBuilder();
			if (arTags != null)
			{
				foreach (string strTag in arTags)
				{
					if (string.IsNullOrEmpty(strTag))
					{
						continue;
					}
					if (sb.Length > 0)
					{
						sb.Append(' ');
					}
					if (strTag.IndexOf(',') >= 0 || strTag.IndexOf(' ') >= 0 || strTag.IndexOf('\t') >= 0)
					{
						sb.Append('"').Append(strTag.Replace("\"", string.Empty)).Append('"');
					}
					else
					{
						sb.Append(strTag);
					}
				}
			}
			return sb.ToString();
		}
	}
}
