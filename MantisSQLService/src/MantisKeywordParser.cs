/*
 * Turns item, comment and tag text into XML keyword lists, and turns a user's search string into
 * an XML keyword-search document, with the root and per-entry formats fetched from the
 * connection's database resources. Both paths split text at the connection's keyword delimiters,
 * which GetKeywordDelimiters loads into a dictionary shared on the connection; a delimiter mapped
 * to 1 is kept as its own keyword and any other value drops it. Stored text goes through
 * ParseStringIntoXmlKeywords, which picks the plain-text or HTML splitter. Search text first
 * passes a quote-aware whitespace scan that groups words into phrases, then each word is split and
 * its lone '*' and '?' tokens become SQL LIKE wildcards.
 */
namespace MantisSQLService
{
	using System;
	using System.Text;
	using System.Web;
	using System.Collections;
	using System.Collections.Specialized;

	public sealed class MantisKeywordParser
	{
		/// <summary>
		/// Private so that no instance can be created outside the class; every member is static.
		/// </summary>
		private MantisKeywordParser()
		{
		}

		/// <summary>
		/// Fills the connection's shared delimiter dictionary on first use and returns it; locking
		/// on that dictionary keeps concurrent callers from loading it twice. If
		/// ListKeywordDelimiters throws, the error is swallowed and the dictionary stays empty, so
		/// the next call tries again and plain text meanwhile comes back as a single keyword.
		/// </summary>
		private static HybridDictionary GetKeywordDelimiters( MantisSqlConn conn )
		{
			lock( conn.KeywordDelimiters )
			{
				if( conn.KeywordDelimiters.Count == 0 )
				{
					HybridDictionary hd = conn.KeywordDelimiters;

					try
					{
						MantisSQLService.ListKeywordDelimiters( conn, ref hd );
					}
					catch
					{
					}
				}
			}

			return conn.KeywordDelimiters;
		}

		/// <summary>
		/// Brackets the LIKE metacharacters so they match literally, e.g. "5%_[" becomes
		/// "5[%][_][[]". '[' is replaced first because doing it later would re-escape the brackets
		/// just added around '%' and '_'.
		/// </summary>
		private static string EscapeForLikeWildcard( string str )
		{
			return str.Replace( "[", "[[]" ).Replace( "%", "[%]" ).Replace( "_", "[_]" );
		}

		/// <summary>
		/// Span of one whitespace-separated token inside the search string: Start and Length index
		/// strKeywords, Phrase groups tokens that belong together, and PhraseChar is the quote that
		/// opened the phrase or a space when unquoted.
		/// </summary>
		private class KeywordInfo
		{
			public int Start = 0;
			public int Length = 0;
			public int Phrase = 0;
			public char PhraseChar = ' ';

			public KeywordInfo( int nPhrase, char chPhraseChar )
			{
				this.Phrase = nPhrase;
				this.PhraseChar = chPhraseChar;
			}
		}

		/// <summary>
		/// One output search term; UsesWildcard marks a Word holding the placeholders "\r" (for
		/// '*') and "\t" (for '?'), which GetKeywordSearchXml later turns into '%' and '_'.
		/// </summary>
		private class KeywordPhraseWord
		{
			public string Word;
			public bool UsesWildcard;

			public KeywordPhraseWord( string strWord, bool bUsesWildcard )
			{
				this.Word = strWord;
				this.UsesWildcard = bUsesWildcard;
			}

			public KeywordPhraseWord( char chWord, bool bUsesWildcard )
			{
				this.Word = chWord.ToString();
				this.UsesWildcard = bUsesWildcard;
			}
		}

		/// <summary>
		/// Ordered words of one phrase; its position in the result list, not Phrase, becomes the
		/// phrase index written to the XML, so written indexes run from 0 without gaps.
		/// </summary>
		private class KeywordPhrase
		{
			public int Phrase = 0;
			public ArrayList Words = new ArrayList();

			public KeywordPhrase( int nPhrase )
			{
				this.Phrase = nPhrase;
			}
		}

		/// <summary>
		/// Builds the search XML in two passes: a character scan records whitespace-separated spans
		/// and phrase numbers, honouring unescaped quotes, then each span is split at delimiters
		/// and its wildcard tokens are merged into neighbouring words. A null or empty input
		/// returns an empty string without touching the connection.
		/// </summary>
		public static string GetKeywordSearchXml( MantisSqlConn conn, string strKeywords )
		{
			string strResult = string.Empty;

			if( strKeywords != null && strKeywords.Length > 0 )
			{
				string strNew, strOld;

				// Collapses runs of '*' to one, e.g. "a***b" goes to "a**b" then "a*b"; each
				// escaped "\*" is parked as "\r" first so it survives, and the loop repeats until
				// a pass changes nothing.
				if( strKeywords.IndexOf( "**" ) >= 0 )
				{
					strNew = strKeywords.Replace( @"\*", "\r" );

					for
					(
						strOld = string.Empty;
						strNew.CompareTo( strOld ) != 0;
						strOld = strNew, strNew = strNew.Replace
						(
							"**",
							"*"
						)
					)
					{
					}

					strKeywords = strNew.Replace( "\r", @"\*" );
				}

				// chPhrase holds the open quote character, or a space when no quoted phrase is
				// open; nPhrase only advances outside quotes, so every token of a quoted phrase
				// shares one number.
				char chCur = ' ';
				char chPrev = ' ';
				char chPhrase = ' ';
				int i = 0;
				int nPhrase = 1;
				ArrayList alKeywords = new ArrayList();
				KeywordInfo ki = new KeywordInfo( nPhrase, chPhrase );

				for( i = 0; i < strKeywords.Length; i++ )
				{
					chCur = strKeywords[i];

					if( char.IsWhiteSpace( chCur ) == false )
					{
						if( ki.Length > 0 )
						{
							// An unescaped quote matching the open one inside a token closes the
							// phrase: the span keeps the closing quote, is stored, and a fresh
							// span starts after it. E.g. in foo "bar baz" qux, foo is phrase 1,
							// "bar and baz" are phrase 2 and qux is phrase 3.
							if( chPrev != '\\' && chCur == chPhrase )
							{
								ki.Phrase = nPhrase;
								ki.Length++;
								alKeywords.Add( ki );
								
								chPhrase = ' ';
								ki = new KeywordInfo( ++nPhrase, chPhrase );
								ki.Start = i + 1; // Start after current phrase char.
								
								continue;
							}
						}
						else
						{
							// A quote opens a phrase only as the first character of a token and
							// only when no backslash precedes it.
							if( chPrev != '\\' )
							{
								if( chCur == '\'' ||
									chCur == '"' )
								{
									ki.PhraseChar = chPhrase = chCur; // (') | (").
								}
							}
						}
						
						ki.Length++;
					}
					else
					{
						// Whitespace ends the current span; leading or repeated whitespace only
						// moves Start, since a span of length zero is not stored here.
						if( ki.Length > 0 )
						{
							alKeywords.Add( ki );

							// Keywords in quotes are treated as one Phrase.
							if( chPhrase == ' ' ) nPhrase++;
							
							ki = new KeywordInfo( nPhrase, chPhrase );
						}

						ki.Start = i + 1;
						ki.Length = 0;
					}

					chPrev = chCur;
				}

				// An unquoted final token loses one trailing unescaped quote, e.g. abc" is kept as
				// abc, while abc\" keeps its quote.
				if( ki.Length > 0 )
				{
					if( ki.PhraseChar == ' ' )
					{
						if( strKeywords[strKeywords.Length - 1] == '\'' ||
							strKeywords[strKeywords.Length - 1] == '"' )
						{
							if( strKeywords.Length >= 2 )
							{
								if( strKeywords[strKeywords.Length - 2] != '\\' ) ki.Length--;
							}
						}
					}

					alKeywords.Add( ki );
				}

				HybridDictionary hdDelimiters = GetKeywordDelimiters( conn );
				int nCurPhrase = -1;
				int n = 0;
				StringCollection sc = null;
				bool bEscaped = false;
				ArrayList alResult = new ArrayList();
				KeywordPhrase kp = null;
				KeywordPhraseWord kpw = null;
				KeywordPhraseWord kpwPrevious = null;

				for( i = 0; i < alKeywords.Count; i++ )
				{
					ki = (KeywordInfo)alKeywords[i];

					// Ignore empty phrases that are utilizing quotes.
					if( ki.PhraseChar == ' ' || ki.Length > 0 )
					{
						// A change of phrase number flushes the phrase being built; a phrase that
						// ended up with no words is dropped.
						if( ki.Phrase != nCurPhrase )
						{
							if( kp != null && kp.Words.Count > 0 ) alResult.Add( kp );

							nCurPhrase = ki.Phrase;
							kp = new KeywordPhrase( ki.Phrase );
						}

						strOld = strKeywords.Substring( ki.Start, ki.Length ).Trim();
						
						// Current keyword is not empty.
						if( strOld.Length > 0 )
						{
							// In a quoted phrase the opening quote is stripped from its first
							// word, and the closing quote only from the phrase's last span,
							// recognised by the next span having another phrase number or there
							// being no next span.
							if( ki.PhraseChar == '\'' ||
								ki.PhraseChar == '"' )
							{
								if( kp.Words.Count == 0 )
								{
									// Strip double beginning quotes.
									if( strOld[0] == ki.PhraseChar ) strOld = strOld.Substring( 1 );
								}

								n = i + 1;

								// Strip double trailing quotes.
								if( strOld.Length > 0 && strOld.Substring( strOld.Length - 1 )[0] == ki.PhraseChar )
								{
									if( n == alKeywords.Count || ( n < alKeywords.Count && ((KeywordInfo)alKeywords[n]).Phrase != nCurPhrase ) )
									{
										strOld = strOld.Substring( 0, strOld.Length - 1 );
									}
								}
							}

							bEscaped = false;
							string strCurWord = null;
							string strWildcard = string.Empty;

							// Splits the word at delimiters; a '*' or '?' is only treated as a
							// wildcard when it arrives as a one-character token.
							sc = ParsePlainTextIntoXmlKeywords( strOld, hdDelimiters );
							
							for( n = 0; n < sc.Count; n++ )
							{
								kpwPrevious = kpw = null;
								strCurWord = sc[n];

								if( strCurWord != null && strCurWord.Length > 0 )
								{
									// Unescaped lone '*' and '?' are not emitted but queued in
									// strWildcard as "\r" and "\t"; a backslash followed by a lone
									// '*', '?' or quote is dropped and sets bEscaped, so the next
									// token is taken literally.
									if( strCurWord.Length == 1 && bEscaped == false )
									{
										chCur = strCurWord[0];

										if( chCur == '*' )
										{
											strWildcard += "\r";
											continue;
										}
										else if( chCur == '?' )
										{
											strWildcard += "\t";
											continue;
										}
										else if( chCur == '\\' )
										{
											int nNext = n + 1;

											if( nNext < sc.Count )
											{
												if( sc[nNext].Length == 1 )
												{
													if( sc[nNext][0] == '*' ||
														sc[nNext][0] == '?' ||
														sc[nNext][0] == '\'' ||
														sc[nNext][0] == '"' )
													{
														// Escape character is always the start of an Escape sequence.
														// Not to be confused with the delimiter we explicitly escape!!! :)
														bEscaped = true;
														continue;
													}
												}
											}
										}
									}

									// A queued wildcard attaches to a neighbouring word unless
									// that side is a lone delimiter character: tokens foo, *, bar
									// give foo\rbar, while with ',' as a kept delimiter the tokens
									// foo, *, ',' give foo\r followed by a separate ','. Where no
									// word can take it, the wildcard becomes its own word.
									if( strWildcard.Length == 0 )
									{
										kpw = new KeywordPhraseWord( strCurWord, false );
									}
									else
									{
										if( kp.Words.Count > 0 ) kpwPrevious = (KeywordPhraseWord)kp.Words[kp.Words.Count - 1];

										// Consolidate and append adjacent wildcards to previous word.
										if( kpwPrevious != null )
										{
											if( kpwPrevious.Word.Length > 1 || hdDelimiters.Contains( kpwPrevious.Word[0] ) == false )
											{
												if( strCurWord.Length > 1 || hdDelimiters.Contains( strCurWord[0] ) == false )
												{
													kpwPrevious.Word += strWildcard + strCurWord;
													kpwPrevious.UsesWildcard = true;
												}
												else
												{
													kpwPrevious.Word += strWildcard;
													kpwPrevious.UsesWildcard = true;
													kpw = new KeywordPhraseWord( strCurWord, false );
												}
											}
											else
											{
												if( strCurWord.Length > 1 || hdDelimiters.Contains( strCurWord[0] ) == false )
												{
													kpw = new KeywordPhraseWord( strWildcard + strCurWord, true );
												}
												else
												{
													kpw = new KeywordPhraseWord( strWildcard, true );
													kp.Words.Add( kpw );
													kpw = new KeywordPhraseWord( strCurWord, false );
												}
											}
										}
										else
										{
											if( strCurWord.Length > 1 || hdDelimiters.Contains( strCurWord[0] ) == false )
											{
												kpw = new KeywordPhraseWord( strWildcard + strCurWord, true );
											}
											else
											{
												kpw = new KeywordPhraseWord( strWildcard, true );
												kp.Words.Add( kpw );
												kpw = new KeywordPhraseWord( strCurWord, false );
											}
										}

										strWildcard = string.Empty;
									}

									if( kpw != null ) kp.Words.Add( kpw );

									bEscaped = false;
								}
							}

							// A wildcard still queued at the end of the span goes onto the last
							// word unless that word is a lone delimiter; otherwise it stands alone
							// as its own word.
							if( strWildcard.Length > 0 && kp.Words.Count > 0 )
							{
								kpwPrevious = (KeywordPhraseWord)kp.Words[kp.Words.Count - 1];

								if( kpwPrevious.Word.Length > 1 || hdDelimiters.Contains( kpwPrevious.Word[0] ) == false )
								{
									kpwPrevious.Word += strWildcard;
									kpwPrevious.UsesWildcard = true;
								}
								else
								{
									kpw = new KeywordPhraseWord( strWildcard, true );
									kp.Words.Add( kpw );
								}
							}
							else if( strWildcard.Length > 0 )
							{
								kpw = new KeywordPhraseWord( strWildcard, true );
								kp.Words.Add( kpw );
							}

							sc.Clear();
						}
					}
				}

				// Flushes the final phrase, which the loop above only adds when a new phrase
				// starts.
				if( kp != null && kp.Words.Count > 0 ) alResult.Add( kp );
				
				string strXmlOpen = conn.GetDbResource( "XmlRootOpen" );
				string strXmlClose = conn.GetDbResource( "XmlRootClose" );
				string strXmlFmt = conn.GetDbResource( "XmlFmtKeywordSearch" );
				StringBuilder sb = new StringBuilder();
				sb.Append( strXmlOpen );
				
				for( i = 0; i < alResult.Count; i++ )
				{
					kp = (KeywordPhrase)alResult[i];

					for( n = 0; n < kp.Words.Count; n++ )
					{
						kpw = (KeywordPhraseWord)kp.Words[n];

						// A word that is just the '*' placeholder would match anything, so it is
						// not written.
						if( kpw.UsesWildcard == false || kpw.Word != "\r" )
						{
							// Literal LIKE metacharacters are bracketed before the placeholders
							// become '%' and '_', so only the wildcards stay active, e.g. the word
							// 50%\r becomes 50[%]%.
							if( kpw.UsesWildcard ) kpw.Word = EscapeForLikeWildcard( kpw.Word ).Replace( "\t", "_" ).Replace( "\r", "%" );

							// Format arguments are the wildcard flag passed through
							// BitAndIntConverter.ConvertToInt, the HTML-encoded word, the phrase
							// index i and the word's index n within its phrase.
							sb.AppendFormat
							(
								strXmlFmt,
								BitAndIntConverter.ConvertToInt( kpw.UsesWildcard ),
								HttpUtility.HtmlEncode( kpw.Word ),
								i,
								n
							);
						}
					}
				}
				

				sb.Append( strXmlClose );

				strResult = sb.ToString();
			}
			
			return strResult;
		}

		/// <summary>
		/// Cuts plain text at every delimiter character, returning the non-empty runs between them
		/// and, for delimiters mapped to 1, the delimiter itself. E.g. with ',' mapped to 1 and ' '
		/// to another value, "a, b" yields "a", ",", "b". Null or empty text yields an empty
		/// collection.
		/// </summary>
		private static StringCollection ParsePlainTextIntoXmlKeywords( string str, HybridDictionary hdDelimiters )
		{
			StringCollection sc = new StringCollection();

			if( str != null && str.Length > 0 )
			{
				// Find CSV delimiters.
				// Separate at delimiters.

				int i = 0;
				int nTextStart = 0;

				ArrayList alFoundDelimiters = new ArrayList();

				for( i = 0; i < str.Length; i++ )
				{
					char chDelimiter = str[i];

					// The cast below needs every dictionary value to be a boxed int.
					if( hdDelimiters.Contains( chDelimiter ) )
					{
						// Skips the empty run between adjacent delimiters or before a leading
						// delimiter.
						if( i != nTextStart )
						{
							alFoundDelimiters.Add( new int[2]{ nTextStart, i - nTextStart } );
						}

						if( (int)hdDelimiters[chDelimiter] == 1 )
						{
							alFoundDelimiters.Add( new int[2]{ i, 1 } );
						}

						nTextStart = i + 1;
					}
				}

				if( str.Length > nTextStart )
				{
					alFoundDelimiters.Add( new int[2]{ nTextStart, str.Length - nTextStart } );
				}

				int[] narrCurDelimiter = null;

				for( i = 0; i < alFoundDelimiters.Count; i++ )
				{
					narrCurDelimiter = (int[])alFoundDelimiters[i];

					sc.Add( str.Substring( narrCurDelimiter[0], narrCurDelimiter[1] ) );
				}
			}

			return sc;
		}

		/// <summary>
		/// Same split as the plain-text version, but markup between '&lt;' and '&gt;' is skipped,
		/// and each entity is decoded only to test it against the delimiters; returned keywords are
		/// raw substrings, so a non-delimiter entity stays encoded inside its word. Throws when an
		/// entity decodes to anything but one character, on a '&gt;' outside a tag, or when the
		/// text ends inside a tag or entity.
		/// </summary>
		private static StringCollection ParseHtmlIntoXmlKeywords( string str, HybridDictionary hdDelimiters )
		{
			StringCollection sc = new StringCollection();

			if( str != null && str.Length > 0 )
			{
				// Ignore all HTML tags, but do not remove them, since they are recorded with the field.
				// If an HTML entity is found, decode it and use value in next step.
				// Keep in mind the length could be smaller than the field length due to entities, unless potentially vise versa.
				// Find CSV delimiters outside of HTML tags.

				StringBuilder sb = null;
				char chCur;
				int nTextStart = 0;
				int i = 0;
				int nHtmlEntityLen = 0;
				int nExtra = 0;
				ArrayList alFoundDelimiters = new ArrayList();
				bool bInHtmlTag = false, bInHtmlEntity = false;

				for( i = 0; i < str.Length; i++ )
				{
					chCur = str[i];

					// Check for dangling HTML tags and HTML entities. (You can't have a '<' inside a tag, etc.)
					// Scan to the start of the next tag or entity.
					if( bInHtmlTag )
					{
						if( chCur == '>' )
						{
							bInHtmlTag = false;
							nTextStart = i + 1;
						}

						continue;
					}
					else if( bInHtmlEntity )
					{
						// Entity characters are collected up to ';', and the decoded character
						// then falls through to the delimiter test below in place of chCur.
						sb.Append( chCur );

						nHtmlEntityLen++;

						if( chCur == ';' )
						{
							bInHtmlEntity = false;
							// nExtra makes up for the entity's last character being index i, e.g.
							// "&amp;" at 3..7 gives a delimiter start of 8-5+1 = 4... taken as i -
							// length + 1 = 3, its first character.
							nExtra = 1;

							string strDecoded = HttpUtility.HtmlDecode( sb.ToString() );

							if( strDecoded.Length == 1 )
							{
								chCur = strDecoded[0];
							}
							else
							{
								throw new Exception( string.Format( Resources.ErrorStrings.GetString( "InvalidHTMLEntity" ), strDecoded ) );
							}
							
							sb = null;

							// Parse the decoded character normally.
						}
						else
						{
							continue;
						}
					}
					else
					{
						// A tag start ends the current word.
						if( chCur == '<' )
						{
							if( i != nTextStart )
							{
								alFoundDelimiters.Add( new int[2]{ nTextStart, i - nTextStart } );
							}

							bInHtmlTag = true;

							continue;
						}
						else if( chCur == '&' )
						{
							bInHtmlEntity = true;

							nHtmlEntityLen++;

							sb = new StringBuilder( "&" );

							continue;
						}
						else if( chCur == '>' )
						{
							throw new Exception( Resources.ErrorStrings.GetString( "InvalidGreaterThan" ) );
						}
					}

					// Parse delimiters.
					if( hdDelimiters.Contains( chCur ) )
					{
						// For a decoded entity the word before it ends at the entity's first
						// character, e.g. x&amp;y with '&' as a delimiter has i at 5 and an entity
						// length of 5, giving the run "x" of length 5 - 0 - 5 + 1 = 1.
						if( i - nHtmlEntityLen + nExtra != nTextStart )
						{
							alFoundDelimiters.Add( new int[2]{ nTextStart, i - nTextStart - nHtmlEntityLen + nExtra } );
						}

						if( (int)hdDelimiters[chCur] == 1 )
						{
							// A kept entity delimiter spans the whole entity text, e.g. "&amp;"
							// stays five characters long.
							alFoundDelimiters.Add( new int[2]{ i - nHtmlEntityLen + nExtra, ( nExtra == 0 ? 1 : nHtmlEntityLen ) } );
						}

						nTextStart = i + 1;
					}

					// Entity counters reset after every parsed character, so a non-delimiter
					// entity remains part of the word's raw text.
					nHtmlEntityLen = nExtra = 0;
				}

				if( bInHtmlEntity )
				{
					throw new Exception( Resources.ErrorStrings.GetString( "DanglingHTMLEntity" ) );
				}

				if( bInHtmlTag )
				{
					throw new Exception( Resources.ErrorStrings.GetString( "DanglingHTMLTag" ) );
				}

				if( str.Length > nTextStart )
				{
					alFoundDelimiters.Add( new int[2]{ nTextStart, str.Length - nTextStart } );
				}

				int[] narrCurDelimiter = null;

				for( i = 0; i < alFoundDelimiters.Count; i++ )
				{
					narrCurDelimiter = (int[])alFoundDelimiters[i];

					sc.Add( str.Substring( narrCurDelimiter[0], narrCurDelimiter[1] ) );
				}
			}

			return sc;
		}

		/// <summary>
		/// Splits one field with the plain-text or HTML splitter and writes one entry per keyword:
		/// the HTML-encoded keyword cut to its first 256 characters, the area number and the
		/// keyword's position, which counts kept delimiters too. No root element is added; callers
		/// wrap the result.
		/// </summary>
		public static string ParseStringIntoXmlKeywords( MantisSqlConn conn, string strXmlFmt, int nKeywordArea, bool bHtml, string str )
		{
			HybridDictionary hdDelimiters = GetKeywordDelimiters( conn );
			StringBuilder sb = new StringBuilder();
			StringCollection sc = null;

			if( bHtml == false )
			{
				sc = ParsePlainTextIntoXmlKeywords( str, hdDelimiters );
			}
			else
			{
				sc = ParseHtmlIntoXmlKeywords( str, hdDelimiters );
			}

			string str2 = null;
			
			for( int i = 0; i < sc.Count; i++ )
			{
				if( sc[i].Length <= 256 )
				{
					str2 = sc[i];
				}
				else
				{
					// Truncate the keyword to 256 characters.
					str2 = sc[i].Substring( 0, 256 );
				}
				
				sb.AppendFormat
				(
					strXmlFmt,
					HttpUtility.HtmlEncode( str2 ),
					nKeywordArea,
					i
				);
			}
			
			sc.Clear();

			return sb.ToString();
		}

		/// <summary>
		/// Wraps description keywords (area 1, always parsed as plain text) and details keywords
		/// (area 2, parsed as HTML when bHtml is set) in one root element.
		/// </summary>
		public static string ParseItemIntoXmlKeywords( MantisSqlConn conn, string description, string details, bool bHtml )
		{
			string strXmlOpen = conn.GetDbResource( "XmlRootOpen" );
			string strXmlClose = conn.GetDbResource( "XmlRootClose" );
			string strXmlFmt = conn.GetDbResource( "XmlFmtKeyword" );

			return string.Concat
			(
				strXmlOpen,
				ParseStringIntoXmlKeywords( conn, strXmlFmt, 1, false, description ),
				ParseStringIntoXmlKeywords( conn, strXmlFmt, 2, bHtml, details ),
				strXmlClose
			);
		}

		/// <summary>
		/// Comment counterpart of ParseItemIntoXmlKeywords, with the subject as area 4 and the
		/// content as area 8.
		/// </summary>
		public static string ParseCommentIntoXmlKeywords( MantisSqlConn conn, string subject, string content, bool bHtml )
		{
			string strXmlOpen = conn.GetDbResource( "XmlRootOpen" );
			string strXmlClose = conn.GetDbResource( "XmlRootClose" );
			string strXmlFmt = conn.GetDbResource( "XmlFmtKeyword" );

			return string.Concat
			(
				strXmlOpen,
				ParseStringIntoXmlKeywords( conn, strXmlFmt, 4, false, subject ),
				ParseStringIntoXmlKeywords( conn, strXmlFmt, 8, bHtml, content ),
				strXmlClose
			);
		}

		/// <summary>
		/// These overloads only forward an item's or a comment's fields and Html flag.
		/// </summary>
		public static string ParseIntoXmlKeywords( MantisSqlConn conn, MantisLib.MantisItem mi )
		{
			return ParseItemIntoXmlKeywords( conn, mi.Description, mi.Details, mi.Html );
		}

		public static string ParseIntoXmlKeywords( MantisSqlConn conn, MantisLib.MantisItemComment mic )
		{
			return ParseCommentIntoXmlKeywords( conn, mic.Subject, mic.Content, mic.Html );
		}

		/// <summary>
		/// A null or empty tag array gives an empty string rather than an empty root element.
		/// </summary>
		public static string ParseTagsIntoXmlKeywords( MantisSqlConn conn, string[] tags )
		{
			string strResult = string.Empty;

			if( tags != null && tags.Length > 0 )
			{
				string strXmlOpen = conn.GetDbResource( "XmlRootOpen" );
				string strXmlClose = conn.GetDbResource( "XmlRootClose" );
				string strXmlFmt = conn.GetDbResource( "XmlFmtItemTags" );

				strResult = string.Concat
				(
					strXmlOpen,
					ParseTagStringsIntoXmlKeywords( conn, strXmlFmt, tags ),
					strXmlClose
				);
			}

			return strResult;
		}

		/// <summary>
		/// Each tag becomes one entry as a whole, not split at delimiters, cut to 256 characters
		/// and HTML-encoded, with its array index as the second format argument.
		/// </summary>
		public static string ParseTagStringsIntoXmlKeywords( MantisSqlConn conn, string strXmlFmt, string[] tags )
		{
			StringBuilder sb = new StringBuilder();
			
			for( int i = 0; i < tags.Length; i++ )
			{
				string strTag = string.Empty;
				string strCurTag = tags[i];

				if( strCurTag.Length <= 256 )
				{
					strTag = strCurTag;
				}
				else
				{
					// Truncate the keyword to 256 characters.
					strTag = strCurTag.Substring( 0, 256 );
				}

				sb.AppendFormat
				(
					strXmlFmt,
					HttpUtility.HtmlEncode( strTag ),
					i
				);
			}

			return sb.ToString();
		}
	}
}
