/*
 * Loads a large ListView lazily: it fills the list with blank rows and fetches only the rows near
 * the scroll position, using a thread-pool worker, then swaps them in on the UI thread.
 * GlanceBarManager hooks the list view's resize, scroll, key and wheel events. It picks one run of
 * blank rows, marks it "Retrieving..." and queues GetItemsNeeded_Worker, which calls the two
 * supplied delegates and posts ReplaceItems back through BeginInvoke. GlanceBar draws a scaled map
 * of the list: gray bands for loaded rows and a blue frame for the rows in view. The manager's
 * ItemCount must be set first, because it sizes both the list and the bar's flag array. A
 * read-only colored message log and a key-filtering numeric text box follow.
 */
namespace VaultClientUILib
{
	#region Using Directives

	using System;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Threading;
	using System.Globalization;
	using System.Collections;
	using System.Resources;
	using System.Text;
	using System.Reflection;
	using System.Windows.Forms.Design;
	using VaultClientOperationsLib;

	#endregion

	/// <summary>
	/// Summary description for GlanceBar.
	/// </summary>
	public class GlanceBar : System.Windows.Forms.UserControl
	{
		#region Data Members

		/// <summary>
		/// One flag per list row, true once the row's real data has been loaded; its length is the
		/// bar's item count and scales every drawn position.
		/// </summary>
		private bool[] _known = new bool[0];
		/// <summary>
		/// First and last row index of the window in view, set by SetSelectionExtents and drawn as
		/// the blue frame.
		/// </summary>
		private int _topItem = 0;
		private int _bottomItem = 0;
		private System.Windows.Forms.PictureBox pictureBoxGlanceBar;

		private System.ComponentModel.Container components = null;

		#endregion

		#region Construction

		public GlanceBar()
		{
			InitializeComponent();
		}
		#endregion

		#region Dispose

		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		/// <summary>
		/// Nearly every property of the picture box and the control is read from the GlanceBar
		/// resources, so size, docking and images come from there; the border, names, tab stop and
		/// Paint hook are set in code.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(GlanceBar));
			this.pictureBoxGlanceBar = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// pictureBoxGlanceBar
			// 
			this.pictureBoxGlanceBar.AccessibleDescription = ((string)(resources.GetObject("pictureBoxGlanceBar.AccessibleDescription")));
			this.pictureBoxGlanceBar.AccessibleName = ((string)(resources.GetObject("pictureBoxGlanceBar.AccessibleName")));
			this.pictureBoxGlanceBar.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("pictureBoxGlanceBar.Anchor")));
			this.pictureBoxGlanceBar.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pictureBoxGlanceBar.BackgroundImage")));
			this.pictureBoxGlanceBar.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBoxGlanceBar.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("pictureBoxGlanceBar.Dock")));
			this.pictureBoxGlanceBar.Enabled = ((bool)(resources.GetObject("pictureBoxGlanceBar.Enabled")));
			this.pictureBoxGlanceBar.Font = ((System.Drawing.Font)(resources.GetObject("pictureBoxGlanceBar.Font")));
			this.pictureBoxGlanceBar.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxGlanceBar.Image")));
			this.pictureBoxGlanceBar.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("pictureBoxGlanceBar.ImeMode")));
			this.pictureBoxGlanceBar.Location = ((System.Drawing.Point)(resources.GetObject("pictureBoxGlanceBar.Location")));
			this.pictureBoxGlanceBar.Name = "pictureBoxGlanceBar";
			this.pictureBoxGlanceBar.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("pictureBoxGlanceBar.RightToLeft")));
			this.pictureBoxGlanceBar.Size = ((System.Drawing.Size)(resources.GetObject("pictureBoxGlanceBar.Size")));
			this.pictureBoxGlanceBar.SizeMode = ((System.Windows.Forms.PictureBoxSizeMode)(resources.GetObject("pictureBoxGlanceBar.SizeMode")));
			this.pictureBoxGlanceBar.TabIndex = ((int)(resources.GetObject("pictureBoxGlanceBar.TabIndex")));
			this.pictureBoxGlanceBar.TabStop = false;
			this.pictureBoxGlanceBar.Text = resources.GetString("pictureBoxGlanceBar.Text");
			this.pictureBoxGlanceBar.Visible = ((bool)(resources.GetObject("pictureBoxGlanceBar.Visible")));
			this.pictureBoxGlanceBar.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBoxGlanceBar_Paint);
			// 
			// GlanceBar
			// 
			this.AccessibleDescription = ((string)(resources.GetObject("$this.AccessibleDescription")));
			this.AccessibleName = ((string)(resources.GetObject("$this.AccessibleName")));
			this.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("$this.Anchor")));
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																	  this.pictureBoxGlanceBar});
			this.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("$this.Dock")));
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "GlanceBar";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.TabIndex = ((int)(resources.GetObject("$this.TabIndex")));
			this.Visible = ((bool)(resources.GetObject("$this.Visible")));
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Draws into an off-screen bitmap 2 pixels smaller than the picture box in each direction,
		/// leaving the fixed single border visible, then copies the finished bitmap onto the
		/// control in one call.
		/// </summary>
		private void pictureBoxGlanceBar_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			int pHeight = this.pictureBoxGlanceBar.Height - 2;
			// A box 2 pixels tall or less has no interior, and returning here avoids building a
			// Bitmap with no height.
			if (pHeight < 1) return;
			int pWidth = this.pictureBoxGlanceBar.Width - 2;
			Bitmap bm = new Bitmap(pWidth, pHeight);
			Graphics g = Graphics.FromImage(bm);

			// Fill background white
			g.FillRectangle(Brushes.White, 0, 0, pWidth, pHeight);

			int nItems = _known.Length;
			// With no items the white fill is thrown away and nothing is drawn onto the control.
			if (nItems == 0)
			{
				bm.Dispose();
				g.Dispose();
				return;
			}

			int i, k, j, tmp;

			// Shade the regions of known items
			for (i = 0; i < nItems; i++)
			{
				// Each run of consecutive loaded rows becomes one band; j stops at the first
				// unloaded row after the run, or at nItems.
				if (_known[i])
				{
					for (j = i; j < nItems; j++)
					{
						if (!_known[j])
							break;
					}

					// Example: 1000 items in 200 pixels with rows 100 to 149 loaded gives k =
					// 100/1000*200 = 20 and tmp = 150/1000*200 - 20 = 10, a 10-pixel band at y 20.
					// Runs thinner than a pixel are widened to 1 so they stay visible.
					k = (int)(float)((double)i/nItems * pHeight);
					tmp = (int)(float)((double)j/nItems * pHeight - k);
					if (tmp < 1)
						tmp = 1;

					g.FillRectangle(Brushes.LightGray, 0, k, pWidth, tmp);

					// Resumes at j; the loop's i++ then skips row j, which is already known to be
					// unloaded or past the end.
					i = j;
				}
			}

			// Draw the frame of the visible rows
            int topLocation = (int)Math.Round((double)_topItem / nItems * pHeight);
            // This is the frame's height, not a y position. Example: 1000 items, 200 pixels, rows
            // 100 to 120 in view give top 20 and height round(24 - 20) = 4. The minimum of 2 keeps
            // the frame a visible rectangle, and 1 is subtracted because DrawRectangle's outline
            // reaches one pixel past the given width and height.
            int bottomLocation = (int)Math.Round((double)_bottomItem / nItems * pHeight - topLocation);
			if (bottomLocation < 2)
				bottomLocation = 2;

            g.DrawRectangle(Pens.Blue, 0, topLocation, pWidth - 1, bottomLocation - 1);

			// Now draw the bitmap
			e.Graphics.DrawImageUnscaled(bm, 0, 0, pWidth, pHeight);

			// Clean up
			bm.Dispose();
			g.Dispose();
		}

		/// <summary>
		/// Setting the count discards all loaded flags, so every row counts as unloaded until
		/// SetItemRangeState marks it again; a negative value throws when the array is created.
		/// </summary>
		public int ItemCount
		{
			get { return _known.Length; }
			set
			{
				_known = new bool[value];
				pictureBoxGlanceBar.Invalidate();
			}
		}

        /// <summary>
        /// Marks rows topItem through bottomItem inclusive; a range reaching past the item count or
        /// given in reverse is ignored whole, not clipped.
        /// </summary>
        public void SetItemRangeState(int topItem, int bottomItem, bool known)
        {
            if (topItem >= _known.Length || bottomItem >= _known.Length || topItem > bottomItem)
                return;

            for (int i = topItem; i <= bottomItem; i++)
                _known[i] = known;

            pictureBoxGlanceBar.Invalidate();
        }

        /// <summary>
        /// Ignored when topItem is out of range or after bottomItem. bottomItem is clamped to the
        /// item count, so callers may pass one past the last row: with 50 items, (45, 60) stores 45
        /// and 50.
        /// </summary>
        public void SetSelectionExtents(int topItem, int bottomItem)
        {
            if (topItem < 0 || topItem >= _known.Length || bottomItem < 0 || topItem > bottomItem)
                return;

            _topItem = topItem;
            _bottomItem = bottomItem > _known.Length ? _known.Length : bottomItem;

            pictureBoxGlanceBar.Invalidate();
        }
	}

    /// <summary>
    /// Ties a SmartListView to a GlanceBar: it owns the event wiring and the choice of which rows
    /// to fetch. After Dispose, _listView is null, so a worker that is still running drops its
    /// result.
    /// </summary>
    public class GlanceBarManager : IDisposable
    {
        #region Data Members

        /// <summary>
        /// Has the same signature as ReplaceItems so that method can be marshalled onto the list
        /// view's thread through BeginInvoke.
        /// </summary>
        private delegate void ReplaceItemsFunc(int startIndex, ListViewItem [] items);

        private SmartListView _listView;
        private GlanceBar _glanceBar;
        /// <summary>
        /// Preferred rows per fetch; RefreshVisibleRows raises it to the visible row count when the
        /// view is taller than this.
        /// </summary>
        private int _fetchChunkSize = 200;
        /// <summary>
        /// How many rows fit in the list view, recomputed by CalculateVisibleRows on each refresh.
        /// </summary>
        private int _visibleRows;
        /// <summary>
        /// Loads raw objects for an inclusive row range off the UI thread; _createListViewItemsFunc
        /// then turns them into ListViewItems on the list view's thread.
        /// </summary>
        private GlanceBarManagerItemsNeeded _itemsNeededFunc;
        private GlanceBarManagerCreateListViewItems _createListViewItemsFunc;

        #endregion

        #region Construction

        public GlanceBarManager(SmartListView listView, GlanceBar glanceBar,
            GlanceBarManagerItemsNeeded itemsNeededFunc, GlanceBarManagerCreateListViewItems createListViewItemsFunc)
        {
            _listView = listView;
            _listView.Resize += new EventHandler(listView_Resize);
            _listView.VScroll += new ScrollEventHandler(listView_VScroll);
            _listView.KeyUp += new KeyEventHandler(listView_KeyUp);
            _listView.MouseWheel += new MouseEventHandler(listView_MouseWheel);

            _glanceBar = glanceBar;
            _glanceBar.Paint += new PaintEventHandler(glanceBar_Paint);

            _createListViewItemsFunc = createListViewItemsFunc;
            _itemsNeededFunc = itemsNeededFunc;
        }

        public void Dispose()
        {
            // Removing with fresh delegate instances works because delegates compare equal by
            // target and method.
            _listView.Resize -= new EventHandler(listView_Resize);
            _listView.VScroll -= new ScrollEventHandler(listView_VScroll);
            _listView.KeyUp -= new KeyEventHandler(listView_KeyUp);
            _listView.MouseWheel -= new MouseEventHandler(listView_MouseWheel);
            _listView = null;

            _glanceBar.Paint -= new PaintEventHandler(glanceBar_Paint);
            _glanceBar = null;

            GC.SuppressFinalize(this);
        }
        #endregion

        #region Methods and Properties

        public int FetchChunkSize
        {
            get { return _fetchChunkSize; }
            set { _fetchChunkSize = value; }
        }

        public int VisibleRows
        {
            get { return _visibleRows; }
        }

        /// <summary>
        /// Setting rebuilds the list with that many blank rows, resets the bar's flags and fetches
        /// for the current view. An empty Text is what marks a row as not yet fetched. Existing
        /// rows and the selection are lost.
        /// </summary>
        public int ItemCount
        {
            get { return _listView.Items.Count; }

            set
            {
                // Prealloc the list items first
                ListViewItem [] items = new ListViewItem[value];
                for (int i = 0; i < value; i++)
                    items[i] = new ListViewItem();

                // Wrapping the clear and add in BeginUpdate/EndUpdate lets the list repaint only
                // once.
                _listView.BeginUpdate();
                _listView.Items.Clear();
                _listView.Items.AddRange(items);
                _listView.EndUpdate();

                // Now update the total extents for the GlanceBar
                _glanceBar.ItemCount = value;

                // Finally refresh the visible rows
                RefreshVisibleRows();
            }
        }

        /// <summary>
        /// Runs on the UI thread, called directly or through BeginInvoke from the worker.
        /// Overwrites rows from startIndex onward with the fetched items, which must fit inside the
        /// list. Selection and focus are saved by index first and reapplied, because the new
        /// ListViewItem objects carry no selection state.
        /// </summary>
        public void ReplaceItems(int startIndex, ListViewItem [] items)
        {
            // Need to sync the selected items back up to the newly added ones
            ArrayList oldItems = new ArrayList(_listView.SelectedIndices);

            // Get the currently focused item index
            int iFocused = -1;
            if (_listView.FocusedItem != null)
                iFocused = _listView.FocusedItem.Index;

            // Now insert the list view items
            try
            {
                _listView.BeginUpdate();

                for (int i = 0; i < items.Length; i++)
                    _listView.Items[startIndex + i] = items[i];
            }
            finally
            {
                // In a finally block so a failed assignment never leaves the list view with
                // painting suspended.
                _listView.EndUpdate();
            }

            foreach (int i in oldItems)
                _listView.Items[i].Selected = true;

            // Update the focused item
            if (iFocused >= 0)
                _listView.Items[iFocused].Focused = true;

            // Inform the visual glance component
            _glanceBar.SetItemRangeState(startIndex, startIndex + items.Length - 1, true);
            // SetItemRangeState invalidated only the inner picture box; this repaints the bar
            // control itself, whose Paint handler moves the frame to the current view.
            _glanceBar.Invalidate();
        }

        /// <summary>
        /// Removes the rows only; the bar keeps its item count and loaded flags until ItemCount is
        /// set again.
        /// </summary>
        public void ClearItems()
        {
            _listView.Items.Clear();
            _glanceBar.Invalidate();
        }

        /// <summary>
        /// Decides whether anything must be fetched for the current scroll position. If so, it
        /// picks one contiguous run of blank rows, gives them placeholder text so later calls skip
        /// them, and queues a worker for that run. At most one run is queued per call; others are
        /// picked up on later scroll, key, wheel or resize events.
        /// </summary>
        private void RefreshVisibleRows()
        {
            if (_listView.Items.Count == 0)
                return;

            // First, recalculate the number of visible rows
            CalculateVisibleRows();

            // Figure out the visible rows based on the top index
			int iTopItem = _listView.TopItem.Index;

            // Calculate the chunk size
            int chunkSize = _fetchChunkSize;
            // Makes sure one fetch can cover a full screen of rows.
            if (chunkSize < _visibleRows)
                chunkSize = _visibleRows;

            // Figure out the indices to fetch (with a bit of up rows and a bit of down rows loaded as well)
			int startChunk = iTopItem - (int)Math.Round((float)chunkSize*0.25);
            int endChunk = iTopItem + (int)Math.Round((float)chunkSize*0.75);

            // Find the next item that is not fetched
            int startFetch = -1;
            int endFetch = -1;

            // Adjust the chunk to make sure what is on the screen falls in the chunk
            if (startChunk < 0)
                startChunk = 0;
            // If the window would end before the last visible row, which happens only when the
            // visible rows exceed three quarters of the chunk, it becomes exactly the visible
            // rows: top 0, chunk 100 and 100 visible rows give 0 to 100.
            if (endChunk < iTopItem + _visibleRows)
            {
                startChunk = iTopItem;
                endChunk = iTopItem + _visibleRows;
            }

            // Make sure chunk end is still within the bounds of the items
            if (endChunk >= _listView.Items.Count)
                endChunk = _listView.Items.Count - 1;

            // Determine if we've really got work to do
            //
            // if the row does not have the empty state then everything
            // for our work is completed.
            bool fetchNeeded = false;
            // Only the rows on screen are checked, from the top row to one past the visible count,
            // clamped to the last row. If all of them have text, nothing is fetched even when
            // nearby rows are blank.
            int maxExtent = (iTopItem + _visibleRows >= _listView.Items.Count) ?
                (_listView.Items.Count - 1) : iTopItem + _visibleRows;
            for (int i = iTopItem; i <= maxExtent; i++)
            {
                // State is an empty row
                if (_listView.Items[i].Text == String.Empty)
                {
                    fetchNeeded = true;
                    break;
                }
            }

            // Nothing to fetch
            if (!fetchNeeded)
            {
                // Nothing on screen is blank, so only the bar's frame is moved.
                RefreshSelection();
                return;
            }

            // Start as the first in the window not fetched
            for (int i = startChunk; i <= endChunk; i++)
            {
                // The first blank row inside the window starts the fetch.
                if (_listView.Items[i].Text == String.Empty)
                {
                    startFetch = i;
                    break;
                }
            }

            // No empty row in the chunk
            if (startFetch == -1)
            {
                // Here we just refresh the selection since we've fetched the items
                // in the window and just need to update the visuals
                RefreshSelection();
                return;
            }

            // Extend the fetch over the following empty rows
            maxExtent = (startFetch + chunkSize - 1 >= _listView.Items.Count) ? (_listView.Items.Count - 1) : startFetch + chunkSize - 1;
            // The run grows from startFetch across consecutive blank rows, but no further than
            // chunkSize rows or the last row.
            for (int i = startFetch; i <= maxExtent; i++)
            {
                if (_listView.Items[i].Text != String.Empty)
                    break;

                endFetch = i;
            }

            // Clamp to the end borders for the total range
            if (endFetch - startFetch < chunkSize - 1)
            {
                // When the run is shorter than a chunk, because it hit a filled row or the end of
                // the list, its start moves back to the first blank row within chunkSize - 1 rows
                // before endFetch. Example: chunk 200, last blank run 950 to 999 in 1000 rows: the
                // search starts at 800, and if 800 is blank the fetch becomes 800 to 999.
                int minimumStart = (endFetch - chunkSize + 1) >= 0 ? (endFetch - chunkSize + 1) : 0;
                for (int i = minimumStart; i <= endFetch; i++)
                {
                    if (_listView.Items[i].Text == String.Empty)
                    {
                        startFetch = i;
                        break;
                    }
                }
            }

            // Sync the selected items back up to the newly added ones
            ArrayList oldItems = new ArrayList(_listView.SelectedIndices);

            // Get the currently focused item index
            int focusedIndex = -1;
            if (_listView.FocusedItem != null)
                focusedIndex = _listView.FocusedItem.Index;

            // Now insert the list view items
            _listView.BeginUpdate();

            // The placeholder text makes these rows non-blank, so refreshes skip them while the
            // worker runs; selection and focus are then reapplied, as in ReplaceItems.
            for (int i = startFetch; i <= endFetch; i++)
                _listView.Items[i] = new ListViewItem("Retrieving...");

            _listView.EndUpdate();

            foreach (int i in oldItems)
                _listView.Items[i].Selected = true;

            // Update the focused item
            if (focusedIndex >= 0)
                _listView.Items[focusedIndex].Focused = true;

            // Dispatch to the thread pool to fill some empty spaces but let this
            // UI continue processing
			ThreadPool.QueueUserWorkItem(new WaitCallback(GetItemsNeeded_Worker),
				new GetItemsNeededData(startFetch, endFetch));
		}

		/// <summary>
		/// Queues one worker for every row, loaded or not, without placing placeholders; for an
		/// empty list the range is 0 to -1.
		/// </summary>
		public void ForceFetchAll()
		{
			// Dispatch off to the thread pool
			ThreadPool.QueueUserWorkItem(new WaitCallback(GetItemsNeeded_Worker),
				new GetItemsNeededData(0, _listView.Items.Count - 1));
		}

		/// <summary>
		/// Runs on a thread-pool thread. It calls the fetch delegate for the inclusive range,
		/// builds the ListViewItems on the list view's thread through Invoke, and posts
		/// ReplaceItems with BeginInvoke so the list changes only on the UI thread. Any exception
		/// from the delegates or the invokes is swallowed, and the rows keep their placeholder
		/// text.
		/// </summary>
		private void GetItemsNeeded_Worker(object state)
		{
			GetItemsNeededData data = (GetItemsNeededData) state;
			if (_listView != null)
			{
				if (_itemsNeededFunc != null && _createListViewItemsFunc != null)
				{
					ListViewItem [] items = null;
					try
					{
						object [] objs = _itemsNeededFunc(data.StartIndex, data.EndIndex);

						// Create the list view items properly on the list view's thread to be safe
						// (meant for the caller to this function to call ToArray on their collection)
						if (_listView.InvokeRequired)
							items = (ListViewItem []) _listView.Invoke(_createListViewItemsFunc, new object [] { objs });
						else
							items = _createListViewItemsFunc(objs);
					}
					catch (Exception)
					{
					}

                    // Fill the data
                    if (items != null)
                    {
                        try
                        {
		                    _listView.BeginInvoke(new ReplaceItemsFunc(ReplaceItems),
                                new object [] { data.StartIndex, items });
                        }
                        catch (Exception)
                        {
                        }
                    }
				}
			}
		}

		/// <summary>
		/// Visible rows = (list height - (row height + 9)) / row height, using integer division: a
		/// height of 300 and rows of 17 give (300 - 26) / 17 = 16. The result is 0 when there are
		/// no items, no top item, a zero row height, or any exception.
		/// </summary>
		private void CalculateVisibleRows()
		{
			try
			{
				if (_listView.Items.Count > 0 && _listView.TopItem != null)
				{
					if (_listView.TopItem.Bounds.Height > 0)
						_visibleRows = (_listView.Height - (_listView.TopItem.Bounds.Height + 9)) / _listView.TopItem.Bounds.Height;
                    else
                        _visibleRows = 0;
				}
				else
					_visibleRows = 0;
			}
			catch (Exception)
			{
				_visibleRows = 0;
			}
		}

		/// <summary>
		/// Sets the frame from the top row to the top row plus the visible count;
		/// SetSelectionExtents clamps that end to the item count.
		/// </summary>
		private void RefreshSelection()
		{
			if (_listView.Items.Count > 0)
				_glanceBar.SetSelectionExtents(_listView.TopItem.Index, _listView.TopItem.Index + _visibleRows);
		}

		/// <summary>
		/// Every repaint of the bar control re-syncs its frame with the list view's current top
		/// row.
		/// </summary>
		private void glanceBar_Paint(object sender, PaintEventArgs e)
		{
			RefreshSelection();
		}

		private void listView_Resize(object sender, EventArgs e)
		{
			RefreshVisibleRows();
		}

		/// <summary>
		/// While the thumb is dragged, only the bar is repainted, which moves its frame through
		/// glanceBar_Paint; fetching waits until the scroll ends.
		/// </summary>
		private void listView_VScroll(object sender, ScrollEventArgs e)
		{
			if (e.Type == ScrollEventType.EndScroll)
			{
				RefreshVisibleRows();
			}
			else if (e.Type == ScrollEventType.ThumbTrack)
			{
				// Update the GlanceBar
                _glanceBar.Invalidate();
			}
		}

		/// <summary>
		/// Only navigation keys move the view, so only they trigger a refresh.
		/// </summary>
		private void listView_KeyUp(object sender, KeyEventArgs e)
		{
			// Check for scroll item events
			if (e.KeyCode == Keys.PageDown ||
                e.KeyCode == Keys.PageUp ||
                e.KeyCode == Keys.Home ||
                e.KeyCode == Keys.End ||
                e.KeyCode == Keys.Up ||
                e.KeyCode == Keys.Down)
			{
				// Now that the view has been scrolled by the event, refresh and set
                // appropriate data
				RefreshVisibleRows();
			}
		}

		private void listView_MouseWheel(object sender, MouseEventArgs e)
		{
			RefreshVisibleRows();
		}
		#endregion
	}

    /// <summary>
    /// Carries the inclusive row range to the worker through the thread pool's single state object.
    /// </summary>
    internal class GetItemsNeededData
    {
        public GetItemsNeededData(int startIndex, int endIndex)
        {
            StartIndex = startIndex;
            EndIndex = endIndex;
        }

        public int StartIndex;
        public int EndIndex;
    }

	#region UI Controls

	public class MessagesTextBox : System.Windows.Forms.RichTextBox
	{
		#region Data

		private System.Windows.Forms.ContextMenu _contextMenu = new ContextMenu();
		/// <summary>
		/// Shared by all instances; the three fonts are identical, so message levels differ only in
		/// color.
		/// </summary>
		private static System.Drawing.Font _defaultFont = new Font(FontFamily.GenericSansSerif, 9);
		private static System.Drawing.Color _defaultColor = Color.Black;
		private static System.Drawing.Font _errorFont = new Font(FontFamily.GenericSansSerif, 9);
		private static System.Drawing.Color _errorColor = Color.Red;
		private static System.Drawing.Font _warningFont = new Font(FontFamily.GenericSansSerif, 9);
		private static System.Drawing.Color _warningColor = Color.DarkOrange;
		/// <summary>
		/// Supplies the localized captions of the context menu items.
		/// </summary>
		public static System.Resources.ResourceManager Resources = new System.Resources.ResourceManager("VaultClientUILib.Resources.MessagesTextBox.ControlStrings", System.Reflection.Assembly.GetExecutingAssembly());
		#endregion

		#region Construction

		public MessagesTextBox() : base()
		{
			ReadOnly = true;
			ScrollBars = RichTextBoxScrollBars.ForcedBoth;
			HideSelection = false;
			Multiline = true;
			WordWrap = false;
			BackColor = SystemColors.Window;

			ContextMenu = _contextMenu;
			_contextMenu.Popup += new EventHandler(contextMenu_Popup);
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		#endregion

		#region Methods

		/// <summary>
		/// Each AppendText is preceded by the style it should take: the timestamp in the default
		/// style, then the message in its level's font and color. Levels other than the three
		/// listed keep the default style.
		/// </summary>
		public void Write(ProgressMessage msg)
		{
			SelectionFont = _defaultFont;
			SelectionColor = _defaultColor;
			AppendText("[" + msg.When.ToString() + "] ");
			switch (msg.Level)
			{
				case ProgressMessage.MessageLevel.Information:
				{
					SelectionFont = _defaultFont;
					SelectionColor = _defaultColor;
					break;
				}
				case ProgressMessage.MessageLevel.Error:
				{
					SelectionFont = _errorFont;
					SelectionColor = _errorColor;
					break;
				}
				case ProgressMessage.MessageLevel.Warning:
				{
					SelectionFont = _warningFont;
					SelectionColor = _warningColor;
					break;
				}
			}
			AppendText(msg.Message + "\r\n");
		}

		/// <summary>
		/// Appends every message in one call in the default style, with no color per level; an
		/// empty list appends nothing. Each element is cast to ProgressMessage by the foreach.
		/// </summary>
		public void Write(ArrayList aMsgs)
		{
			SelectionFont = _defaultFont;
			SelectionColor = _defaultColor;

			StringBuilder s = new StringBuilder();
			foreach (ProgressMessage msg in aMsgs)
				s.AppendFormat("[{0}] {1}\r\n", msg.When, msg.Message);

			if (s.Length > 0)
				AppendText(s.ToString());
		}
		#endregion

		#region Correlating Event Handlers

		/// <summary>
		/// The menu is rebuilt on every opening, so its enabled states match the current text. Copy
		/// needs a selection, Select All is off when everything is already selected, and Clear All
		/// needs some text.
		/// </summary>
		private void contextMenu_Popup(object sender, EventArgs e)
		{
			MenuItem item = null;
			_contextMenu.MenuItems.Clear();

			// Copy
			item = new MenuItem(Resources.GetString("contextMenu_Copy"), new EventHandler(contextMenu_Copy));
			if (SelectionLength == 0)
				item.Enabled = false;
			_contextMenu.MenuItems.Add(item);

			_contextMenu.MenuItems.Add(new MenuItem("-"));

			// Select All
			item = new MenuItem(Resources.GetString("contextMenu_SelectAll"), new EventHandler(contextMenu_SelectAll));
			if (SelectionLength == Text.Length)
				item.Enabled = false;
			_contextMenu.MenuItems.Add(item);

			_contextMenu.MenuItems.Add(new MenuItem("-"));

			// Clear All
			item = new MenuItem(Resources.GetString("contextMenu_ClearAll"), new EventHandler(contextMenu_ClearAll));
			if (Text.Length == 0)
				item.Enabled = false;
			_contextMenu.MenuItems.Add(item);
		}

		private void contextMenu_Copy(object sender, EventArgs e)
		{
			Copy();
		}

		private void InitializeComponent()
		{
		}

		private void contextMenu_SelectAll(object sender, EventArgs e)
		{
			SelectAll();
		}

		private void contextMenu_ClearAll(object sender, EventArgs e)
		{
			Clear();
		}
		#endregion
	}

	public class NumericTextBox: System.Windows.Forms.TextBox
	{
		private bool _bAllowSpace = false;

		[Browsable(true),
		DefaultValue(false),
		Description("When 'true', space (' ') is a valid character."),
		Category("Behavior")]
		public bool AllowSpace
		{
			get { return _bAllowSpace; }
			set { _bAllowSpace = value; }
		}

		/// <summary>
		/// Empty text gives 0; otherwise double.Parse throws on text that is not a number.
		/// </summary>
		public double ToDouble()
		{
			double retVal = 0;

			string s = this.Text;
			if (s.Length > 0)
				retVal = double.Parse(s);

			return retVal;
		}

		public long ToLong()
		{
			long retVal = 0;

			string s = this.Text;
			if (s.Length > 0)
				retVal = long.Parse(s);

			return retVal;
		}

		/// <summary>
		/// Lets through digits, Backspace, the current culture's decimal separator, group separator
		/// and negative sign, plus space when AllowSpace is set. Any other key is marked Handled,
		/// so the text box never inserts it.
		/// </summary>
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);

            // Save a local copy of the format info
            System.Globalization.NumberFormatInfo formatInfo =
                System.Globalization.CultureInfo.CurrentCulture.NumberFormat;

            // Get the valid characters
            string decimalSeparatorToUse = formatInfo.NumberDecimalSeparator;
            string numberGroupSeparatorToUse = formatInfo.NumberGroupSeparator;
            string negativeSignToUse = formatInfo.NegativeSign;

            // Get the string representation of the key character
            string charToCheck = e.KeyChar.ToString();

            //  check for decimal
            if (!Char.IsDigit(e.KeyChar) &&
                e.KeyChar != (char)Keys.Back &&
                !charToCheck.Equals(decimalSeparatorToUse) &&
                !charToCheck.Equals(numberGroupSeparatorToUse) &&
                !charToCheck.Equals(negativeSignToUse)) {

                if (!_bAllowSpace || e.KeyChar != ' ')
				    e.Handled = true;
            }
		}
	}
	#endregion
}
