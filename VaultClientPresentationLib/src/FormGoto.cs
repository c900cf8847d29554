/*
 * Modal goto dialog that wraps one GotoControl: the constructor passes it the project ID and
 * listens for its goto event, and callers then read the item type, item ID and query filter, all
 * forwarded from that control.
 */
using MantisLib;
using System;
using System.Windows.Forms;

namespace VaultClientPresentationLib
{
    public partial class FormGoto : Form
    {
        #region Properties

        public QueryActionType GotoItemType
        {
            get { return gotoControl1.GotoItemType; }
        }

        public int ItemID
        {
            get 
            {
                return gotoControl1.ItemID;
            }
        }

        public MantisItemQueryFilter QueryFilter
        {
            get 
            {
                return gotoControl1.QueryFilter;
            }
        }
        #endregion

        #region Ctor(s)

        public FormGoto(int pid)
        {
            InitializeComponent();

            gotoControl1.ProjectID = pid;
            gotoControl1.NotifyGotoButtonClicked +=
                new GotoControl.GotoButtonClicked(gotoControl1_NotifyGotoButtonClicked);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Closing with OK tells the caller of ShowDialog that the goto values are ready to read.
        /// </summary>
        private void gotoControl1_NotifyGotoButtonClicked()
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void FormGoto_Load(object sender, EventArgs e)
        {

        }

        #endregion
    }
}
