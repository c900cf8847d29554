// Stands in for DevExpress.LookAndFeel.LookAndFeelStyle of DevExpress.Utils (not served): the painting style of a control.
namespace DevExpress.LookAndFeel
{
	/// <summary>
	/// The painting style of headers, buttons and check boxes.
	/// </summary>
	public enum LookAndFeelStyle
	{
		/// <summary>Flat elements with one-pixel borders.</summary>
		Flat = 0,
		/// <summary>Raised 3D elements.</summary>
		Style3D
	}
}
