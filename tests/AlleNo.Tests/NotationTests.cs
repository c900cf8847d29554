/*
 * Checks how Helpers.ParseNotation turns item references and web links into match records or
 * anchors, depending on its two flags, and how the URL and error-message helpers build their
 * strings. Each test calls one static helper and compares the result, so the tests share no state.
 */
using System.Collections.Generic;
using AlleNo;
using Xunit;

namespace AlleNo.Tests
{
	/// <summary>
	/// Helpers.ParseNotation: item references ("bug 12", "item:34") and web links in item text.
	/// </summary>
	public class NotationTests
	{
		[Fact]
		public void ItemReferencesBecomeMatchesWithTheTextBetweenThem()
		{
			List<Helpers.NotationMatches> matches;
			// With both flags false the text comes back unchanged and each reference is reported
			// as a match. Substring holds the text since the previous match, so "See " comes
			// before bug 12 at index 4, and " and " sits between the two references.
			string strOut = Helpers.ParseNotation("See bug 12 and Item:34 too", out matches, false, false);

			Assert.Equal("See bug 12 and Item:34 too", strOut);
			Assert.Equal(2, matches.Count);
			Assert.Equal(12, matches[0].ItemID);
			Assert.Equal(4, matches[0].Index);
			Assert.Equal("bug 12", matches[0].LinkText);
			Assert.Equal("See ", matches[0].Substring);
			Assert.Equal("ShowItem.aspx?pid=0&itemid=12&new=true", matches[0].URL);
			Assert.Equal(34, matches[1].ItemID);
			Assert.Equal(" and ", matches[1].Substring);
		}

		[Fact]
		public void LinksOnlyReplacesReferencesWithAnchorsAndReturnsNoMatches()
		{
			List<Helpers.NotationMatches> matches;
			// The third argument true puts the anchors into the returned text instead, so no
			// matches are reported, and the anchor URL has no &new=true suffix.
			string strOut = Helpers.ParseNotation("fixed by bug 7", out matches, true, false);

			Assert.Empty(matches);
			Assert.Equal("fixed by <a href=ShowItem.aspx?pid=0&itemid=7>bug 7</a>", strOut);
		}

		[Fact]
		public void WordsThatOnlyEndInItemAreNoReference()
		{
			List<Helpers.NotationMatches> matches;
			// The keyword appears only as the end of a longer word ("debug", "lineitem"), so
			// neither counts as a reference.
			Helpers.ParseNotation("debug 5 and lineitem 6", out matches, false, false);

			Assert.Empty(matches);
		}

		[Theory]
		[InlineData("Read http://example.org/a?b=1.", "Read <a href=\"http://example.org/a?b=1\" target=\"_blank\">http://example.org/a?b=1</a>.")]
		[InlineData("(see https://example.org/x&gt;", "(see <a href=\"https://example.org/x\" target=\"_blank\">https://example.org/x</a>&gt;")]
		public void WebLinksInPlainTextBecomeAnchorsWithoutTrailingPunctuation(string strIn, string strExpected)
		{
			List<Helpers.NotationMatches> matches;
			Assert.Equal(strExpected, Helpers.ParseNotation(strIn, out matches, false, false));
		}

		[Fact]
		public void WebLinksInHtmlTextAreLeftAlone()
		{
			List<Helpers.NotationMatches> matches;
			string strIn = "<a href=\"http://example.org/\">site</a>";
			// The fourth argument true marks the text as HTML, so markup that already holds a link
			// passes through untouched.
			Assert.Equal(strIn, Helpers.ParseNotation(strIn, out matches, false, true));
		}

		[Fact]
		public void ProjectUrlsSkipNullArguments()
		{
			// pid is placed first, and the remaining non-null parts are joined with &, so the null
			// leaves no empty pair between a=1 and c=2.
			Assert.Equal("List.aspx?pid=3&a=1&c=2", Helpers.GenerateProjURL("List.aspx", "3", "a=1", null, "c=2"));
			Assert.Equal("List.aspx?a=1", Helpers.GenerateURL("List.aspx", null, "a=1"));
		}

		[Fact]
		public void ErrorCodesHaveMessagesAndUnknownCodesTheUnknownMessage()
		{
			Assert.Equal("You are not logged in, or your session has ended.", Helpers.GetErrorString(1004));
			Assert.Equal("An unknown error occurred.", Helpers.GetErrorString(424242));
		}
	}
}
