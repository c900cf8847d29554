// Stand-in for ActiproSoftware.Wizard.Wizard (Actipro wizard control library): a control that
// shows one of its pages at a time, with a header for interior pages and Back / Next / Finish /
// Cancel / Help buttons below, built on plain WinForms controls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ActiproSoftware.Wizard
{
    /// <summary>
    /// A wizard: pages selected one at a time, Back going to the page shown before.
    /// </summary>
    public class Wizard : ContainerControl
    {
        #region Layout constants

        /// <summary>Height of the button bar at the bottom.</summary>
        private const int BUTTON_BAR_HEIGHT = 38;
        /// <summary>Height of the header drawn above interior pages.</summary>
        private const int HEADER_HEIGHT = 65;
        /// <summary>Top of an interior page.</summary>
        private const int INTERIOR_TOP = 82;
        /// <summary>Left and right margin of an interior page.</summary>
        private const int INTERIOR_MARGIN = 17;
        /// <summary>Gap between an interior page and the button bar.</summary>
        private const int INTERIOR_BOTTOM_GAP = 21;
        private const int BUTTON_WIDTH = 75;
        private const int BUTTON_HEIGHT = 23;
        private const int BUTTON_GAP = 8;

        #endregion

        private readonly WizardPageCollection _pages;
        private readonly Stack<WizardPage> _history = new Stack<WizardPage>();
        private readonly Button _btnBack;
        private readonly Button _btnNext;
        private readonly Button _btnFinish;
        private readonly Button _btnCancel;
        private readonly Button _btnHelp;
        private WizardPage _selectedPage;
        private Image _headerImage;
        private Font _pageCaptionFont;
        private Font _defaultCaptionFont;
        private FlatStyle _buttonFlatStyle = FlatStyle.Standard;
        private WizardCancelButtonDefault _formCancelButton = WizardCancelButtonDefault.Disabled;
        private bool _bSetFormTitleBarText;

        #region Events

        /// <summary>Raised after another page is selected.</summary>
        public event EventHandler AfterPageSelect;
        /// <summary>Raised when Back is clicked; unless cancelled, the previous page is selected.</summary>
        public event WizardPageCancelEventHandler BackButtonClick;
        /// <summary>Raised when Next is clicked; unless cancelled, the next page is selected.</summary>
        public event WizardPageCancelEventHandler NextButtonClick;
        /// <summary>Raised when Finish is clicked.</summary>
        public event EventHandler FinishButtonClick;
        /// <summary>Raised when Cancel is clicked (or Escape pressed, when FormCancelButton is Enabled).</summary>
        public event EventHandler CancelButtonClick;
        /// <summary>Raised when Help is clicked.</summary>
        public event EventHandler HelpButtonClick;

        #endregion

        public Wizard()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
            _pages = new WizardPageCollection(this);

            _btnBack = CreateButton("< &Back", delegate { OnBackButtonClick(); });
            _btnNext = CreateButton("&Next >", delegate { OnNextButtonClick(); });
            _btnFinish = CreateButton("&Finish", delegate { OnFinishButtonClick(EventArgs.Empty); });
            _btnCancel = CreateButton("Cancel", delegate { OnCancelButtonClick(EventArgs.Empty); });
            _btnHelp = CreateButton("&Help", delegate { OnHelpButtonClick(EventArgs.Empty); });
            Controls.AddRange(Buttons());
            UpdateButtons();
        }

        #region Properties

        /// <summary>The pages, in the order Next goes through them.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public WizardPageCollection Pages
        {
            get { return _pages; }
        }

        /// <summary>
        /// The page shown. Setting it to a page shown before goes back to it (as Back does);
        /// setting any other page goes forward, so Back returns to the page shown now.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public WizardPage SelectedPage
        {
            get { return _selectedPage; }
            set
            {
                if (value == _selectedPage)
                    return;
                if (value != null && !_pages.Contains(value))
                    throw new ArgumentException("The page is not one of the wizard's pages.", "value");
                if (value != null && _history.Contains(value))
                {
                    while (_history.Peek() != value)
                        _history.Pop();
                    _history.Pop();
                }
                else if (_selectedPage != null)
                {
                    _history.Push(_selectedPage);
                }
                SelectPage(value);
            }
        }

        /// <summary>Index of the selected page in Pages (-1 when none).</summary>
        [Browsable(false)]
        public int SelectedIndex
        {
            get { return _selectedPage == null ? -1 : _pages.IndexOf(_selectedPage); }
        }

        /// <summary>Image drawn at the right of the header of interior pages.</summary>
        [DefaultValue(null)]
        public Image HeaderImage
        {
            get { return _headerImage; }
            set { _headerImage = value; Invalidate(); }
        }

        /// <summary>Font of the page caption in the header (bold of the control's font when not set).</summary>
        public Font PageCaptionFont
        {
            get
            {
                if (_pageCaptionFont != null)
                    return _pageCaptionFont;
                if (_defaultCaptionFont == null)
                    _defaultCaptionFont = new Font(Font, FontStyle.Bold);
                return _defaultCaptionFont;
            }
            set { _pageCaptionFont = value; Invalidate(); }
        }

        /// <summary>Flat style of the buttons.</summary>
        [DefaultValue(FlatStyle.Standard)]
        public FlatStyle ButtonFlatStyle
        {
            get { return _buttonFlatStyle; }
            set
            {
                _buttonFlatStyle = value;
                foreach (Button b in Buttons())
                    b.FlatStyle = value;
            }
        }

        /// <summary>Whether Escape acts as the Cancel button.</summary>
        [DefaultValue(WizardCancelButtonDefault.Disabled)]
        public WizardCancelButtonDefault FormCancelButton
        {
            get { return _formCancelButton; }
            set { _formCancelButton = value; }
        }

        /// <summary>When true, the form's title bar shows the selected page's PageTitleBarText.</summary>
        [DefaultValue(false)]
        public bool SetFormTitleBarText
        {
            get { return _bSetFormTitleBarText; }
            set { _bSetFormTitleBarText = value; ApplyTitleBarText(); }
        }

        public Color BackButtonBackColor
        {
            get { return _btnBack.BackColor; }
            set { _btnBack.BackColor = value; }
        }

        public Color NextButtonBackColor
        {
            get { return _btnNext.BackColor; }
            set { _btnNext.BackColor = value; }
        }

        public Color FinishButtonBackColor
        {
            get { return _btnFinish.BackColor; }
            set { _btnFinish.BackColor = value; }
        }

        public Color CancelButtonBackColor
        {
            get { return _btnCancel.BackColor; }
            set { _btnCancel.BackColor = value; }
        }

        public Color HelpButtonBackColor
        {
            get { return _btnHelp.BackColor; }
            set { _btnHelp.BackColor = value; }
        }

        #endregion

        #region Navigation

        /// <summary>
        /// Goes to the page after the selected one in Pages. Returns false on the last page.
        /// </summary>
        public bool SelectNextPage()
        {
            int nIndex = SelectedIndex;
            if (nIndex + 1 >= _pages.Count)
                return false;
            SelectedPage = _pages[nIndex + 1];
            return true;
        }

        /// <summary>
        /// Goes back to the page shown before the selected one (the previous page in Pages when
        /// the wizard has not been through another). Returns false on the first page.
        /// </summary>
        public bool SelectPreviousPage()
        {
            if (_history.Count > 0)
            {
                SelectPage(_history.Pop());
                return true;
            }
            int nIndex = SelectedIndex;
            if (nIndex <= 0)
                return false;
            SelectPage(_pages[nIndex - 1]);
            return true;
        }

        protected virtual void OnBackButtonClick()
        {
            WizardPageCancelEventArgs e = new WizardPageCancelEventArgs(_selectedPage);
            if (BackButtonClick != null)
                BackButtonClick(this, e);
            if (!e.Cancel)
                SelectPreviousPage();
        }

        protected virtual void OnNextButtonClick()
        {
            WizardPageCancelEventArgs e = new WizardPageCancelEventArgs(_selectedPage);
            if (NextButtonClick != null)
                NextButtonClick(this, e);
            if (!e.Cancel)
                SelectNextPage();
        }

        protected virtual void OnFinishButtonClick(EventArgs e)
        {
            if (FinishButtonClick != null)
                FinishButtonClick(this, e);
        }

        protected virtual void OnCancelButtonClick(EventArgs e)
        {
            if (CancelButtonClick != null)
                CancelButtonClick(this, e);
        }

        protected virtual void OnHelpButtonClick(EventArgs e)
        {
            if (HelpButtonClick != null)
                HelpButtonClick(this, e);
        }

        protected virtual void OnAfterPageSelect(EventArgs e)
        {
            if (AfterPageSelect != null)
                AfterPageSelect(this, e);
        }

        /// <summary>Shows the page, hides the others and raises AfterPageSelect.</summary>
        private void SelectPage(WizardPage page)
        {
            _selectedPage = page;
            foreach (WizardPage p in _pages)
                p.Visible = (p == page);
            RefreshSelectedPage(true);
            if (page != null)
                page.SelectNextControl(page, true, true, true, false);
            OnAfterPageSelect(EventArgs.Empty);
        }

        #endregion

        #region Pages, buttons, layout and painting

        internal void OnPageAdded(WizardPage page)
        {
            if (page.Parent != this)
                Controls.Add(page);
            page.Visible = false;
            if (_selectedPage == null)
            {
                _selectedPage = page;
                page.Visible = true;
            }
            RefreshSelectedPage(true);
        }

        internal void OnPageRemoved(WizardPage page)
        {
            Controls.Remove(page);
            List<WizardPage> kept = new List<WizardPage>(_history);
            kept.Remove(page);
            _history.Clear();
            for (int i = kept.Count - 1; i >= 0; i--)
                _history.Push(kept[i]);
            if (_selectedPage == page)
                SelectPage(_pages.Count > 0 ? _pages[0] : null);
            else
                RefreshSelectedPage(true);
        }

        /// <summary>Updates buttons, header and layout after the selected page or one of its settings changed.</summary>
        internal void RefreshSelectedPage(bool bLayout)
        {
            UpdateButtons();
            ApplyTitleBarText();
            if (bLayout)
                PerformLayout();
            Invalidate();
        }

        private void UpdateButtons()
        {
            int nIndex = SelectedIndex;
            WizardPage page = _selectedPage;
            _btnBack.Enabled = page != null && IsEnabled(page.BackButtonEnabled, _history.Count > 0 || nIndex > 0);
            _btnNext.Enabled = page != null && IsEnabled(page.NextButtonEnabled, nIndex + 1 < _pages.Count);
            _btnFinish.Enabled = page != null && IsEnabled(page.FinishButtonEnabled, nIndex == _pages.Count - 1);
            _btnCancel.Enabled = page == null || IsEnabled(page.CancelButtonEnabled, true);
            _btnHelp.Enabled = page == null || IsEnabled(page.HelpButtonEnabled, true);
        }

        private static bool IsEnabled(WizardButtonEnabledDefault setting, bool bDefault)
        {
            return setting == WizardButtonEnabledDefault.Default ? bDefault : setting == WizardButtonEnabledDefault.True;
        }

        private void ApplyTitleBarText()
        {
            Form form = FindForm();
            if (_bSetFormTitleBarText && form != null && _selectedPage != null)
                form.Text = _selectedPage.PageTitleBarText;
        }

        private Button CreateButton(string strText, EventHandler onClick)
        {
            Button b = new Button();
            b.Text = strText;
            b.Size = new Size(BUTTON_WIDTH, BUTTON_HEIGHT);
            b.FlatStyle = _buttonFlatStyle;
            b.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            b.Click += onClick;
            return b;
        }

        private Button[] Buttons()
        {
            return new Button[] { _btnBack, _btnNext, _btnFinish, _btnCancel, _btnHelp };
        }

        /// <summary>Escape clicks Cancel when FormCancelButton is Enabled.</summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Escape && _formCancelButton == WizardCancelButtonDefault.Enabled && _btnCancel.Enabled)
            {
                _btnCancel.PerformClick();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            Size size = ClientSize;
            int nBarTop = size.Height - BUTTON_BAR_HEIGHT;
            int y = nBarTop + (BUTTON_BAR_HEIGHT - _btnCancel.Height) / 2;

            // Cancel at the right, Finish and Next before it, Back touching Next; Help at the left.
            // The buttons' own widths count, as the form's scaling may have widened them.
            int x = size.Width - BUTTON_GAP - _btnCancel.Width;
            _btnCancel.Location = new Point(x, y);
            x -= BUTTON_GAP + _btnFinish.Width;
            _btnFinish.Location = new Point(x, y);
            x -= BUTTON_GAP + _btnNext.Width;
            _btnNext.Location = new Point(x, y);
            x -= _btnBack.Width;
            _btnBack.Location = new Point(x, y);
            _btnHelp.Location = new Point(BUTTON_GAP, y);

            foreach (WizardPage page in _pages)
            {
                if (page.IsInteriorPage)
                    page.Bounds = new Rectangle(INTERIOR_MARGIN, INTERIOR_TOP,
                        Math.Max(0, size.Width - 2 * INTERIOR_MARGIN),
                        Math.Max(0, nBarTop - INTERIOR_BOTTOM_GAP - INTERIOR_TOP));
                else
                    page.Bounds = new Rectangle(0, 0, size.Width, Math.Max(0, nBarTop));
            }
        }

        protected override void OnFontChanged(EventArgs e)
        {
            if (_defaultCaptionFont != null)
            {
                _defaultCaptionFont.Dispose();
                _defaultCaptionFont = null;
            }
            base.OnFontChanged(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            Size size = ClientSize;
            int nBarTop = size.Height - BUTTON_BAR_HEIGHT;

            if (_selectedPage != null && _selectedPage.IsInteriorPage)
            {
                Rectangle header = new Rectangle(0, 0, size.Width, HEADER_HEIGHT);
                g.FillRectangle(SystemBrushes.Window, header);
                int nTextRight = size.Width - INTERIOR_MARGIN;
                if (_headerImage != null)
                {
                    int nImgHeight = Math.Min(_headerImage.Height, HEADER_HEIGHT - 8);
                    int nImgWidth = _headerImage.Width * nImgHeight / Math.Max(1, _headerImage.Height);
                    Rectangle img = new Rectangle(size.Width - nImgWidth - 8, (HEADER_HEIGHT - nImgHeight) / 2, nImgWidth, nImgHeight);
                    g.DrawImage(_headerImage, img);
                    nTextRight = img.Left - 8;
                }
                Font captionFont = PageCaptionFont;
                TextRenderer.DrawText(g, _selectedPage.PageCaption, captionFont,
                    new Rectangle(INTERIOR_MARGIN, 10, Math.Max(0, nTextRight - INTERIOR_MARGIN), captionFont.Height + 2),
                    SystemColors.WindowText, TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
                int nDescTop = 12 + captionFont.Height;
                TextRenderer.DrawText(g, _selectedPage.PageDescription, Font,
                    new Rectangle(2 * INTERIOR_MARGIN, nDescTop, Math.Max(0, nTextRight - 2 * INTERIOR_MARGIN), Math.Max(0, HEADER_HEIGHT - nDescTop - 2)),
                    SystemColors.WindowText, TextFormatFlags.Left | TextFormatFlags.WordBreak | TextFormatFlags.EndEllipsis);
                g.DrawLine(SystemPens.ControlDark, 0, HEADER_HEIGHT, size.Width, HEADER_HEIGHT);
                g.DrawLine(SystemPens.ControlLightLight, 0, HEADER_HEIGHT + 1, size.Width, HEADER_HEIGHT + 1);
            }

            g.DrawLine(SystemPens.ControlDark, 0, nBarTop, size.Width, nBarTop);
            g.DrawLine(SystemPens.ControlLightLight, 0, nBarTop + 1, size.Width, nBarTop + 1);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _defaultCaptionFont != null)
                _defaultCaptionFont.Dispose();
            base.Dispose(disposing);
        }

        #endregion
    }
}
