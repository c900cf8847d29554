using DevExpress.XtraTreeList.Columns; // TreeListColumn

namespace VaultClientUILib
{
	/// <summary>For the CustomColumnSort event handler.</summary>
	/// <remarks> The TreeList's ColumnClick only publishes the click event, no support for
	/// easily identifying which column header was clicked.</remarks>
	public class TreeListColumnColumnClickEventArgs
	{
		/// <summary> Returns the current column whose header is clicked. </summary>
		public TreeListColumn column = null;
		
		/// <summary> Initializes a new instance of the TreeListColumnColumnClickEventArgs class. </summary>
		public TreeListColumnColumnClickEventArgs() {
		}
		
		/// <summary> Initializes a new instance of the TreeListColumnColumnClickEventArgs class,
		/// specifying the column for the column click event.</summary>
		/// <param name="tlc">The column for the column that was clicked.</param>
		public TreeListColumnColumnClickEventArgs(TreeListColumn tlc) {
			// column stays null when the parameterless constructor is used, so handlers must allow
			// for null.
			column = tlc;
		}
	}
}
