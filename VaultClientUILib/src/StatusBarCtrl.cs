/*
 * Draws progress bars inside status bar panels. ProgressStatusBar takes over drawing for panels
 * whose runtime type name ends in "ProgressPanel". It fills the completed share of the panel and
 * centers a percentage over it in two colors, so the text stays readable on both the filled and
 * the empty part. ProgressPanel holds the range, the value and the colors, and starts out
 * owner-drawn so the bar receives draw calls for it. UpdateValue sets a value and repaints at
 * once.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace VaultClientUILib
{
    public class ProgressStatusBar : System.Windows.Forms.StatusBar
    {
        #region Construction

        public ProgressStatusBar()
            : base()
        {
            SizingGrip = true;
            ShowPanels = true;
        }

        #endregion

        #region Override Methods

        protected override void OnDrawItem(System.Windows.Forms.StatusBarDrawItemEventArgs e)
        {
            // Progress panels are recognized by their type name, not checked by type.
            if (e.Panel.GetType().ToString().EndsWith("ProgressPanel"))
            {
                ProgressPanel panel = (ProgressPanel)e.Panel; 

                // Only draw valid progress range
                if (panel.Value < panel.Minimum)
                {
                    base.OnDrawItem(e);
                    return;
                }

                // Find dimensions and percentage values for progress
                int maxBarLocation = (int)((double)panel.Value / panel.Maximum * panel.Width);
                SolidBrush brush = new SolidBrush(panel.ForeColor);
                Rectangle barRectangle = new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height);
                barRectangle.Width = maxBarLocation;

                // Fill background to draw the "bar" part of the status bar
                e.Graphics.FillRegion(brush, new Region(barRectangle));

                // Draw text using the "invert" technique:  render on top of status bar colors
                // (two different same size colored text overlays) using clipping to only show the right
                // text in the right area within the status bar.
                brush = new SolidBrush(panel.TextColor);
                Font progressFont = new Font(FontFamily.GenericSansSerif, 8);
                // Truncates, so 2 of 3 shows 66 %.
                int percent = (int)((double)panel.Value / panel.Maximum * 100);
                string valPercent = percent.ToString() + " %";
                SizeF textSize = e.Graphics.MeasureString(valPercent, progressFont,
                                        0, StringFormat.GenericDefault);
                int textXOffset = (int)((e.Bounds.Width - textSize.Width) / 2);
                int textYOffset = (int)((e.Bounds.Height - textSize.Height) / 2);

                // The text is drawn twice at the same spot, first clipped to the filled part in
                // TextColor, then clipped to the rest in ForeColor. Each character thus takes the
                // color that contrasts with what lies under it.
                e.Graphics.Clip = new Region(barRectangle);
                brush.Color = panel.TextColor;
                e.Graphics.DrawString(valPercent, progressFont, brush,
                    (float)(e.Bounds.Left + textXOffset),
                    (float)(e.Bounds.Top + textYOffset));

                // Draw the text over the remaining part in the bar color
                Rectangle remainingBar = new Rectangle(e.Bounds.X + barRectangle.Width, e.Bounds.Y,
                    e.Bounds.Width - barRectangle.Width, e.Bounds.Height);
                e.Graphics.Clip = new Region(remainingBar);
                brush.Color = panel.ForeColor;
                e.Graphics.DrawString(valPercent, progressFont, brush,
                    (float)(e.Bounds.Left + textXOffset),
                    (float)(e.Bounds.Top + textYOffset));

                // Restore the clipping
                e.Graphics.Clip = new Region(e.Bounds);

                brush.Dispose();
            }
            else
                base.OnDrawItem(e);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Refresh repaints at once rather than waiting for the next paint message.
        /// </summary>
        public void UpdateValue(ProgressPanel ProgressPanel, int val)
        {
            ProgressPanel.Value = val;
            Refresh();
        }

        #endregion
    }

    public class ProgressPanel : System.Windows.Forms.StatusBarPanel
    {
        #region Properties

        public ProgressPanel()
            : base()
        {
            MinWidth = 100;
            Width = 100;
            // The OwnerDraw style is what makes the status bar call OnDrawItem for this panel.
            Style = StatusBarPanelStyle.OwnerDraw;
            // ForeColor fills the completed part and TextColor writes over it; the roles swap over
            // the part not yet completed.
            ForeColor = SystemColors.Highlight;
            TextColor = SystemColors.HighlightText;
        }

        public int Minimum
        {
            get { return _minimum; }
            set { _minimum = value; }
        }

        public int Maximum
        {
            get { return _maximum; }
            set { _maximum = value; }
        }

        public int Value
        {
            get { return _value; }
            set
            {
                // Capped at Maximum; Minimum is not applied here.
                if (value > _maximum)
                    _value = _maximum;
                else
                    _value = value;
            }
        }

        public Color ForeColor
        {
            get { return _foreColor; }
            set { _foreColor = value; }
        }

        public Color TextColor
        {
            get { return _textColor; }
            set { _textColor = value; }
        }
        #endregion

        #region Data Members

        private int _minimum;
        private int _maximum = 100;
        private int _value = -1;
        private Color _foreColor;
        private Color _textColor;

        #endregion
    }
}
