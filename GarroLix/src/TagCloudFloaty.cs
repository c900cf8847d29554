/*
 * Fills a floating window with tag-cloud links. The cloud is split into chunks of TagsPerPage. A
 * single chunk is appended to the current page, while several chunks each get their own titled
 * page, which gives them the window's Previous/Next paging. Populate sizes links by weight and
 * adds item-count tooltips, while Populate_Flat writes plain links and returns the HTML of the
 * last page written.
 */
using System;
using MantisLib;

namespace GarroLix
{
	public class TagCloudFloaty : FloatyWindow
	{
		private int _tagsPerPage = 20;

		public int TagsPerPage { set{ _tagsPerPage = value; } }

		public delegate string TagToStringFunction( CloudItem tag );

		public void Populate( Cloud cloud , TagToStringFunction hrefMaker , TagToStringFunction onclickMaker )
		{
			// Every tag is turned into an anchor by AppendLink, with href and onclick produced by
			// the optional callbacks. A null callback leaves that attribute out.
			CloudItem[][] paged = cloud.PagedBy( _tagsPerPage );

			// With a single chunk no StartNewPage call is made. The content goes to the current
			// page, and AppendText creates an untitled one if there is none.
			if( paged.Length == 1 )
			{
				AppendText( "<div class=\"cloud\">" );

				foreach( CloudItem tag in paged[0] )
				{
					string href = null;
					if( hrefMaker != null )
						href = hrefMaker(tag);

					string onclick = null;
					if( onclickMaker != null )
						onclick = onclickMaker(tag);

					AppendText( " &nbsp;" );
					AppendLink( FontSize(tag) , tag.Name
						, ( tag.Count == 1 ? "1 item" : tag.Count.ToString() + " items" )
						, href , onclick
					);
					AppendText( "&nbsp;" );
				}

				AppendText( "</div>" );
			}
			else
			{
				for( int i = 0; i < paged.Length; ++i )
				{
					string tabTitle = null;
					// Titles give the rank range, with the last page capped at the item count. For
					// example, 20 per page and 45 items gives "Top 20 by Popularity", "21-40 by
					// Popularity" and "41-45 by Popularity".
					if( i == 0 )
						tabTitle = "Top " + _tagsPerPage.ToString() + " by Popularity";
					else if( ( i + 1 ) * _tagsPerPage <= cloud.NumCloudItems )
						tabTitle = ( i * _tagsPerPage + 1 ).ToString() + "-" + ( ( i + 1 ) * _tagsPerPage ).ToString() + " by Popularity";
					else
						tabTitle = ( i * _tagsPerPage + 1 ).ToString() + "-" + cloud.NumCloudItems.ToString() + " by Popularity";
					StartNewPage( tabTitle );

					AppendText( "<div class=\"cloud\">" );

					foreach( CloudItem tag in paged[i] )
					{
						string href = null;
						if( hrefMaker != null )
							href = hrefMaker( tag );

						string onclick = null;
						if( onclickMaker != null )
							onclick = onclickMaker(tag);

						AppendText( " &nbsp;" );
						AppendLink( FontSize(tag) , tag.Name
							, ( tag.Count == 1 ? "1 item" : tag.Count.ToString() + " items" )
							, href , onclick
						);
						AppendText( "&nbsp;" );
					}

					AppendText( "</div>" );
				}
			}
		}

		public string Populate_Flat( Cloud cloud , TagToStringFunction hrefMaker , TagToStringFunction onclickMaker )
		{
			// Passes true as the second argument of PagedBy, which Populate does not. The page
			// titles here describe alphabetical order.
			CloudItem[][] paged = cloud.PagedBy( _tagsPerPage , true );

			if( paged.Length == 1 )
			{
				AppendText( "<div class=\"cloud\">" );

				foreach( CloudItem tag in paged[0] )
				{
					string href = null;
					if( hrefMaker != null )
						href = hrefMaker( tag );

					string onclick = null;
					if( onclickMaker != null )
						onclick = onclickMaker(tag);

					AppendText( " &nbsp;" );
					AppendLink( null , tag.Name , null , href , onclick );
					AppendText( "&nbsp;" );
				}

				AppendText( "</div>" );
			}
			else
			{
				for( int i = 0; i < paged.Length; ++i )
				{
					string tabTitle = null;
					if( i == 0 )
						tabTitle = "First " + _tagsPerPage.ToString() + " Alphabetically";
					else if( ( i + 1 ) * _tagsPerPage <= cloud.NumCloudItems )
						tabTitle = ( i * _tagsPerPage + 1 ).ToString() + "-" + ( ( i + 1 ) * _tagsPerPage ).ToString() + " Alphabetically";
					else
						tabTitle = ( i * _tagsPerPage + 1 ).ToString() + "-" + cloud.NumCloudItems.ToString() + " Alphabetically";
					StartNewPage( tabTitle );

					AppendText( "<div class=\"cloud\">" );

					foreach( CloudItem tag in paged[i] )
					{
						string href = null;
						if( hrefMaker != null )
							href = hrefMaker( tag );

						string onclick = null;
						if( onclickMaker != null )
							onclick = onclickMaker(tag);

						AppendText( " &nbsp;" );
						AppendLink( null , tag.Name , null , href , onclick );
						AppendText( "&nbsp;" );
					}

					AppendText( "</div>" );
				}
			}

			// _currentPage is the last page started, so with several chunks only the final chunk's
			// HTML is returned, even though all the pages are kept for Render.
			return _currentPage.ToString();
		}

		private void AppendLink( string fontSize , string text , string mouseoverText , string href , string onclick )
		{
			// Each attribute is written only when its value is non-empty. href and onclick go
			// through HtmlEscape, while the font size and tooltip are written as given.
			AppendText( "<a" );

			if( !String.IsNullOrEmpty( fontSize ) )
			{
				AppendText( " style=\"font-size: " );
				AppendText( fontSize );
				AppendText( ";\"" );
			}

			if( !String.IsNullOrEmpty( mouseoverText ) )
			{
				AppendText( " title=\"" );
				AppendText( mouseoverText );
				AppendText( "\"" );
			}

			if( !String.IsNullOrEmpty( href ) )
			{
				AppendText( " href=\"" );
				AppendText( AlleNo.Helpers.HtmlEscape( href ) );
				AppendText( "\"" );
			}

			if( !String.IsNullOrEmpty( onclick ) )
			{
				AppendText( " onclick=\"" );
				AppendText( AlleNo.Helpers.HtmlEscape( onclick ) );
				AppendText( "\"" );
			}

			AppendText( ">" );
			// Spaces in the escaped tag text become &nbsp; so a multi-word tag stays on one line
			// inside the cloud.
			AppendText( AlleNo.Helpers.HtmlEscape( text ).Replace( " " , "&nbsp;" ) );
			AppendText( "</a>" );
		}

		private string FontSize( CloudItem tag )
		{
			// Maps weight linearly to em: weight 0 gives 0.6em, 0.5 gives 1.8em and 1 gives 3em.
			return ( tag.Weight * 2.4f + 0.6f ).ToString() + "em";
		}
	}
}
