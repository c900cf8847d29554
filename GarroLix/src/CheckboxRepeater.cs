/*
 * Replaces the item template with a checkbox template during initialization and forwards that
 * template's CheckClick events to handlers attached to this control's own CheckClick event. The
 * sender and arguments are passed through unchanged.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;

namespace GarroLix
{
	[ DefaultProperty("Text") , ToolboxData("<{0}:CheckBoxRepeater runat=server></{0}:CheckBoxRepeater>") ] 
	public class CheckBoxRepeater : ValueRepeater
	{
		public CheckBoxRepeater()
		{
		}

		protected override void OnInit( EventArgs e )
		{
			base.OnInit (e);

			// Runs after base.OnInit and receives SelectedValues as it stands at that point; the
			// cast on the next line depends on this assignment.
			this.ItemTemplate = new CheckboxRepeaterTemplate( SelectedValues );

			( (CheckboxRepeaterTemplate)this.ItemTemplate ).CheckClick += new EventHandler( ValueRepeater_CheckClick );
		}

		private EventHandler _checkClick;

		/// <summary>
		/// Does nothing when no handler is attached.
		/// </summary>
		private void ValueRepeater_CheckClick( object sender , EventArgs e )
		{
			if( _checkClick != null )
				_checkClick.Invoke( sender , e );
		}

		public event EventHandler CheckClick
		{
			add { _checkClick += value; }
			remove { _checkClick -= value; }
		}
	}
}
