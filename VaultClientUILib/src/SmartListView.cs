/*
 * Extends the WinForms ListView with details view and full-row selection. SelectedIndexChanged is
 * raised again after bulk selection changes, key-up, mouse-up and item activation. Column widths
 * and display order are saved to and restored from a SettingTable, keyed by header text. A row's
 * check box can be kept mirrored to its selection: OnMouseDown records which other selected rows
 * to protect, OnItemCheck consumes those records, and OnItemSelectionChanged copies selection into
 * the check state. WndProc paints the background itself and turns horizontal and vertical scroll
 * messages into HScroll and VScroll events.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using VaultLib;

namespace VaultClientUILib
{
   public class SmartListView : ListView, ISettingSerializable
   {
      /// <summary>
      /// The check box band is measured in client pixels from the left edge. A click counts as on
      /// the check box when its X lies from CHECKBOX_LEFT to CHECKBOX_RIGHT inclusive.
      /// CHECKBOX_WIDTH also serves as the shift that takes the high word of a scroll message's
      /// wParam.
      /// </summary>
      private const int CHECKBOX_WIDTH = 16;
      private const int CHECKBOX_LEFT = CHECKBOX_WIDTH - 11;     // 5
      private const int CHECKBOX_RIGHT = CHECKBOX_WIDTH + 4;     // 20
      /// <summary>
      /// Indexes of selected rows whose next check-state change must be forced back to Checked;
      /// each key maps to itself. It exists only while EnableCheckBoxSelection is true and is null
      /// otherwise.
      /// </summary>
      private Dictionary<int, int> _hashSelAndChkListViewItems = null;
      private bool _bUseCheckBoxSelection = false;
      /// <summary>
      /// Header texts from the last restored ColumnOrders value, in saved order, including names
      /// that matched no current column. Null until SetSettingTable reads an order.
      /// </summary>
      private string[] _savedColumns = null;
      #region P/Invoke Definitions

      private const int WM_ERASEBKGND = 0x0014;
      private const int WM_ICONERASEBKGND = 0x0027;
      private const int WM_HSCROLL = 0x0114;
      private const int WM_VSCROLL = 0x0115;
      private const uint HDN_FIRST = unchecked((uint)(0-300));
      private const uint HDN_ITEMCHANGEDA = unchecked(HDN_FIRST - 1);
      private const uint HDN_ITEMCHANGEDW = unchecked(HDN_FIRST - 21);
      private const ushort SB_LINEUP = 0;
      private const ushort SB_LINELEFT = 0;
      private const ushort SB_LINEDOWN = 1;
      private const ushort SB_LINERIGHT = 1;
      private const ushort SB_PAGEUP = 2;
      private const ushort SB_PAGELEFT = 2;
      private const ushort SB_PAGEDOWN = 3;
      private const ushort SB_PAGERIGHT = 3;
      private const ushort SB_THUMBPOSITION = 4;
      private const ushort SB_THUMBTRACK = 5;
      private const ushort SB_TOP = 6;
      private const ushort SB_LEFT = 6;
      private const ushort SB_BOTTOM = 7;
      private const ushort SB_RIGHT = 7;
      private const ushort SB_ENDSCROLL = 8;
		
		[DllImport("user32.dll", CharSet=CharSet.Auto)] 
		static extern bool SendMessage(IntPtr hWnd, int msg, int wParam, int[] lParam);
      
      [StructLayout(LayoutKind.Sequential)]
		public struct LVCOLUMN
		{
         public UInt32 mask;
         public Int32 fmt;
         public Int32 cx;
         public IntPtr pszText;
         public Int32 cchTextMax;
         public Int32 iSubItem;
         public Int32 iImage;
         public Int32 iOrder;
		}
      [StructLayout(LayoutKind.Sequential)]
      private struct NMHDR
      {
         public UInt32 hwndFrom;
         public UInt32 idFrom;
         public UInt32 code;
      }
      #endregion
      /// <summary>
      /// HScroll is raised for WM_HSCROLL and VScroll for WM_VSCROLL, with arguments built the
      /// same way.
      /// </summary>
      public event ScrollEventHandler HScroll;
      public event ScrollEventHandler VScroll;

      /// <summary>
      /// Details view is required by both OnItemCheck and OnItemSelectionChanged, and full-row
      /// selection by OnItemCheck, so changing either turns the check-box selection handling off.
      /// </summary>
      public SmartListView() : base()
      {
         this.View = View.Details;
         this.FullRowSelect = true;
      }

      /// <summary>
      /// Raises SelectedIndexChanged unconditionally, even when no selection changed, so handlers
      /// reached through it can run several times for one user action and should tolerate repeats.
      /// </summary>
      public void NotifySelectedIndexChanged()
      {
         base.OnSelectedIndexChanged(new EventArgs());
      }
      /// <summary>
      /// This hides rather than overrides ListView.Clear, so a call made through a ListView
      /// reference skips the extra notification.
      /// </summary>
      public new void Clear()
      {
         base.Clear();
         NotifySelectedIndexChanged();
      }
      /// <summary>
      /// Selects the items one at a time, then sends one extra SelectedIndexChanged after the loop;
      /// with no items, only that notification happens.
      /// </summary>
      public void SelectAll()
      {
         foreach (ListViewItem lvi in this.Items)
         {
            lvi.Selected = true;
         }
         NotifySelectedIndexChanged();
      }

      /// <summary>
      /// Flips each item's selection; with check-box selection on, each flip also reaches the row's
      /// check box through OnItemSelectionChanged.
      /// </summary>
      public  void InvertSelection()
      {
         foreach (ListViewItem lvi in this.Items)
         {
            lvi.Selected = !lvi.Selected;
         }
         NotifySelectedIndexChanged();
      }
      /// <summary>
      /// Stores each column's width under Column.&lt;header text&gt;.width, so two columns with the
      /// same header text share one key and the later width wins. ColumnOrders holds header texts
      /// joined by commas in display order; columns A, B, C shown as C, A, B give "C,A,B".
      /// </summary>
      public virtual SettingTable GetSettingTable()
      {
         SettingTable st = new SettingTable();
         foreach (ColumnHeader h in this.Columns)
         {
            st.SetInt("SmartListView", "Column." + h.Text + ".width", h.Width);
         }
         try
         {
            // Any failure while building the order, such as a display index outside the column
            // range, leaves the widths saved and ColumnOrders absent.
            int[] coldispo = GetColumnDisplayOrder();
            System.Collections.ArrayList al = new System.Collections.ArrayList();
            foreach (int i in coldispo)
            {
               al.Add(this.Columns[i].Text);
            }
            string colstring = String.Join(",", (string[])al.ToArray(typeof(string)));
            st.SetString("SmartListView", "ColumnOrders", colstring);
         }
         catch
         {
            // the list view might be empty
         }

         return st;
      }
      /// <summary>
      /// Rewrites a saved settings string so a folder column shown beside the item column gets a
      /// place in the order. This happens only when the string lacks
      /// SmartListView.Column.&lt;folder&gt;.width and has a ColumnOrders value; the folder header
      /// is then inserted right after the item header. With item "ItemPath" and folder "Folder",
      /// "Name,ItemPath,Status" becomes "Name,ItemPath,Folder,Status". If the folder header is
      /// already listed, or any exception occurs, the string is left unchanged.
      /// </summary>
      public virtual void CheckForColumnOrderingOnFolderWhenListUsesItemPath(ref string strColSettingsString, string strItemHdrText, string strFolderHdrText)
      {
         if (!String.IsNullOrEmpty(strColSettingsString))
         {
            try
            {
               // the settings save column with and order
               // from V4.0.929 onwards we display both the ItemPath and the Folder columns in the Check-In/Outs Listview
               // So may mess up the order of display, take it out and save it back
               if (strColSettingsString.IndexOf(String.Format("SmartListView.Column.{0}.width", strFolderHdrText)) < 0)
               {
                  SettingTable st = new SettingTable(strColSettingsString);
                  string strColOrder = st.GetString("SmartListView", "ColumnOrders");
                  if (!String.IsNullOrEmpty(strColOrder))
                  {
                     string[] arrOrd = strColOrder.Split(new Char[] { ',' });
                     bool bUpdate = false;
                     System.Text.StringBuilder sbOrder = new System.Text.StringBuilder();
                     foreach (string s in arrOrd)
                     {
                        // Each name is written with a trailing comma, and the last comma is
                        // removed before saving. If the item header isn't listed, the same names
                        // are written back.
                        sbOrder.AppendFormat("{0},", s);
                        if (String.Compare(s, strItemHdrText) == 0)
                        {
                           sbOrder.AppendFormat("{0},", strFolderHdrText);
                        }
                        else if (String.Compare(s, strFolderHdrText) == 0)
                        {
                           // exist already
                           bUpdate = true;
                           // Stopping here discards the partly built order, and bUpdate being true
                           // skips the rewrite.
                           break;
                        }
                     }
                     if (!bUpdate)
                     {
                        // strip trailing ','
                        sbOrder.Length--;
                        st.SetString("SmartListView", "ColumnOrders", sbOrder.ToString());
                        strColSettingsString = st.GetSettingString();
                     }
                  }
               }
            }
            catch { }
         }
      }
      public string[] SavedColumns
      {
         get { return _savedColumns; }
      }

      /// <summary>
      /// Widths are applied column by column, skipping any column whose entry is missing or
      /// unreadable. The order is rebuilt as column indexes: saved names first, then each unnamed
      /// column in index order. For columns A, B, C and saved "C,A", the list is 2, 0, 1, so C is
      /// shown first, then A, then B.
      /// </summary>
      public virtual void SetSettingTable(SettingTable table)
      {
         foreach (ColumnHeader h in this.Columns)
         {
            try
            {
               h.Width = table.GetInt("SmartListView", "Column." + h.Text + ".width");
            }
            catch
            {
            }
         }
         try
         {
            System.Collections.ArrayList coldispo = new System.Collections.ArrayList();
            string[] colnames = table.GetString("SmartListView",
               "ColumnOrders").Split(new Char[] { ',' });

            // Set before any matching, so it keeps names that no longer match a column. If reading
            // or splitting the order fails, the previous value stays.
            _savedColumns = colnames;
            foreach (string s in colnames)
            {
               foreach (ColumnHeader ch in this.Columns)
               {
                  if (ch.Text == s) coldispo.Add(ch.Index);
               }
            }
            // make sure we add new columns not included in the last saved list
            foreach (ColumnHeader ch in this.Columns)
            {
               if (!coldispo.Contains(ch.Index)) 
                  coldispo.Add(ch.Index);
            }
            // catch any invalid column order passed in
            try
            {
               var coldisponums = (int[])coldispo.ToArray(typeof(int));
               SetColumnDisplayOrder(coldisponums);
            }
            catch
            {
            }
         }
         catch
         {
         }
      }
      public virtual string GetSettingString()
      {
         SettingTable st = GetSettingTable();
         return st.GetSettingString();
      }
      public virtual void SetSettingString(string settingString)
      {
         SetSettingTable(new SettingTable(settingString));
      }

      /// <summary>
      /// Assigns DisplayIndex equal to the list position for each listed column in turn, so orders
      /// must hold valid column indexes. An index out of range throws, which SetSettingTable
      /// catches; otherwise the method returns true.
      /// </summary>
      private bool SetColumnDisplayOrder(int[] orders)
      {
         int LVM_FIRST = 0x1000;
         int LVM_SETCOLUMNORDERARRAY = (LVM_FIRST + 58);
         // Mono's ListView doesn't answer LVM_SETCOLUMNORDERARRAY; DisplayIndex does the same.
         for (int i = 0; i < orders.Length; i++) Columns[orders[i]].DisplayIndex = i;
         return true;
      }
      /// <summary>
      /// Element i is the index of the column shown at position i; with no columns the array is
      /// empty. Read from the columns' DisplayIndex, so no native control is needed.
      /// </summary>
      public int[] GetColumnDisplayOrder()
      {
         int LVM_FIRST = 0x1000;
         int LVM_GETCOLUMNORDERARRAY = (LVM_FIRST + 59);
         int[] orders = new int[Columns.Count];
         // Mono's ListView doesn't answer LVM_GETCOLUMNORDERARRAY (the array stayed all 0s).
         foreach (ColumnHeader ch in this.Columns) orders[ch.DisplayIndex] = ch.Index;
         return orders;
      }

      /// <summary>
      /// Backing value for the Cursor override; this class never assigns the base control's Cursor.
      /// </summary>
      private System.Windows.Forms.Cursor _cursor = System.Windows.Forms.Cursors.Default;
      /// <summary>
      /// The setter stores the value and also sets Cursor.Current, so the change shows at once; the
      /// getter returns only the stored value.
      /// </summary>
      public override Cursor Cursor
      {
         set
         {
            _cursor = value;
            Cursor.Current = value;
         }
         get { return _cursor; }
      }

   
      /// <summary>
      /// Turning this on creates or empties the pending-index dictionary; turning it off drops the
      /// dictionary. That also disables the handling in OnItemCheck and OnMouseDown, while
      /// OnItemSelectionChanged checks the flag directly.
      /// </summary>
      [DefaultValue(false)]
      public bool EnableCheckBoxSelection
      {
         set
         {
            _bUseCheckBoxSelection = value;
            // value initialization
            if (_bUseCheckBoxSelection)
            {
               if (_hashSelAndChkListViewItems == null)
               {
                  _hashSelAndChkListViewItems = new Dictionary<int, int>();
               }
               else if (_hashSelAndChkListViewItems.Count > 0)
               {
                  _hashSelAndChkListViewItems.Clear();
               }
            }
            else
            {
               if (_hashSelAndChkListViewItems != null)
               {
                  _hashSelAndChkListViewItems.Clear();
                  _hashSelAndChkListViewItems = null;
               }
            }
         }
         get { return _bUseCheckBoxSelection; }
      }


      private void InitializeComponent()
      {
      }
      protected override void Dispose( bool disposing )
      {
         // Clean up any resources being used.
         if( disposing )
         {
            // clean up hash table
            if (_hashSelAndChkListViewItems != null && _hashSelAndChkListViewItems.Count > 0)
            {
               _hashSelAndChkListViewItems.Clear();
               _hashSelAndChkListViewItems = null;
            }
         }
         
         base.Dispose( disposing );
      }

      protected override void OnItemActivate(EventArgs e)
      {
         base.OnItemActivate (e);
         NotifySelectedIndexChanged();
      }
      /// <summary>
      /// Acts only with check-box selection, CheckBoxes, details view, full-row select and a valid
      /// index; a failed item lookup is ignored. With no pending indexes, a change made outside the
      /// check box band is overridden to match the row's selection, and the selection is then set
      /// to match the resulting check state. A pending index has its change forced to Checked and
      /// is removed, so each entry guards one change. While indexes are pending, other rows pass
      /// through unchanged.
      /// </summary>
      protected override void OnItemCheck(ItemCheckEventArgs ice)
      {
         if (_bUseCheckBoxSelection && _hashSelAndChkListViewItems != null && 
            this.CheckBoxes && this.View == View.Details && this.FullRowSelect && 
            ice != null && ice.Index >= 0)
         {
            ListViewItem lvi = null;
            try
            {
               lvi = this.Items[ice.Index];
            }
            catch{}

            if (lvi != null)
            {
               if (_hashSelAndChkListViewItems.Count == 0)
               {
                  // if the user is not clicking on the checkbox, the check state
                  // is set back to follow the current selection
                  System.Drawing.Point pt = this.PointToClient(System.Windows.Forms.Cursor.Position);
                  if (pt.X < CHECKBOX_LEFT || pt.X > CHECKBOX_RIGHT)
                  {
                     ice.NewValue = lvi.Selected ? CheckState.Checked : CheckState.Unchecked;
                  }

                  // make sure matches the Checked state
                  bool bCurState = (ice.NewValue == CheckState.Checked);
                  // Selection follows the final check state, so ticking a box selects its row and
                  // clearing it deselects the row.
                  if (lvi.Selected != bCurState)
                  {
                     lvi.Selected = bCurState;
                  }

               }
               else if (_hashSelAndChkListViewItems.ContainsKey(ice.Index))
               {
                  ice.NewValue = CheckState.Checked;
                  _hashSelAndChkListViewItems.Remove(ice.Index);
               }
            }
         }

         base.OnItemCheck (ice);
      }
      /// <summary>
      /// Copies selection into the check box. Setting Checked raises OnItemCheck, which can still
      /// force a pending row to stay checked. Full-row select is not required here.
      /// </summary>
      protected override void OnItemSelectionChanged(ListViewItemSelectionChangedEventArgs e)
      {
         if (_bUseCheckBoxSelection && this.CheckBoxes && this.View == View.Details && 
            e != null && e.Item != null && e.Item.Checked != e.IsSelected)
         {
            e.Item.Checked = e.IsSelected;
         }
         base.OnItemSelectionChanged (e);
      }


      /// <summary>
      /// Notifies after every key release, whether or not the selection moved.
      /// </summary>
      protected override void OnKeyUp(KeyEventArgs e)
      {
         base.OnKeyUp (e);
         NotifySelectedIndexChanged();
      }

      /// <summary>
      /// The pending set is emptied on each mouse down while check-box selection applies. A left
      /// click inside the check box band on a row that is both checked and selected records each
      /// other selected row. OnItemCheck then forces the next check change for each of those rows
      /// back to Checked.
      /// </summary>
      protected override void OnMouseDown(MouseEventArgs e)
      {
         base.OnMouseDown (e);
         if (_bUseCheckBoxSelection && _hashSelAndChkListViewItems != null &&
            this.CheckBoxes && this.View == View.Details)
         {
            if (_hashSelAndChkListViewItems.Count > 0)
            {
               _hashSelAndChkListViewItems.Clear();
            }

            if (e.Button == MouseButtons.Left && e.X >= CHECKBOX_LEFT && e.X <= CHECKBOX_RIGHT)
            {
               ListViewItem lvi = this.GetItemAt(e.X, e.Y);
               if (lvi != null && lvi.Checked && lvi.Selected)
               {
                  foreach (ListViewItem item in this.SelectedItems)
                  {
                     if ((object)item != (object)lvi)
                     {
                        _hashSelAndChkListViewItems.Add(item.Index, item.Index);
                     }
                  }
               }
              
            }
         }
      }
      protected override void OnMouseUp(MouseEventArgs e)
      {
         base.OnMouseUp (e);
         NotifySelectedIndexChanged();
      }






      /// <summary>
      /// Background erase paints the window color on the DC passed in wParam, then returns without
      /// calling the base, so the default erase never runs; a painting failure is ignored. Scroll
      /// messages are decoded only when a handler is attached, and they are still passed to the
      /// base, so the control keeps scrolling.
      /// </summary>
      protected override void WndProc(ref System.Windows.Forms.Message m)
      {
         switch (m.Msg)
         {
            case WM_ERASEBKGND:
               {
                  Graphics g = null;
                  try
                  {
                     g = Graphics.FromHdc(m.WParam);
                     if (g != null)
                     {
                        g.Clear(SystemColors.Window);
                     }
                  }
                  catch { }
                  finally
                  {
                     if (g != null)
                     {
                        g.Dispose();
                        g = null;
                     }
                  }
                  return;
               }
            case WM_HSCROLL: // Horizontal scroll
            case WM_VSCROLL: // Vertical scroll
               {
                  ScrollEventType st = ScrollEventType.EndScroll;
                  Int32 newpos = 0;

                  if (HScroll != null || VScroll != null)
                  {
                     ushort scroll = unchecked((ushort)m.WParam);
                     // The low word of wParam is the SB_ request code and the high word is the
                     // thumb position; shifting by CHECKBOX_WIDTH, which is 16, takes the high
                     // word. For wParam 0x00280005, the code is 5 (SB_THUMBTRACK) and the position
                     // is 40.
                     ushort pos = (ushort)(m.WParam.ToInt32() >> SmartListView.CHECKBOX_WIDTH);

                     // Only the two thumb codes carry a position; other events report 0, and an
                     // unknown code keeps EndScroll.
                     switch (scroll)
                     {
                        case SB_LINEUP: //also SB_LINELEFT
                           st = ScrollEventType.SmallDecrement;
                           break;

                        case SB_LINEDOWN: //also SB_LINERIGHT
                           st = ScrollEventType.SmallIncrement;
                           break;

                        case SB_PAGEUP: //also SB_PAGELEFT
                           st = ScrollEventType.LargeDecrement;
                           break;

                        case SB_PAGEDOWN: //also SB_PAGERIGHT
                           st = ScrollEventType.LargeIncrement;
                           break;

                        case SB_THUMBPOSITION:
                           st = ScrollEventType.ThumbPosition;
                           newpos = pos;
                           break;

                        case SB_THUMBTRACK:
                           st = ScrollEventType.ThumbTrack;
                           newpos = pos;
                           break;

                        case SB_TOP: //also SB_LEFT
                           st = ScrollEventType.First;
                           break;

                        case SB_BOTTOM: /* also SB_RIGHT: */
                           st = ScrollEventType.Last;
                           break;

                        case SB_ENDSCROLL:
                           st = ScrollEventType.EndScroll;
                           break;

                        default:
                           break;
                     }

                     // Each event is raised only for its own direction; with only VScroll
                     // attached, horizontal messages are decoded and then dropped.
                     if (m.Msg == WM_HSCROLL && HScroll != null)
                     {
                        HScroll(this, new ScrollEventArgs(st, newpos));
                     }
                     if (m.Msg == WM_VSCROLL && VScroll != null)
                     {
                        VScroll(this, new ScrollEventArgs(st, newpos));
                     }
                  }
                  break;
               }
         }
         base.WndProc (ref m);
      }
   }
}
