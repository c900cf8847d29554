/*
 * A user control that edits one DateTime through two pickers side by side: a custom-formatted date
 * picker on the left and an up-down time picker on the right. Value joins the date part of the
 * first with the time of day of the second, and setting Value writes the same DateTime into both.
 * A change in either picker is passed on through ValueChanged.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace VaultClientUILib
{
	public class DateAndTimePicker : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.DateTimePicker dtpDate;
		private System.Windows.Forms.DateTimePicker dtpTime;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;

		public DateAndTimePicker()
		{
			InitializeComponent();
			Font = SystemFonts.DefaultFont;
			Value = DateTime.Now;
		}

		[
			Browsable(false),
			Description("Gets or sets the date/time valued assigned to the control")
		]
		public DateTime Value
		{
			get 
			{
				DateTime dt = this.dtpDate.Value;
				TimeSpan ts = this.dtpTime.Value.TimeOfDay;
				// The Kind is taken from the time picker, never from the date picker.
				return new DateTime(dt.Year, dt.Month, dt.Day,
					ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds, this.dtpTime.Value.Kind);
			}
			set 
			{
				// Both pickers are assigned, so ValueChanged can be raised twice, once by each
				// picker whose value actually changes.
				dtpDate.Value = dtpTime.Value = value;
			}
		}

		/// <summary>occurs when the value contained within the control change</summary>
		public event EventHandler ValueChanged;
		
		public void SetDate(int year, int month, int day)
		{
			TimeSpan ts = this.dtpTime.Value.TimeOfDay;
			DateTime dt = new DateTime(year, month, day, ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds, this.dtpTime.Value.Kind);
			Value = dt;
		}

		public void SetTime(int hour, int min, int second, int millisecond, DateTimeKind kind)
		{
			DateTime dt = dtpDate.Value;
			DateTime newTime = new DateTime(dt.Year, dt.Month, dt.Day, 
				hour, min, second, millisecond, kind);
			Value = newTime;
		}
		
		private void dtpDate_ValueChanged(object sender, EventArgs e)
		{
			// The sender passed on is the inner DateTimePicker, not this control.
			if( ValueChanged != null )
				ValueChanged(sender, e);
		}

		private void dtpTime_ValueChanged(object sender, EventArgs e)
		{
			if( ValueChanged != null )
				ValueChanged(sender, e);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.dtpDate = new System.Windows.Forms.DateTimePicker();
			this.dtpTime = new System.Windows.Forms.DateTimePicker();
			this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.tableLayoutPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// dtpDate
			// 
			this.dtpDate.CustomFormat = "MMM  dd, yyyy";
			this.dtpDate.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dtpDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.dtpDate.Location = new System.Drawing.Point(3, 3);
			this.dtpDate.Name = "dtpDate";
			this.dtpDate.Size = new System.Drawing.Size(117, 20);
			this.dtpDate.TabIndex = 0;
			this.dtpDate.ValueChanged += new System.EventHandler(this.dtpDate_ValueChanged);
			// 
			// dtpTime
			// 
			this.dtpTime.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dtpTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
			this.dtpTime.Location = new System.Drawing.Point(126, 3);
			this.dtpTime.Name = "dtpTime";
			this.dtpTime.ShowUpDown = true;
			this.dtpTime.Size = new System.Drawing.Size(117, 20);
			this.dtpTime.TabIndex = 1;
			this.dtpTime.ValueChanged += new System.EventHandler(this.dtpTime_ValueChanged);
			// 
			// tableLayoutPanel
			// 
			this.tableLayoutPanel.ColumnCount = 2;
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel.Controls.Add(this.dtpTime, 1, 0);
			this.tableLayoutPanel.Controls.Add(this.dtpDate, 0, 0);
			this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			this.tableLayoutPanel.RowCount = 1;
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel.Size = new System.Drawing.Size(246, 29);
			this.tableLayoutPanel.TabIndex = 2;
			// 
			// DateAndTimePicker
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.Controls.Add(this.tableLayoutPanel);
			this.Name = "DateAndTimePicker";
			this.Size = new System.Drawing.Size(246, 29);
			this.tableLayoutPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
