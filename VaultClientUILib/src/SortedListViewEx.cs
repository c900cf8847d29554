using System;
using System.IO;

using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;


namespace VaultClientUILib
{
	/// <summary>
	/// Derived from ListView with ColumnHeader sort facilities added in.
	/// </summary>
	public class SortedListViewEx : SmartListView
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public SortedListViewEx() : base()
		{
			// No default sort column until SetDefaultSortColumn is called, so the comparer has no
			// tiebreaker.
			_defSortCol = null;
			// Determine the version of comctl32.dll.
			lock (_lockComCtl32)
			{
				// The version is read once per process and shared by every instance. The value -1
				// means it has not been read yet, and the lock keeps two controls from reading it
				// at once.
				if (_nComCtl32Ver < 0)
				{
					try
					{
						_nComCtl32Ver =FileVersionInfo.GetVersionInfo(
							Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "comctl32.dll")).ProductMajorPart;
					}
					catch
					{
						// If the file version cannot be read, assume 5 so the bitmap fallback is
						// used for the arrows.
						_nComCtl32Ver = 5;
					}
				}
			}
			
			// This must run before the bitmaps below are built, because it creates imageList.
			InitializeComponent();
			
			// If comclt32.dll is older than 6, StateImageList and
			// ImageIndex show up in HEADERITEMS, so we need to handle
			// that ourselves.
			if (_nComCtl32Ver < COMCTL32_SUPPORTS_HDFSORT)
			{
				// Image 0 is the ascending arrow and image 1 the descending one. GetHbitmap
				// creates a GDI handle that Dispose frees with DeleteObject under the same version
				// test.
				Bitmap bm = new Bitmap(this.imageList.Images[0]);
				_sortUpHbitmap = bm.GetHbitmap();
				bm = new Bitmap(this.imageList.Images[1]);
				_sortDownHbitmap = bm.GetHbitmap();
			}
			this.View = View.Details;
			// The same comparer instance is kept in _comparer and set as the ListView sorter.
			this.ListViewItemSorter = _comparer = new SortedListViewExComparer();
		}
		
		#region flags
		
		/// <summary>
		/// Set to true if you want multisort using the shift key.
		/// </summary>
		public bool EnableMultiSort
		{
			get
			{
				return _bEnableMultiSort;
			}
			set
			{
				_bEnableMultiSort = value;
			}
		}
		
		/// <summary>
		/// Set this if the relative importance of sorts is ever
		/// changed or updated during the lifetime of the control, generally
		/// by user input or program directed sorting.
		/// </summary>
		public bool UseStackBasedSort
		{
			get
			{
				return this._bUseStackBasedSort;
			}
			set
			{
				this._bUseStackBasedSort = value;
			}
		}
		
		#endregion
		
		
		#region Column Sort Types
		
		/// <summary>
		/// Clear the sort types for the columns
		/// </summary>
		public void ClearColumnSortTypes()
		{
			if (_hashSortColumnTypes.Count > 0)
			{
				_hashSortColumnTypes.Clear();
			}
		}
		
		/// <summary>
		/// Set the sort type for the column.  Specify one of SORTTYPE_TEXT,
		/// SORTTYPE_NUMERIC, SORTTYPE_DATE, SORTTYPE_FILESIZE, SORTTYPE_DETAILS.
		/// </summary>
		/// <param name="ch">The ColumnHeader</param>
		/// <param name="nSortedListViewSortType">
		/// One of SORTTYPE_TEXT,
		/// SORTTYPE_NUMERIC, SORTTYPE_DATE, SORTTYPE_FILESIZE, SORTTYPE_DETAILS.
		/// </param>
		public void SetColumnSortType(ColumnHeader ch, int nSortedListViewSortType)
		{
			if (ch != null)
			{
				// Zero or negative types fall back to text. Types above 5 are stored as given, and
				// the comparer then treats every pair as equal for that column.
				if (nSortedListViewSortType < 1)
				{
					nSortedListViewSortType = SortedListViewExComparer.SORTTYPE_TEXT;
				}
				
				int nCurSortedListViewSortType = -1;
				
				// If the column has no entry, TryGetValue leaves 0, which never equals a stored
				// type (always 1 or more), so a new column is always stored.
				_hashSortColumnTypes.TryGetValue(ch, out nCurSortedListViewSortType);
				
				if (nCurSortedListViewSortType != nSortedListViewSortType)
				{
					_hashSortColumnTypes[ch] = nSortedListViewSortType;
				}
			}
		}
		
		
		/// <summary>
		/// Set the default initial sort column.  If the sort order is SortOrder.None,
		/// no sort is performed.
		/// </summary>
		/// <param name="ch"></param>
		/// <param name="soInitial"></param>
		/// <param name="nSortedListViewSortType"></param>
		public void SetDefaultSortColumn(ColumnHeader ch, SortOrder soInitial, int nSortedListViewSortType)
		{
			if (ch != null)
			{
				// SortOrder.None clears the default even when it was set for a different column.
				if (soInitial == SortOrder.None)
				{
					_defSortCol = null;
				}
				else
				{
					SetColumnSortType(ch, nSortedListViewSortType);
					_defSortCol = new SortedListViewExSortColumn(ch, soInitial);
				}
			}
		}


		/// <summary>
		/// Set the default initial sort column.  If the sort order is SortOrder.None,
		/// no sort is performed.
		/// </summary>
		/// <remarks>
		/// This method uses the sort value specified for the column, set by SetColumnSortType().
		/// </remarks>
		/// <param name="ch"></param>
		/// <param name="soInitial"></param>
		public void SetDefaultSortColumn(ColumnHeader ch, SortOrder soInitial)
		{
			// A column with no stored type is sorted as text.
			this.SetDefaultSortColumn(ch, soInitial, GetColumnSortType(ch));
		}


		/// <summary>
		/// Clear the sort type for a particular column.  This may be useful
		/// if you need to override the specified column sort type for a specific
		/// column, although this is more than likely a result of poor design
		/// regarding the sort type handling.
		/// </summary>
		/// <param name="ch"></param>
		public void RemoveColumnSortType(ColumnHeader ch)
		{
			if (ch != null)
			{
				if (_hashSortColumnTypes.ContainsKey(ch))
				{
					_hashSortColumnTypes.Remove(ch);
				}
			}
		}
		
		
		/// <summary>
		/// Get the sort type for the column.
		/// Use AddColumnToSort() or SetSortColSortOrder().
		/// </summary>
		/// <param name="ch"></param>
		/// <returns>One of SORTTYPE_TEXT,
		/// SORTTYPE_NUMERIC, SORTTYPE_DATE, SORTTYPE_FILESIZE, SORTTYPE_DETAILS.
		/// </returns>
		public int GetColumnSortType(ColumnHeader ch)
		{
			// A null or unregistered column reports text.
			int nVal = SortedListViewExComparer.SORTTYPE_TEXT;
			
			if (ch != null)
			{
				int val = 0;
				if (_hashSortColumnTypes.TryGetValue(ch, out val))
				{
					nVal = val;
				}
			}
			return nVal;
		}
		
		
		#endregion
		
		#region Sort mechanics
		
		/// <summary>
		/// Method for adding a new column to sort as a secondary,
		/// tertiary, etc type sort.  For single sort, set
		/// bClearExistingSorts to true to clear the existing sorts.
		/// </summary>
		/// <param name="ch"></param>
		/// <param name="so"></param>
		/// <param name="bClearExistingSorts"></param>
		public void AddColumnToSort(ColumnHeader ch, SortOrder so, bool bClearExistingSorts)
		{
			if (ch != null)
			{
				SortedListViewExSortColumn slvEx = null;
				
				// When the list is empty, none of this runs and the column is simply added below.
				if (this._listSortedColumns.Count > 0)
				{
					if (bClearExistingSorts)
					{
						this._listSortedColumns.Clear();
					}
					else
					{
						foreach (SortedListViewExSortColumn lvc in _listSortedColumns)
						{
							// Entries are matched by header reference, not by text or name.
							if (object.ReferenceEquals(lvc.ColHeader, ch))
							{
								slvEx = lvc;
								break;
							}
						}
						
						if (this._bEnableMultiSort)
						{
							if (slvEx != null)
							{
								slvEx.ColSortOrder = so;
								
								// if for some reason the object passed in is not
								// at the 0 index, reorder.  This should not happen
								// and is a fail-safe.
								if (this._bUseStackBasedSort && !object.ReferenceEquals(this._listSortedColumns[0], slvEx))
								{
									this._listSortedColumns.Remove(slvEx);
									this._listSortedColumns.Insert(0, slvEx);
								}
							}
						}
						else
						{
							// With multi-sort off, a new column replaces the whole list, so there
							// is only ever one sort column.
							if (slvEx == null)
							{
								this._listSortedColumns.Clear();
							}
							else
							{
								slvEx.ColSortOrder = so;
							}
						}
					}
				}
				
				// slvEx is null only when the column was not already in the list. Stack-based sort
				// inserts it at index 0, which makes it primary. Otherwise it is appended as the
				// lowest priority.
				if (slvEx == null)
				{
					if (!_bUseStackBasedSort)
					{
						this._listSortedColumns.Add(new SortedListViewExSortColumn(ch, so));
					}
					else
					{
						this._listSortedColumns.Insert(0, new SortedListViewExSortColumn(ch, so));
					}
				}
			}
		}
		
		
		/// <summary>
		/// Get the existing SortedListViewExSortColumn object containing
		/// the sort info, if it exists.  Otherwise, returns null.
		/// </summary>
		/// <param name="ch"></param>
		/// <returns></returns>
		public SortedListViewExSortColumn GetSortColumn(ColumnHeader ch)
		{
			SortedListViewExSortColumn slvExSort = null;
			
			if (ch != null && this._listSortedColumns.Count > 0)
			{
				foreach (SortedListViewExSortColumn slvx in this._listSortedColumns)
				{
					if (object.ReferenceEquals(slvx.ColHeader, ch))
					{
						slvExSort = slvx;
						break;
					}
				}
			}
			
			return slvExSort;
		}
		
		/// <summary>
		/// Set the sort order for a particular column that has already
		/// been added to the sort list, possibly making that column the
		/// primary sort via bMakePrimarySort.
		/// If the column is not in the sort list, returns false.  If it is in the
		/// sort list, returns true.
		/// </summary>
		/// <param name="ch"></param>
		/// <param name="so"></param>
		/// <param name="bMakePrimarySort"></param>
		/// <returns></returns>
		public bool SetSortColSortOrder(ColumnHeader ch, SortOrder so, bool bMakePrimarySort)
		{
			bool ret = false;
			
			if (ch != null)
			{
				SortedListViewExSortColumn slvSortCol = GetSortColumn(ch);
				
				if (slvSortCol != null)
				{
					slvSortCol.ColSortOrder = so;
					
					// if for some reason the object passed in is not
					// at the 0 index, reorder.  This should not happen
					// for use with stack-based sorts and is a fail-safe.
					if (bMakePrimarySort && !object.ReferenceEquals(this._listSortedColumns[0], slvSortCol))
					{
						this._listSortedColumns.Remove(slvSortCol);
						this._listSortedColumns.Insert(0, slvSortCol);
					}
					
					ret = true;
				}
			}
			
			return ret;
		}
		
		
		/// <summary>
		/// Provide an existing instance of a custom derived comparer.
		/// </summary>
		/// <param name="slvCmp"></param>
		public void SetComparer(SortedListViewExComparer slvCmp)
		{
			if (slvCmp != null)
			{
				// A null comparer is ignored. Both the sorter and the field are replaced, so Sort
				// uses the new one.
				this.ListViewItemSorter = this._comparer = slvCmp;
			}
		}


		/// <summary>
		/// Get the column header for a given Text property value (i.e. column display text.)
		/// May be used for identifying column by Name property (i.e. column program name.)
		/// </summary>
		/// <remarks>Uses only the first found column with matching Text.</remarks>
		/// <param name="strText">The column Text string </param>
		/// <returns>Column header object.  Null if Text string not found in columns.</returns>
		public ColumnHeader GetColumnByText(string strText)
		{
			ColumnHeader chRet = null;
			
			if (!string.IsNullOrEmpty(strText))
			{
				foreach (ColumnHeader ch in this.Columns)
				{
					// The match is exact and case-sensitive, and only the first matching column is
					// returned.
					if (ch.Text == strText)
					{
						chRet = ch;
						break;
					}
				}
			}
			return chRet;
		}


		/// <summary>
		/// Get the column header for a given Name property value (i.e. the column program name.)
		/// May be used for identifying a column by Text property (i.e. column display name.)
		/// </summary>
		/// <remarks>Uses only the first found column with matching Name.</remarks>
		/// <param name="strName">The column Name string </param>
		/// <returns>Column header object.  Null if Name string not found in columns.</returns>
		public ColumnHeader GetColumnByName(string strName)
		{
			ColumnHeader chRet = null;
			
			if (!string.IsNullOrEmpty(strName))
			{
				foreach (ColumnHeader ch in this.Columns)
				{
					if (ch.Name == strName)
					{
						chRet = ch;
						break;
					}
				}
			}
			return chRet;
		}
		
		#endregion


		public override string GetSettingString()
		{
			return this.GetSettingTable().GetSettingString();
		}


		public override void SetSettingString(string settingString)
		{
			this.SetSettingTable(new VaultLib.SettingTable(settingString));
		}


		public override VaultLib.SettingTable GetSettingTable()
		{
			VaultLib.SettingTable settingTable = base.GetSettingTable();

			// Settings are written under the section "SortedListView". They are read back by
			// SetSettingTable with the same key names.
			settingTable.SetBool("SortedListView", "DrawArrows", this.DrawArrows);


			// SortColCount is the full list count, written before the per-column keys are
			// attempted.
			int nCount = this._listSortedColumns.Count;
			settingTable.SetInt("SortedListView", "SortColCount", nCount);


			VaultLib.SettingTable innerSettings = new VaultLib.SettingTable();

			// Each column is written to a nested table in list order, as nam{n} (header Text) and
			// ord{n}. For example, the primary column is nam0/ord0. Columns are saved by Text, so
			// restoring needs the same header texts.
			if (nCount > 0)
			{
				int n = 0;
				foreach (SortedListViewExSortColumn slvSortCol in this._listSortedColumns)
				{
					try
					{
						innerSettings.SetString("c", string.Format("nam{0}", n), slvSortCol.ColHeader.Text);
						innerSettings.SetInt("c", string.Format("ord{0}", n), (slvSortCol.ColSortOrder == SortOrder.None) ? 0 : (slvSortCol.ColSortOrder == SortOrder.Ascending) ? 1 : -1); // 1 == asc, -1 == desc, 0 == none
						// n advances only after both keys for an entry were written.
						n++;
					}
					catch
					{
					}
				}
			}


			// The nested table is stored as one string under SortList.
			settingTable.SetString("SortedListView", "SortList", innerSettings.GetSettingString());

			return settingTable;
		}


		public override void SetSettingTable(VaultLib.SettingTable table)
		{
			// Base settings are applied first. Column sorts are then looked up among the columns
			// present at this point.
			base.SetSettingTable(table);

			try
			{
				this.DrawArrows = table.GetBool("SortedListView", "DrawArrows");
			}
			catch
			{
			}


			// -1 means no multi-column entry was read. It selects the single-column keys SortOrder
			// and SortColumn below.
			int nSortCols = -1;

			try
			{
				nSortCols = table.GetInt("SortedListView", "SortColCount");

				// A count of 0 leaves the current sort list untouched and also skips the
				// single-column keys.
				if (nSortCols > 0)
				{
					if (this._listSortedColumns.Count > 0)
					{
						this._listSortedColumns.Clear();
					}


					VaultLib.SettingTable inSettings = new VaultLib.SettingTable(table.GetString("SortedListView", "SortList"));

					// Entries are added from last to first, except with multi-sort on and stack-based
					// sort off, where they are appended first to last. With stack-based sort, each insert at
					// index 0 leaves nam0 as primary. With multi-sort off, each new column
					// replaces the list, so only the last one added survives.
					for (int i = 0; i < nSortCols; i++)
					{
						int n = (this._bEnableMultiSort && !this._bUseStackBasedSort) ? i : nSortCols - 1 - i;
						// A saved column whose Text matches no current column is skipped.
						ColumnHeader ch = this.GetColumnByText(inSettings.GetString("c", string.Format("nam{0}", n)));
						if (ch != null)
						{
							int nSortOrder = inSettings.GetInt("c", string.Format("ord{0}", n));
							SortOrder soCol = SortOrder.None;

							if (nSortOrder == 1) // asc
							{
								soCol = SortOrder.Ascending;
							}
							else if (nSortOrder == -1) // desc
							{
								soCol = SortOrder.Descending;
							}
							// Else ==> 0 == col sort none.

							this.AddColumnToSort(ch, soCol, false);
						}
					}
				}
			}
			catch
			{
				// Any failure here, including a missing SortColCount, falls back to the
				// single-column keys. Columns already restored stay in the list.
				nSortCols = -1;
			}


			if (nSortCols == -1)
			{
				SortOrder soCol = SortOrder.None;

				try
				{
					// The stored int is cast to SortOrder without a range check.
					soCol = (SortOrder)table.GetInt("SortedListView", "SortOrder");
				}
				catch
				{
				}
				int nSortCol = -1;

				try
				{
					nSortCol = table.GetInt("SortedListView", "SortColumn");
				}
				catch
				{
				}

				// An index past the column count throws in Columns[], and that is swallowed, so no
				// sort is added.
				if (nSortCol >= 0)
				{
					try
					{
						this.AddColumnToSort(this.Columns[nSortCol], soCol, true);
					}
					catch
					{
					}
				}
			}


			// Headers are updated before sorting so the arrows match the restored list.
			this.UpdateColumnHeaders();


			// ... and sort it yo!
			this.Sort();
		}


		#region Properties
		/// <summary>Draw sort arrows in the column header for sort indication.</summary>
		/// <value><b>true</b> if tells the control to draw sort arrows.</value>
		public bool DrawArrows
		{
			get
			{
				return this._drawArrows;
			}
			set
			{
				this._drawArrows = value;
			}
		}
		#endregion
		
		public override void Refresh()
		{
			base.Refresh();
			// Header sort marks are re-applied after the base refresh.
			UpdateColumnHeaders();
		}
		
		protected void UpdateColumnHeaders()
		{
			// The header messages need a window handle. Before the control is created, nothing is
			// drawn and the marks appear only on a later call.
			if (this.Created)
			{
				IntPtr hwndHdr = SendMessage(this.Handle, LVM_GETHEADER, IntPtr.Zero, IntPtr.Zero);
				
				if (_nComCtl32Ver >= COMCTL32_SUPPORTS_HDFSORT)
				{
					foreach (ColumnHeader ch in this.Columns)
					{
						SortedListViewExSortColumn slvSortCol = GetSortColumn(ch);
						// With DrawArrows off, every header is cleared, including sorted ones.
						if (!_drawArrows || (slvSortCol == null))
						{ // reset the header image to the no-sort arrow
							_setHeaderItemFormatSort(hwndHdr, ch, SortOrder.None);
						}
						else
						{ // sort is on for the column
							_setHeaderItemFormatSort(hwndHdr, ch, slvSortCol.ColSortOrder);
						}
					}
				}
				else
				{
					foreach (ColumnHeader ch in this.Columns)
					{
						SortedListViewExSortColumn slvSortCol = GetSortColumn(ch);
						if (!_drawArrows || (slvSortCol == null))
						{ // reset the header image to the no-sort arrow
							_setHeaderSortImage(hwndHdr, ch, SortOrder.None);
						}
						else
						{ // sort is on for the column
							_setHeaderSortImage(hwndHdr, ch, slvSortCol.ColSortOrder);
						}
					}
				}
			}
		}
		
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				
				// The handles exist only when the version is below 6. The version is static, so
				// this test matches the one in the constructor.
				if (_nComCtl32Ver < COMCTL32_SUPPORTS_HDFSORT)
				{
					// Mono has no GDI32 DeleteObject; its bitmap handles are left to the process.
					try
					{
						DeleteObject(_sortUpHbitmap);
						DeleteObject(_sortDownHbitmap);
					}
					catch (EntryPointNotFoundException)
					{
					}
				}
			}
			base.Dispose( disposing );
		}
		
		
		// handy win32.. wish framework did its twin win32 equivs :\
		#region win32 call defintions
		private const int COMCTL32_SUPPORTS_HDFSORT = 6; // comctl32 that supports HDF_SORTUP|HDF_SORTDOWN
		private const int LVM_GETHEADER = (LVM_FIRST + 31);
		
		private const uint HDI_BITMAP = 0x0010;
		private const uint HDI_FORMAT = 0x0004;
		
		private const int HDF_LEFT = 0x0000;
		private const int HDF_SORTDOWN = 0x0200;
		private const int HDF_SORTUP = 0x0400;
		private const int HDF_BITMAP = 0x2000;
		private const int HDF_STRING = 0x4000;
		
		private const int HDM_GETITEM = (0x1200 + 11);
		private const int HDM_SETITEM = (0x1200 + 12);
		
		private const uint LVIF_STATE = 0x0008;
		private const uint LVIS_OVERLAYMASK = 0x0F00;

		private const int LVM_FIRST = 0x1000;      // ListView messages
		private const int LVM_SETITEMSTATE = (LVM_FIRST + 43);

		
		/// <summary>
		/// The field order and sizes must match the native HDITEM, because its address is passed
		/// straight to SendMessage.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		struct HDITEM
		{
			public uint mask;
			public int cxy;
			public IntPtr pszText;
			public IntPtr hbm;
			public int cchTextMax;
			public int fmt;
			public IntPtr lParam;
			public int iImage;
			public int iOrder;
			public uint type;
			public IntPtr pvFilter;
		};
		
		[StructLayout(LayoutKind.Sequential)]
		struct LVITEM
		{
			public uint mask;
			public int iItem;
			public int iSubItem;
			public uint state;
			public uint stateMask;
			public IntPtr pszText;
			public int cchTextMax;
			public int iImage;
			public IntPtr lParam;
			public int iIndent;
		};
		
		[DllImport("USER32.DLL")]
		public static extern IntPtr SendMessage(IntPtr hwnd, int msg,
			IntPtr wParam, IntPtr lParam);
		
		[System.Runtime.InteropServices.DllImport("gdi32.dll")]
		public static extern bool DeleteObject(IntPtr hObject);
		#endregion
		
		#region Fields

		/// <summary>
		/// Caches the bitmap for sort order Ascending for the separate bitmap sort arrow images technique.
		/// </summary>
		IntPtr _sortUpHbitmap = IntPtr.Zero;
		
		/// <summary>
		/// Caches the bitmap for sort order Descending for the separate bitmap sort arrow images technique.
		/// </summary>
		IntPtr _sortDownHbitmap = IntPtr.Zero;
		
		
		
		/// <summary>
		/// An internal instance of the comparer for the ListView
		/// </summary>
		private SortedListViewExComparer _comparer = null;
		
		private ImageList imageList;
		
		/// If comclt32.dll is older than 6, StateImageList and
		/// ImageIndex show up in HEADERITEMS, so we need to handle
		/// that ourselves.
		static int _nComCtl32Ver = -1; // it really won't vary for a given app's lifetime.
		static object _lockComCtl32 = new object();
		
		/// Display sort ascending or descending arrows in column headers when sorting.
		bool _drawArrows = true; // default to displaying arrows
		
		/// <summary>SortType by column</summary>
		private Dictionary<ColumnHeader, int> _hashSortColumnTypes = new Dictionary<ColumnHeader, int>();
		
		private System.ComponentModel.IContainer components;
		
		private bool _bEnableMultiSort = false;
		private bool _bUseStackBasedSort = false;
		
		
		/// <summary>
		/// List of SortedListViewExSortColumns
		/// </summary>
		private List<SortedListViewExSortColumn> _listSortedColumns = new List<SortedListViewExSortColumn>();
		
		/// <summary>
		/// The default sort order (default of course meaning that initially
		/// the sort order is arbitrary, that is List of SortedListViewExSortColumns
		/// has a Count of 0.)
		/// </summary>
		protected SortedListViewExSortColumn _defSortCol;
		#endregion
		
		#region ListView public override members and extensions
		#region Imported Props
		/// <summary>Collection of SortedListViewExSortColumn objects.</summary>
		public List<SortedListViewExSortColumn> SortedColumns
		{
			get
			{
				return this._listSortedColumns;
			}
		}
		#endregion

		/// <summary>
		/// Return the currently selected default sort column.
		/// </summary>
		/// <returns></returns>
		public SortedListViewExSortColumn DefaultSortColumn
		{
			get
			{
				return this._defSortCol;
			}
		}
		#endregion

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			ResourceManager resources = new ResourceManager(typeof(SortedListViewEx));
			this.imageList = new ImageList(this.components);
			// 
			// imageList
			// 
			this.imageList.ColorDepth =ColorDepth.Depth24Bit;
			this.imageList.ImageSize = new System.Drawing.Size(16,16);
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			
			this.Size = new System.Drawing.Size(488, 320);
			this.ColumnClick += new ColumnClickEventHandler(Column_Clicked);
		
		}
		
		/// <summary>
		/// Force the sort from external controls.
		/// </summary>
		public void SortListViewItems()
		{
			// BeginUpdate suppresses repainting while headers change and items are reordered,
			// until EndUpdate.
			BeginUpdate();
			
			if (Columns.Count > 0)
			{
				UpdateColumnHeaders();
			}
			
			if (this.Items.Count > 0)
			{
				Sort();
			}
			
			EndUpdate();
		}
		
		
		/// <summary>
		/// Event handler for ColumnHeader click
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void Column_Clicked(Object sender, ColumnClickEventArgs e)
		{
			// See if we're setting up for a multisort
			SortOrder so = SortOrder.Ascending;
			// bClear is true unless Shift-multisort is active, or exactly one column is sorted and
			// it is this one. For example, with A sorted, clicking B restarts the sort on B
			// ascending, and clicking A toggles A.
			ColumnHeader ch = this.Columns[e.Column];
			SortedListViewExSortColumn slvSortCol = GetSortColumn(ch);
			
			bool bMultiSort = this._bEnableMultiSort && ((ModifierKeys & Keys.Shift) == Keys.Shift);
			bool bClear = ((this._listSortedColumns.Count != 1) || (slvSortCol == null)) && !bMultiSort;
			
			// With multi-sort enabled, a click without Shift on a column within a multi-column
			// sort restarts the sort on that column alone, ascending.
			if ((slvSortCol == null) || (this._bEnableMultiSort && bClear))
			{ // column not yet sorted, or multisort without shift key: add new sort
				this.AddColumnToSort(ch, so, bClear);
			}
			else
			{
				// We already are sorted by this column header
				if (slvSortCol.ColSortOrder == SortOrder.Ascending)
				{ // was ascending, set to descending
					// Both Descending and None become Ascending.
					so = SortOrder.Descending;
				}
				// else - was descending, set to ascending
				
				// If we are using stack based sort, make sure to put column sort
				// primary.
				SetSortColSortOrder(ch, so, bClear || this._bUseStackBasedSort);
			}
			
			SortListViewItems();
		}
		
		
		// win32 implementation for >= comctl32.dll 6
		private unsafe void _setHeaderItemFormatSort(IntPtr hwndHeaderCtrl, ColumnHeader ch, SortOrder so)
		{
			HDITEM hdrItem = new HDITEM();
			hdrItem.mask = HDI_FORMAT;
			IntPtr wParam = new IntPtr(ch.Index);
			// This takes the address of a stack local. SendMessage is synchronous, so the pointer
			// stays valid for the call. Reading the item first keeps its other format bits, and
			// only the sort bits are changed.
			IntPtr lParam = new IntPtr(&hdrItem);
			SendMessage(hwndHeaderCtrl, HDM_GETITEM, wParam, lParam);
			
			switch (so)
			{
				case SortOrder.None:
					hdrItem.fmt &= ~HDF_SORTUP & ~HDF_SORTDOWN;
					break;
				
				case SortOrder.Ascending:
					hdrItem.fmt &= ~HDF_SORTDOWN;
					hdrItem.fmt |= HDF_SORTUP;
					break;
				
				case SortOrder.Descending:
					hdrItem.fmt &= ~HDF_SORTUP;
					hdrItem.fmt |= HDF_SORTDOWN;
					break;
			}
			
			SendMessage(hwndHeaderCtrl, HDM_SETITEM, wParam, lParam);
		}
		
		
		/// <summary>
		///  win32 implementation for &lt; comctl32.dll 6 fallback up/down arrows
		/// </summary>
		/// <param name="hwndHeaderCtrl"></param>
		/// <param name="ch"></param>
		/// <param name="order"></param>
		private unsafe void _setHeaderSortImage(IntPtr hwndHeaderCtrl, ColumnHeader ch, SortOrder order)
		{
			HDITEM hdrItem = new HDITEM();
			
			
			// fmt is assigned outright, not merged, so other format bits are reset and alignment
			// becomes HDF_LEFT (0).
			switch (order)
			{
				case SortOrder.Ascending:
					hdrItem.mask = HDI_BITMAP|HDI_FORMAT;
					hdrItem.fmt = HDF_BITMAP|HDF_STRING;
					hdrItem.hbm = _sortUpHbitmap;
					break;
				
				case SortOrder.Descending:
					hdrItem.mask = HDI_BITMAP|HDI_FORMAT;
					hdrItem.fmt = HDF_BITMAP|HDF_STRING;
					hdrItem.hbm = _sortDownHbitmap;
					break;
				
				case SortOrder.None:
					hdrItem.mask = HDI_FORMAT;
					hdrItem.fmt = HDF_STRING;
					break;
			}
			
			SendMessage(hwndHeaderCtrl, HDM_SETITEM, new IntPtr(ch.Index),
				new IntPtr(&hdrItem));
		}
		
		
		private uint IndexToOverLaymask(int n)
		{
			// The overlay index goes in bits 8 to 11, under LVIS_OVERLAYMASK. For example, n = 3
			// gives 0x300. Bits outside the mask are not applied.
			return (uint) (n << 8);
		}
		
		/// <summary>
		/// Draw the icon (overlay or no) in the leftmost portion of the icon state area.
		/// </summary>
		/// <param name="nIdxLVI">ListView item index</param>
		/// <param name="nIdxOverlay">May be 1 - 15 for systems that support 15 overlays.
		/// Values of 0 or less are ignored.</param>
		public unsafe void UpdateItemOverlay(int nIdxLVI, int nIdxOverlay)
		{
			// An overlay index of 0 or less is ignored, so this method never clears an overlay.
			if ((nIdxLVI >= 0) && (nIdxOverlay > 0))
			{
				LVITEM iState = new LVITEM();
				
				iState.iItem = nIdxLVI;
				iState.mask = LVIF_STATE;
				iState.stateMask = LVIS_OVERLAYMASK;
				iState.state = IndexToOverLaymask(nIdxOverlay);
				
				// wParam carries the item index as well as iItem.
				SendMessage(this.Handle, LVM_SETITEMSTATE, new IntPtr(nIdxLVI), new IntPtr(&iState));
			}
		}

		
	}
}
