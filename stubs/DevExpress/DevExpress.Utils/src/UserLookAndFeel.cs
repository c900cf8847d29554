// Stands in for DevExpress.LookAndFeel.UserLookAndFeel of DevExpress.Utils (not served): a control's look-and-feel
// settings, either its own or those of the application-wide default.
using System;
using System.Windows.Forms;

namespace DevExpress.LookAndFeel
{
	/// <summary>
	/// The look-and-feel settings of one control. While UseDefaultLookAndFeel is true the control
	/// paints as the application-wide Default settings say.
	/// </summary>
	public class UserLookAndFeel
	{
		private static UserLookAndFeel _default = new UserLookAndFeel(null);

		private readonly UserLookAndFeel _parent;
		private LookAndFeelStyle _style = LookAndFeelStyle.Flat;
		private bool _bUseDefaultLookAndFeel = true;
		private bool _bUseWindowsXPTheme = false;

		/// <summary>Raised when any setting changes, so the owner repaints.</summary>
		public event EventHandler StyleChanged;

		/// <summary>
		/// Creates settings that follow the application-wide Default until UseDefaultLookAndFeel is
		/// turned off.
		/// </summary>
		public UserLookAndFeel() : this(_default)
		{
		}

		private UserLookAndFeel(UserLookAndFeel parent)
		{
			_parent = parent;
			if (_parent != null)
			{
				_parent.StyleChanged += delegate(object sender, EventArgs e) { if (_bUseDefaultLookAndFeel) { OnStyleChanged(); } };
			}
		}

		/// <summary>The application-wide settings that controls follow by default.</summary>
		public static UserLookAndFeel Default
		{
			get { return _default; }
		}

		/// <summary>The painting style of these settings.</summary>
		public LookAndFeelStyle Style
		{
			get { return _style; }
			set { if (_style != value) { _style = value; OnStyleChanged(); } }
		}

		/// <summary>Whether the control follows the Default settings instead of its own.</summary>
		public bool UseDefaultLookAndFeel
		{
			get { return _bUseDefaultLookAndFeel; }
			set { if (_bUseDefaultLookAndFeel != value) { _bUseDefaultLookAndFeel = value; OnStyleChanged(); } }
		}

		/// <summary>Whether the control paints with the system's visual styles where the platform has them.</summary>
		public bool UseWindowsXPTheme
		{
			get { return _bUseWindowsXPTheme; }
			set { if (_bUseWindowsXPTheme != value) { _bUseWindowsXPTheme = value; OnStyleChanged(); } }
		}

		/// <summary>The style in effect: the Default's while UseDefaultLookAndFeel is on, else Style.</summary>
		public LookAndFeelStyle ActiveStyle
		{
			get { return (_bUseDefaultLookAndFeel && _parent != null) ? _parent.ActiveStyle : _style; }
		}

		/// <summary>
		/// Whether system visual styles are in effect: asked for (by these settings or the Default's) and
		/// offered by the platform.
		/// </summary>
		public bool ActiveUseWindowsXPTheme
		{
			get
			{
				bool bWanted = (_bUseDefaultLookAndFeel && _parent != null) ? _parent.ActiveUseWindowsXPTheme : _bUseWindowsXPTheme;
				return bWanted && Application.RenderWithVisualStyles;
			}
		}

		private void OnStyleChanged()
		{
			EventHandler handler = StyleChanged;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}
	}
}
