// Stands in for DevExpress.XtraEditors.Controls.BorderStyles of DevExpress.Utils (not served): the border a control draws.
namespace DevExpress.XtraEditors.Controls
{
	/// <summary>
	/// How a control draws its outer border.
	/// </summary>
	public enum BorderStyles
	{
		/// <summary>The border follows the control's look and feel (flat or 3D).</summary>
		Default = 0,
		/// <summary>A one-pixel flat border.</summary>
		Flat,
		/// <summary>A two-pixel sunken 3D border.</summary>
		Style3D
	}
}
