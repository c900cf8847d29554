/*
 * Checks MantisKeywordParser with a connection object whose keyword delimiters are filled in by
 * hand, so no database is opened. GetKeywordSearchXml turns search text into kw elements carrying
 * wild, word, phrase and idx. Unquoted words each get their own phrase number; words inside
 * quotes, or split apart at a delimiter, share one phrase and count up idx.
 * ParseStringIntoXmlKeywords splits item text into kw elements tagged with the given area, and
 * throws with a resource message on HTML it cannot read.
 */
using System;
using System.Collections.Specialized;
using System.Data.SqlClient;
using MantisSQLService;
using Xunit;

/// <summary>
/// The keyword grammar of MantisKeywordParser: words, quoted phrases, wildcards and escapes in a
/// search, and the HTML errors when item text is split into keywords.
/// </summary>
public class MantisKeywordParserTests
{
	private static MantisSqlConn CreateConn()
	{
		// The delimiter table normally comes from spListKeywordDelimiters; 1 keeps the delimiter as a word.
		HybridDictionary hd = new HybridDictionary();
		// Value 0 drops the comma, so "caf&eacute;,x" splits into two words and no comma word
		// appears.
		hd[','] = 0;
		hd['*'] = 1;
		hd['?'] = 1;
		hd['\\'] = 1;
		hd['&'] = 1;
		MantisSqlConn conn = new MantisSqlConn(new SqlConnection(), 30, null);
		conn.KeywordDelimiters = hd;
		return conn;
	}

	[Fact]
	public void SearchWordsGetPhraseNumbersAndWildcardsBecomeLikePatterns()
	{
		// In "f?o*", ? becomes _ and * becomes %, the single and any-run LIKE wildcards, and wild
		// is set to 1. "bar" gets phrase 1 with idx back at 0.
		Assert.Equal("<ROOT><kw wild=\"1\" word=\"f_o%\" phrase=\"0\" idx=\"0\"/><kw wild=\"0\" word=\"bar\" phrase=\"1\" idx=\"0\"/></ROOT>",
			MantisKeywordParser.GetKeywordSearchXml(CreateConn(), "f?o* bar"));
	}

	[Fact]
	public void QuotedWordsShareOnePhrase()
	{
		// Quoted "big red" is phrase 0 with idx 0 and 1; the unquoted "dog" starts phrase 1.
		Assert.Equal("<ROOT><kw wild=\"0\" word=\"big\" phrase=\"0\" idx=\"0\"/><kw wild=\"0\" word=\"red\" phrase=\"0\" idx=\"1\"/><kw wild=\"0\" word=\"dog\" phrase=\"1\" idx=\"0\"/></ROOT>",
			MantisKeywordParser.GetKeywordSearchXml(CreateConn(), "\"big red\" dog"));
	}

	[Fact]
	public void EscapedStarIsALiteralWord()
	{
		// The backslash makes the star a plain word rather than a wildcard. Because * is a kept
		// delimiter, "a", "*" and "b" are three words of one phrase, idx 0 to 2.
		Assert.Equal("<ROOT><kw wild=\"0\" word=\"a\" phrase=\"0\" idx=\"0\"/><kw wild=\"0\" word=\"*\" phrase=\"0\" idx=\"1\"/><kw wild=\"0\" word=\"b\" phrase=\"0\" idx=\"2\"/></ROOT>",
			MantisKeywordParser.GetKeywordSearchXml(CreateConn(), "a\\*b"));
	}

	[Fact]
	public void RunOfStarsIsOneWildcard()
	{
		// Consecutive stars collapse into one %, giving "a%b".
		Assert.Equal("<ROOT><kw wild=\"1\" word=\"a%b\" phrase=\"0\" idx=\"0\"/></ROOT>",
			MantisKeywordParser.GetKeywordSearchXml(CreateConn(), "a****b"));
	}

	[Theory]
	[InlineData("a > b", "InvalidGreaterThan")]
	[InlineData("text <b", "DanglingHTMLTag")]
	[InlineData("x &amp", "DanglingHTMLEntity")]
	public void BadHtmlThrowsItsResourceMessage(string strHtml, string strKey)
	{
		MantisSqlConn conn = CreateConn();
		Exception e = Assert.ThrowsAny<Exception>(() => MantisKeywordParser.ParseStringIntoXmlKeywords(conn, conn.GetDbResource("XmlFmtKeyword"), 2, true, strHtml));
		// Checking the resource for emptiness stops the assertion from passing on two empty
		// strings.
		string strExpected = Resources.ErrorStrings.GetString(strKey);
		Assert.False(string.IsNullOrEmpty(strExpected));
		Assert.Equal(strExpected, e.Message);
	}

	[Fact]
	public void UnknownEntityIsNamedInTheError()
	{
		MantisSqlConn conn = CreateConn();
		Exception e = Assert.ThrowsAny<Exception>(() => MantisKeywordParser.ParseStringIntoXmlKeywords(conn, conn.GetDbResource("XmlFmtKeyword"), 2, true, "&bogus;"));
		Assert.Contains("&bogus;", e.Message);
	}

	[Fact]
	public void HtmlTagsAreSkippedAndEntityDelimitersKept()
	{
		MantisSqlConn conn = CreateConn();
		// The <b> and </b> tags are skipped. The & delimiter is kept as a word with its whole
		// entity, and XML escaping of the attribute turns "&amp;" into "&amp;amp;". Area 2 and
		// running idx come from the arguments.
		Assert.Equal("<kw word=\"bold\" area=\"2\" idx=\"0\"/><kw word=\"x\" area=\"2\" idx=\"1\"/><kw word=\"&amp;amp;\" area=\"2\" idx=\"2\"/><kw word=\"y\" area=\"2\" idx=\"3\"/>",
			MantisKeywordParser.ParseStringIntoXmlKeywords(conn, conn.GetDbResource("XmlFmtKeyword"), 2, true, "<b>bold</b>x&amp;y"));
	}

	[Fact]
	public void EntityInsideAWordStaysWithTheWord()
	{
		MantisSqlConn conn = CreateConn();
		// An entity with letters on both sides stays inside its word instead of splitting it at
		// the & delimiter.
		Assert.Equal("<kw word=\"caf&amp;eacute;\" area=\"2\" idx=\"0\"/><kw word=\"x\" area=\"2\" idx=\"1\"/>",
			MantisKeywordParser.ParseStringIntoXmlKeywords(conn, conn.GetDbResource("XmlFmtKeyword"), 2, true, "caf&eacute;,x"));
	}
}
