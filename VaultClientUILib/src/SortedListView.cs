/*
 * Adds click-to-sort to SmartListView. A column click goes through SortByColumnIndex, which
 * updates the shared SortedListViewComparer, re-sorts and redraws the header markers. The major
 * version of the system comctl32.dll is read once and shared by all instances. From version 6 on,
 * the arrows are header sort-format flags; below that, or when the version can't be read, they are
 * bitmaps from the embedded image list, with GDI handles created in the constructor and freed in
 * Dispose. Settings add DrawArrows, SortOrder and SortColumn to the base column settings, and
 * restoring them re-sorts the list.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using VaultLib;

namespace VaultClientUILib
{
   public class SortedListView : SmartListView
   {
      #region native comctl32 Header definitions
      private const int COMCTL32_SUPPORTS_HDFSORT = 6;
      /// <summary>
      /// -1 means not yet read. The value is filled under _lockComCtl32 with a second check inside
      /// the lock, so concurrent first constructors read the file only once.
      /// </summary>
      private static int _nComCtl32Ver = -1;
      private static object _lockComCtl32 = new object();

      [DllImport("USER32.DLL", CharSet=CharSet.Auto)]
      public static extern IntPtr SendMessage(IntPtr hwnd, Int32 msg, IntPtr wParam, IntPtr lParam);

      [DllImport("gdi32.dll", CharSet=CharSet.Auto)]
      public static extern bool DeleteObject(IntPtr hObject);

      private const int LVM_GETHEADER = 0x1000 + 31;
      [StructLayout(LayoutKind.Sequential)]
      private struct HDITEM
      {
	      public UInt32 mask;
	      public Int32 cxy;
	      public IntPtr pszText;
	      public IntPtr hbm;
	      public Int32 cchTextMax;
	      public Int32 fmt;
	      public IntPtr lParam;
	      // _WIN32_IE >= 0x0300 
	      public Int32 iImage;
	      public Int32 iOrder;
	      // _WIN32_IE >= 0x0500
	      public UInt32 type;
	      public IntPtr pvFilter;
      }
      
      private const uint HDI_BITMAP    = 0x0010;
      private const uint HDI_FORMAT    = 0x0004;

      private const Int32 HDF_LEFT        = 0x0000;
      private const Int32 HDF_SORTDOWN    = 0x0200;
      private const Int32 HDF_SORTUP      = 0x0400;
      private const Int32 HDF_BITMAP      = 0x2000;
      private const Int32 HDF_STRING      = 0x4000;

      private const Int32 HDM_GETITEM = 0x1200 + 3;
      private const Int32 HDM_SETITEM = 0x1200 + 4;
      #endregion
      
      private IContainer components;
      private IntPtr _sortUpHbitmap;
      private IntPtr _sortDownHbitmap;

      private SortedListViewComparer _comparer = null;
      public enum SortType {Text, Numeric, Date, FileSize, Details, Bytes, DateTimeString, UseItemComparison};

      /// <summary>
      /// Copies the current column and order to slvCmp and installs it as both sorter and comparer;
      /// it does nothing if slvCmp is null. Sort types set on the old comparer are not copied, so
      /// call SetSortType again afterwards.
      /// </summary>
      public void SetNewComparer(SortedListViewComparer slvCmp)
      {
         if(slvCmp != null && _comparer != null)
         {

            slvCmp.SortColumn = _comparer.SortColumn;
            this.Sorting = slvCmp.Order = _comparer.Order;
            this.ListViewItemSorter = _comparer = slvCmp;
         }
      }

      private System.Windows.Forms.ImageList imageList;
      private bool _drawArrows = true;

      public SortedListView()
      {
         if (_nComCtl32Ver < 0)
         {
            lock (_lockComCtl32)
            {
               if (_nComCtl32Ver < 0)
               {
                  try
                  {
                     _nComCtl32Ver = System.Diagnostics.FileVersionInfo.GetVersionInfo(
                        System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "comctl32.dll")).ProductMajorPart;
                  }
                  catch
                  {
                     // A version that can't be read is treated as 5, so the bitmap arrows are
                     // used.
                     _nComCtl32Ver = 5;
                  }
               }
            }
         }

         //
         // Required for Windows.Forms Class Composition Designer support
         //
         InitializeComponent();

         // Must follow InitializeComponent, which fills imageList; image 0 becomes the ascending
         // arrow and image 1 the descending one. Each GetHbitmap call creates a GDI bitmap handle
         // that this control holds until Dispose.
         if (_nComCtl32Ver < COMCTL32_SUPPORTS_HDFSORT)
         {
            Bitmap bmp;

            bmp = new Bitmap(imageList.Images[0]);
            _sortUpHbitmap = bmp.GetHbitmap();

            bmp = new Bitmap(imageList.Images[1]);
            _sortDownHbitmap = bmp.GetHbitmap();
         }

         // New lists sort ascending on the comparer's default column 0, and Sorting is set from
         // the comparer's order so the two agree.
         _comparer = new SortedListViewComparer();
         this.ListViewItemSorter = _comparer;
         this.Sorting = (_comparer.Order = SortOrder.Ascending);
         base.View = View.Details;
         this.ColumnClick +=new ColumnClickEventHandler(this.Column_Clicked);
      }


      /// <summary>
      /// Sets the sort type for one column on the current comparer; it takes effect at the next
      /// sort.
      /// </summary>
      public void SetSortType(int column, SortType type)
      {
         _comparer.SetSortType(column, type);
      }

      /// <summary>
      /// Changes only the comparer's direction. Sorting, the header markers and the item order stay
      /// as they are until something sorts; SortByColumnIndex with bUpdateComparerSort false brings
      /// them in line.
      /// </summary>
      public void SetComparerOrder(System.Windows.Forms.SortOrder so)
      {
         if (_comparer != null && _comparer.Order != so)
         {
            _comparer.Order = so;
         }
      }

      /// <summary>
      /// Assigning goes through SortByColumnIndex with toggling on, so assigning the column already
      /// sorted on reverses the direction.
      /// </summary>
      public int SortColumn
      {
         get { return _comparer.SortColumn; }
         set { SortByColumnIndex(value, true);}
      }
      public override string GetSettingString()
      {
         SettingTable st = GetSettingTable();
         return st.GetSettingString();
      }
      public override void SetSettingString(string settingString)
      {
         SetSettingTable(new SettingTable(settingString));
      }
      /// <summary>
      /// SortOrder is stored as the integer value of the SortOrder enum.
      /// </summary>
      public override SettingTable GetSettingTable()
      {
         SettingTable st = base.GetSettingTable();
         st.SetBool("SortedListView", "DrawArrows", this.DrawArrows);
         st.SetInt("SortedListView", "SortOrder",
            (int)_comparer.Order);
         st.SetInt("SortedListView", "SortColumn",
            _comparer.SortColumn);
         return st;
      }
      /// <summary>
      /// Base widths and column order are applied first. Each sort key that is missing or
      /// unreadable is skipped on its own, keeping the current value. The header markers and item
      /// order are then refreshed from the result.
      /// </summary>
      public override void SetSettingTable(SettingTable table)
      {
         base.SetSettingTable(table);
         try
         {
            this.DrawArrows = table.GetBool("SortedListView",
               "DrawArrows");
         }
         catch{}

         try
         {
            this.Sorting = (_comparer.Order = (SortOrder)table.GetInt("SortedListView",
               "SortOrder"));
         }
         catch{}
         try
         {
            _comparer.SortColumn = table.GetInt("SortedListView", "SortColumn");
         }
         catch{}

         UpdateColumnHeaders();
         Sort();

      }


      public bool DrawArrows
      {
         get { return _drawArrows; }
         set { _drawArrows = value; }
      }

      public override void Refresh()
      {
         base.Refresh();
         UpdateColumnHeaders();
      }
      /// <summary>
      /// Does nothing until the window handle exists. Only the sort column gets a marker for the
      /// comparer's direction, and only while DrawArrows is true; every other column is cleared, so
      /// with DrawArrows false all markers are removed.
      /// </summary>
      protected void UpdateColumnHeaders()
      {
         if (this.Created)
         {
            IntPtr pColHeader = SendMessage(this.Handle, LVM_GETHEADER, 
               new IntPtr(0), new IntPtr(0));
            
            if (_nComCtl32Ver >= COMCTL32_SUPPORTS_HDFSORT)
            {
               foreach (ColumnHeader ch in this.Columns)
               {
                  if (_drawArrows && _comparer.SortColumn == ch.Index)
                  {
                     _setHeaderItemFormatSort(pColHeader, ch,
                        _comparer.Order); 
                  }
                  else
                  {
                     _setHeaderItemFormatSort(pColHeader, ch, 
                        SortOrder.None);

                  }
               }
            }
            else
            {
               foreach (ColumnHeader ch in this.Columns)
               {
                  if (_drawArrows && _comparer.SortColumn == ch.Index)
                  {
                     _setHeaderSortImage(pColHeader, ch, _comparer.Order); 
                  }
                  else
                  {
                     _setHeaderSortImage(pColHeader, ch, SortOrder.None);
                  }
               }
            }
         }
      }

      protected override void Dispose( bool disposing )
      {
         if( disposing )
         {
            if(components != null)
            {
               components.Dispose();
            }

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

      /// <summary>
      /// With bUpdateComparerSort true, repeating the current column flips the direction and a new
      /// column starts ascending. For example, ascending on column 2 becomes descending on a second
      /// click of column 2, then ascending on 3 when column 3 is clicked. With false, the column is
      /// adopted and the comparer's existing direction is copied into Sorting. Redraw is suspended
      /// between BeginUpdate and EndUpdate; sorting is skipped with no items, and the header
      /// refresh with no columns.
      /// </summary>
      public void SortByColumnIndex(int column, bool bUpdateComparerSort)
      {
         this.BeginUpdate();
         if (bUpdateComparerSort)
         {
            if (column == _comparer.SortColumn)
            {
               if (_comparer.Order == SortOrder.Ascending)
               {
                  this.Sorting = (_comparer.Order = SortOrder.Descending);
               }
               else
               {
                  this.Sorting = (_comparer.Order = SortOrder.Ascending);
               }
            }
            else
            {
               _comparer.SortColumn = column;
               this.Sorting = (_comparer.Order = SortOrder.Ascending);
            }
         }
         else
         {
            if (_comparer.SortColumn != column)
            {
               _comparer.SortColumn = column;
            }
            if (this.Sorting != _comparer.Order)
            {
               this.Sorting = _comparer.Order;
            }
         }

         if (this.Items.Count > 0)
         {
            this.Sort();
         }
         if (this.Columns.Count > 0)
         {
            this.UpdateColumnHeaders();
         }
         this.EndUpdate();
      }


      protected void Column_Clicked(Object sender, ColumnClickEventArgs e)
      {
         this.SortByColumnIndex(e.Column, true);
      }

      private void SetHeaderImageList(ListView lv, ImageList il)
      {
         int LVM_FIRST = 0x1000;
         int LVM_GETHEADER = LVM_FIRST + 31;
         int HDM_FIRST = 0x1200;
         int HDM_SETIMAGELIST = HDM_FIRST + 8;
         IntPtr pColHeader = SendMessage(lv.Handle, LVM_GETHEADER,
            new IntPtr(0), new IntPtr(0));
         SendMessage(pColHeader, HDM_SETIMAGELIST, new IntPtr(0), il.Handle);
      }
      /// <summary>
      /// Reads the header item's current format and changes only the two sort bits, so alignment
      /// and other format bits survive. The pointer to the local struct is used only during the
      /// synchronous SendMessage calls. The unsafe block needs the project built with unsafe code
      /// allowed.
      /// </summary>
      private void _setHeaderItemFormatSort(IntPtr hwndHeaderCtrl, 
         ColumnHeader ch, SortOrder so)
      {
         HDITEM hdItem = new HDITEM();
         hdItem.mask = HDI_FORMAT;

         IntPtr index = new IntPtr(ch.Index);
         unsafe
         {
            IntPtr phdItem = new IntPtr(&hdItem);
            SendMessage(hwndHeaderCtrl, HDM_GETITEM, index, phdItem);

            switch (so)
            {
               case SortOrder.None:
                  hdItem.fmt &= ~(HDF_SORTDOWN | HDF_SORTUP);
                  break;
               case SortOrder.Ascending:
                  hdItem.fmt &= ~HDF_SORTDOWN;
                  hdItem.fmt |= HDF_SORTUP;
                  break;
               case SortOrder.Descending:
                  hdItem.fmt &= ~HDF_SORTUP;
                  hdItem.fmt |= HDF_SORTDOWN;
                  break;
            }

            SendMessage(hwndHeaderCtrl, HDM_SETITEM, index, phdItem);
         }
      }
      /// <summary>
      /// Replaces the whole format rather than only the sort part. Sorted columns show text plus
      /// the up or down bitmap, and others show text only; with no alignment bit set, the header
      /// text is left-aligned.
      /// </summary>
      private void _setHeaderSortImage(IntPtr hwndHeaderCtrl, 
         ColumnHeader ch, SortOrder order)
      {
         HDITEM hdItem = new HDITEM();
         switch (order)
         {
            case SortOrder.Ascending:
               hdItem.mask = HDI_BITMAP | HDI_FORMAT;
               hdItem.fmt = HDF_BITMAP | HDF_STRING;
               hdItem.hbm = this._sortUpHbitmap;
               break;

            case SortOrder.Descending:
               hdItem.mask = HDI_BITMAP | HDI_FORMAT;
               hdItem.fmt = HDF_BITMAP | HDF_STRING;
               hdItem.hbm = this._sortDownHbitmap;
               break;

            case SortOrder.None:
               hdItem.mask = HDI_FORMAT;
               hdItem.fmt =  HDF_STRING;
               break;
         }

         unsafe 
         {
            SendMessage(hwndHeaderCtrl, HDM_SETITEM, new IntPtr(ch.Index),
               new IntPtr(&hdItem));
         }
      }
		/// <summary>
		/// Builds the container and a 16-by-16, 24-bit image list loaded from the class's embedded
		/// resources; the constructor takes its first two images as the sort arrows.
		/// </summary>
		private void InitializeComponent()
		{
         this.components = new System.ComponentModel.Container();
         System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SortedListView));
         this.imageList = new System.Windows.Forms.ImageList(this.components);
         // 
         // imageList
         // 
         this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
         this.imageList.ImageSize = new System.Drawing.Size(16, 16);
         this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
         this.imageList.TransparentColor = System.Drawing.Color.Transparent;
         // 
         // SortedListView
         // 
         this.Size = new System.Drawing.Size(488, 320);
		}
   }
}
