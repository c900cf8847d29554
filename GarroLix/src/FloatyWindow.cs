/*
 * Renders a movable, optionally paged pop-up box as HTML, along with the client script it relies
 * on. Callers build content with AppendText and StartNewPage, and Render then writes a title bar,
 * any child controls, one div per page with Previous/Next links, and a close box. The markup calls
 * fClick, fShow and fHide and sets gClickedWindow, all defined by WriteScriptHelpers. That script
 * must therefore be written into the response for dragging and paging to work. The offsets are
 * written as CSS margins, which is also what the drag script changes, so they give the box's
 * starting position.
 */
using System;
using System.CodeDom;
using System.Text;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Web;
using System.Web.UI;

namespace GarroLix
{
	public class FloatyWindow : Control
	{
		/// <summary>
		/// Kept parallel to _pageTitles: every page add also adds its title, so index i in both
		/// lists refers to the same page.
		/// </summary>
		protected List<StringBuilder> _pages = new List<StringBuilder>();

		private List<string> _pageTitles = new List<string>();

		private string _title;
		private string _hoffset;
		private string _voffset;

		protected StringBuilder _currentPage;

		/// <summary>
		/// Defaults to false, so Render hides the box with display:none unless Visible is set to
		/// true.
		/// </summary>
		private bool _visible;

		public string Title { set { _title = value; } }
		public string HOffset { set { _hoffset = value; } }
		public string VOffset { set { _voffset = value; } }
		/// <summary>
		/// Takes "horizontal,vertical", e.g. "40,25" sets margin-left 40px and margin-top 25px. A
		/// value without a comma throws IndexOutOfRangeException at the second index.
		/// </summary>
		public string Offset { set { _hoffset = value.Split( ',' )[0]; _voffset = value.Split( ',' )[1]; } }

		/// <summary>
		/// Creates an untitled first page lazily, so text can be appended without calling
		/// StartNewPage first.
		/// </summary>
		public void AppendText( string s )
		{
			if( _currentPage == null )
				StartNewPage();
			_currentPage.Append( s );
		}

		/// <summary>
		/// Later AppendText calls go to this new page, while earlier pages keep their text.
		/// </summary>
		public void StartNewPage()
		{
			_currentPage = new StringBuilder();
			_pages.Add( _currentPage );
			_pageTitles.Add( null );
		}

		public void StartNewPage( string title )
		{
			_currentPage = new StringBuilder();
			_pages.Add( _currentPage );
			_pageTitles.Add( title );
		}

		/// <summary>
		/// Only controls the display:none style written by Render. It is a separate member from
		/// Control.Visible and does not stop the control from rendering.
		/// </summary>
		public bool Visible { set { _visible = value; } }

		protected override void Render( HtmlTextWriter writer )
		{
			// The div's id is ClientID, which is the id that fClick and the close box pass to the
			// script.
			writer.Write( "<div id=\"" + ClientID + "\" class=\"floatywindow\" style=\"" );

			if( !_visible )
				writer.Write( "display:none;" );

			if( !String.IsNullOrEmpty( _hoffset ) )
				writer.Write( "margin-left:" + _hoffset + "px;" );
			if( !String.IsNullOrEmpty( _voffset ) )
				writer.Write( "margin-top:" + _voffset + "px;" );

			// Sets the script flag gClickedWindow whenever anything inside the box is clicked.
			writer.Write( "\" onclick=\"gClickedWindow = true;\">" );

			try
			{
				// A mousedown on the heading starts a drag through fClick, using this box's
				// ClientID.
				writer.Write( "<h1 onmousedown=\"fClick(event,'" + ClientID + "')\">" );
				if( _title != null )
					writer.Write( _title );
				else
					writer.Write( ClientID );
				writer.Write( "</h1>" );

				// Child controls come after the heading and before the pages.
				base.Render( writer );

				for( int i = 0; i < _pages.Count; ++i )
				{
					StringBuilder page = _pages[i];

					// Page ids follow the pattern ClientID_Page0, ClientID_Page1 and so on, and
					// the navigation links below depend on this pattern.
					string pageId = ClientID + "_Page" + i.ToString();

					writer.Write( "<div id=\"" + pageId + "\"" );
					// Only the first page starts visible, and the others are revealed by the
					// Next/Previous links.
					if( i != 0 )
						writer.Write( " style=\"display:none;\"" );
					writer.Write( ">" );

					if( _pageTitles[i] != null )
					{
						writer.Write( "<h2>" );
						writer.Write( _pageTitles[i] );
						writer.Write( "</h2>" );
					}

					// Navigation links appear only with two or more pages: the first page gets
					// only Next, the last only Previous, and middle pages get both.
					if( _pages.Count > 1 )
					{
						if( i > 0 )
						{
							string prevPageClass = ClientID + "_Page" + ( i - 1 ).ToString();
							writer.Write( "<span class=\"navlink\" onclick=\"fHide('" + pageId +
								"');fShow('" + prevPageClass + "');\" style=\"float:left;\">Previous</span>" );
						}

						if( i < _pages.Count - 1 )
						{
							string nextPageClass = ClientID + "_Page" + ( i + 1 ).ToString();
							writer.Write( "<span class=\"navlink\" onclick=\"fHide('" + pageId +
								"');fShow('" + nextPageClass + "');\" style=\"float:right;\">Next</span>" );
						}
					}

					// Adds a line break below the heading or the floated links so the page content
					// starts underneath them.
					if( _pageTitles[i] != null || _pages.Count > 1 )
						writer.Write( "<br />" );

					writer.Write( "<div>" );
					writer.Write( page );
					writer.Write( "</div>" );

					writer.Write( "</div>" );
				}
			}
			finally
			{
				// Written inside finally so the close box and the outer div's closing tag are
				// emitted even if writing the pages throws.
				writer.Write( "<div class=\"closebox\" onclick=\"fHide('" + ClientID + "');\">Close</div>" );
				writer.Write( "</div>" );
			}
		}

		/// <summary>
		/// Writes straight to the current HttpContext response rather than to a control's writer,
		/// so the script lands wherever the response is when this is called. It should be written
		/// once per page.
		/// </summary>
		public static void WriteScriptHelpers()
		{
			// The script holds the visibility helpers and the drag handlers. fClick stores the
			// mouse start point and the box's margins (NaN becomes 0) and hooks mousemove and
			// mouseup on the document in the capture phase. fMouseMove sets each margin to its
			// start value plus the mouse delta, and fUnclick unhooks both. The tag helpers split
			// input on whitespace and join quoted runs. They drop quotes, whitespace, underscores,
			// hyphens, commas and semicolons, lowercase the result and cut it to 64 characters.
			// fAddTag appends a tag to a text box, adding a space separator, unless the tag is
			// already present.
			HttpContext.Current.Response.Write(
				@"
<script type=""text/javascript"" language=""javascript"">
	//<![CDATA[
	
	var gIE = ( navigator.userAgent.indexOf('MSIE') >= 0 );
	
	function fShow( pID )
	{
		document.getElementById( pID ).style.display = 'block';
	}
	function fHide( pID )
	{
		document.getElementById( pID ).style.display = 'none';
	}
	function fToggle( pID )
	{
		lDiv = document.getElementById( pID );
		if( lDiv.style.display == 'none' )
			lDiv.style.display = 'block';
		else
			lDiv.style.display = 'none';
	}
	
	function fNormalizeTag( pNonNormalized )
	{
		var lIndex = 0;
		var lNormalized = '';
		while( lIndex < pNonNormalized.length )
		{
			if( !/[""'\s_\-,;]/.test( pNonNormalized.charAt(lIndex) ) )
				lNormalized += pNonNormalized.charAt(lIndex).toLowerCase();
			++lIndex;
		}
		if( lNormalized.length > 64 )
			return lNormalized.substr( 0 , 64 );
		else
			return lNormalized;
	}
	
	function fParseTagArray( pInput )
	{
		var lTokens = pInput.split( /\s+/ );
		var lOutput = new Array(0);
		var lIndex = 0;
		while( lIndex < lTokens.length )
		{
			var lToken = lTokens[lIndex];
			if( /^""/.test( lToken ) )
			{
				var lIndex2 = lIndex;
				if( lToken.length == 1 )
					++lIndex2;
				while( lIndex2 < lTokens.length && !/""$/.test( lTokens[lIndex2] ) )
					++lIndex2;
				if( lIndex2 < lTokens.length )
				{
					++lIndex;
					while( lIndex <= lIndex2 )
					{
						lToken += lTokens[lIndex];
						++lIndex;
					}
				}
				else
					++lIndex;
			}
			else if( /^'/.test( lToken ) )
			{
				var lIndex2 = lIndex;
				if( lToken.length == 1 )
					++lIndex2;
				while( lIndex2 < lTokens.length && !/'$/.test( lTokens[lIndex2] ) )
					++lIndex2;
				if( lIndex2 < lTokens.length )
				{
					++lIndex;
					while( lIndex <= lIndex2 )
					{
						lToken += lTokens[lIndex];
						++lIndex;
					}
				}
				else
					++lIndex;
			}
			else
			{
				++lIndex;
			}
			
			lToken = fNormalizeTag( lToken );
			if( lToken.length > 0 )
				lOutput.push( lToken );
		}
		return lOutput;
	}
	
	function fAddTag( pText , pTextBoxId )
	{
		var lTextBox = document.getElementById( pTextBoxId );
		var lTags = fParseTagArray( lTextBox.value );
		
		var lFoundInList = false;
		var lIndex = 0;
		while( lIndex < lTags.length && !lFoundInList )
		{
			if( pText == lTags[lIndex] )
				lFoundInList = true;
			else
				++lIndex;
		}
		
		if( !lFoundInList )
		{
			if( lTextBox.value.length!=0 && !/\s$/.test( lTextBox.value ) )
				lTextBox.value += ' ';
			lTextBox.value += pText;
		}
	}
	
	function fGetMouseX( pEvent )
	{
		var lX;
		if( gIE )
			lX = pEvent.clientX + document.documentElement.scrollLeft + document.body.scrollLeft;
		else
			lX = pEvent.clientX + window.scrollX;
		if( lX < 0 )
			return 0;
		return lX;
	}
	function fGetMouseY( pEvent )
	{
		var lY;
		if( gIE )
			lY = pEvent.clientY + document.documentElement.scrollTop + document.body.scrollTop;
		else
			lY = pEvent.clientY + window.scrollY;
		
		if( lY < 0 )
			return 0;
		return lY;
	}
	
	function fStopOtherHandlersFor( pEvent )
	{
		if( gIE )
		{
			pEvent.cancelBubble = true;
			pEvent.returnValue = false;
		}
		else
		{
			pEvent.preventDefault();
			pEvent.stopPropagation();
		}
	}
	
	var gClickInfo = new Object();
	
	function fClick( pEvent , pId )
	{
		var lElement = document.getElementById(pId);
		
		gClickInfo.mHtmlElement = lElement;
		gClickInfo.mMouseX0 = fGetMouseX( pEvent );
		gClickInfo.mMouseY0 = fGetMouseY( pEvent );
		gClickInfo.mElementX0 = parseInt( lElement.style.marginLeft , 10 );
		gClickInfo.mElementY0 = parseInt( lElement.style.marginTop , 10 );

		if( isNaN( gClickInfo.mElementX0 ) )
			gClickInfo.mElementX0 = 0;
		if( isNaN( gClickInfo.mElementY0 ) )
			gClickInfo.mElementY0 = 0;
		
		if( gIE )
		{
			document.attachEvent( 'onmousemove' , fMouseMove );
			document.attachEvent( 'onmouseup' , fUnclick );
		}
		else
		{
			document.addEventListener( 'mousemove' , fMouseMove , true );
			document.addEventListener( 'mouseup' , fUnclick , true );
		}
		
		fStopOtherHandlersFor( pEvent );
	}
	
	function fMouseMove( pEvent )
	{
		var lDX = ( fGetMouseX( pEvent ) - gClickInfo.mMouseX0 );
		var lDY = ( fGetMouseY( pEvent ) - gClickInfo.mMouseY0 );
		
		gClickInfo.mHtmlElement.style.marginLeft = ( gClickInfo.mElementX0 + lDX ) + 'px';
		gClickInfo.mHtmlElement.style.marginTop  = ( gClickInfo.mElementY0 + lDY ) + 'px';
		
		fStopOtherHandlersFor( pEvent );
	}
	
	function fUnclick( pEvent )
	{
		if( gIE )
		{
			document.detachEvent( 'onmousemove' , fMouseMove );
			document.detachEvent( 'onmouseup' , fUnclick );
		}
		else
		{
			document.removeEventListener( 'mousemove' , fMouseMove , true );
			document.removeEventListener( 'mouseup' , fUnclick , true );
		}
		
		fStopOtherHandlersFor( pEvent );
	}
	
	var gClickedWindow = false;
	
	//]]>
</script>"
				);
		}

	}
}
