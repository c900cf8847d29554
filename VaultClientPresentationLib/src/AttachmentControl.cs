/*
 * Shows a message's attachments in a read-only grid and collects the user's pending changes
 * without storing them. Init binds an existing attachment collection and replaces the added list.
 * Files chosen in a dialog, pasted from the clipboard or dropped on the grid all end in
 * AddFiles(string[], string), which adds a new MantisItemAttachmentFullDetail row and records it
 * in AddedAttachments. Deleting a stored row records it in DeletedAttachments instead. The owner
 * reads those collections and SelectedAttachments, reacts to the Notify events, and does all
 * viewing and fetching itself in its handlers for NotifyViewButtonClicked and
 * NotifyGetButtonClicked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using MantisLib;

namespace VaultClientPresentationLib
{
    public partial class AttachmentControl : UserControl
    {
        #region Delegates

        public delegate void AttachementsAddedEvent();
        public delegate void AttachmentsDeletedEvent();

        #endregion

        #region Events

        /// <summary>
        /// Raised once after each batch of files is added, not once per file.
        /// </summary>
        public event AttachementsAddedEvent NotifyAttachmentsAdded;
        public event AttachmentsDeletedEvent NotifyAttachmentsDeleted;
        /// <summary>
        /// Raised by both the View menu item and a double-click on the grid; the control forwards
        /// the original sender and arguments and does nothing else itself.
        /// </summary>
        public event EventHandler NotifyViewButtonClicked;
        /// <summary>
        /// Raised by the Get menu item, which EnableDisableButtons enables only when no unsaved row
        /// is selected.
        /// </summary>
        public event EventHandler NotifyGetButtonClicked;

        #endregion

        #region Variables and Properties

        /// <summary>
        /// Message ID stamped on every attachment created by AddFiles; it stays 0 until Init sets
        /// it.
        /// </summary>
        private int _nMsgID = 0;
        /// <summary>
        /// Used for temp paths and error display, so it must be set through Gci before images are
        /// added or before any add or remove on the binding source can fail.
        /// </summary>
        private GUIClientInstance _gci;

        private MantisItemAttachmentColl _attachments = new MantisItemAttachmentColl();
        /// <summary>
        /// Items added in this session and not yet stored; DeleteFiles takes an entry out again
        /// when its row is deleted before saving.
        /// </summary>
        private MantisItemAttachmentFullDetailColl _addedAttachments = new MantisItemAttachmentFullDetailColl();
        /// <summary>
        /// Stored items the user removed; Init does not clear this list.
        /// </summary>
        private MantisItemAttachmentColl _deletedAttachments = new MantisItemAttachmentColl();

        public GUIClientInstance Gci
        {
            set { _gci = value; }
        }

        [Browsable(false)]
        public MantisItemAttachmentColl SelectedAttachments
        {
            get
            {
                // A new collection is built on each read, in the grid's SelectedRows order; every
                // bound row is cast to MantisItemAttachment, so stored and newly added items both
                // appear.
                MantisItemAttachmentColl mac = new MantisItemAttachmentColl();

                if(dataGridViewAttachments.SelectedRows != null && 
                    dataGridViewAttachments.SelectedRows.Count > 0)
                {
                    for(int i=0;i<dataGridViewAttachments.SelectedRows.Count;++i)
                    {
                        Object dataBoundItem = dataGridViewAttachments.SelectedRows[i].DataBoundItem;

                        MantisItemAttachment mia = (MantisItemAttachment)dataBoundItem;

                        mac.Add(mia);
                    }
                }

                return mac;
            }
        }

        [Browsable(false)]
        public MantisItemAttachmentFullDetailColl AddedAttachments
        {
            get { return _addedAttachments; }
        }

        [Browsable(false)]
        public MantisItemAttachmentColl DeletedAttachments
        {
            get { return _deletedAttachments; }
        }

        #endregion

        #region Ctor(s)

        public AttachmentControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Event Handlers

        private void buttonAdd_Click(object sender, EventArgs e)
        {
            FormAddAttachment formAttachment = new FormAddAttachment();

            // If we have clicked the button to 
            //  open the file, and specified at least
            //  one, let's go ahead and add it
            if (formAttachment.ShowDialog() == DialogResult.OK)
            {
                // A dialog confirmed with no files adds nothing and raises no event.
                if(formAttachment.FilePaths.Length > 0)
                {
                    AddFiles(formAttachment.FilePaths,
                        formAttachment.Description);
                }
            }
        }

        private void AddFiles(string[] filePaths, string description)
        {
            string filename;

            // Each path becomes its own attachment sharing the one description; the attachment's
            // file name is the last path segment, e.g. C:\logs\run.txt gives run.txt, while
            // LocalPath keeps the full path.
            foreach(string fp in filePaths)
            {
                filename = Path.GetFileName(fp);

                MantisItemAttachmentFullDetail mia =
                    new MantisItemAttachmentFullDetail(_nMsgID, filename, fp, description);
                
                mia.LocalPath = fp;
                
                // A failure to add the row is shown to the user, but the item is still recorded in
                // AddedAttachments below.
                try
                {
                    mantisItemAttachmentBindingSource.Add(mia);
                }
                catch(Exception e)
                {
                    _gci.ShowCommandException(e);
                }
                
                AddedAttachments.Add(mia);
            }

            if (NotifyAttachmentsAdded != null)
                NotifyAttachmentsAdded();
        }

        /// <summary>
        /// Removes the row from the grid. A stored item is recorded in DeletedAttachments so the
        /// owner can apply the removal later; one added in this session leaves AddedAttachments.
        /// </summary>
        private void DeleteFiles(MantisItemAttachment mia)
        {
            try
            {
                mantisItemAttachmentBindingSource.Remove(mia);
            }
            catch(Exception exc)
            {
                _gci.ShowCommandException(exc);
            }

            if (mia is MantisItemAttachmentFullDetail)
                AddedAttachments.Remove((MantisItemAttachmentFullDetail)mia);
            else
                DeletedAttachments.Add(mia);
            
            if (NotifyAttachmentsDeleted != null)
                NotifyAttachmentsDeleted();
        }

        private void buttonAddFromClipboard_Click(object sender, EventArgs e)
        {
            // An image on the clipboard takes precedence over a file list; if the clipboard holds
            // neither, the click does nothing.
            if(Clipboard.ContainsImage())
            {
                FormAddImageAttachment formAttachment = new FormAddImageAttachment();

                // If we have clicked the button to 
                //  open the file, and specified at least
                //  one, let's go ahead and add it
                if (formAttachment.ShowDialog() == DialogResult.OK)
                {
                    AddImage(formAttachment.AttachmentImage,
                        formAttachment.Filename, formAttachment.Description);
                }
            }
            else if(Clipboard.ContainsFileDropList())
            {
                System.Collections.Specialized.StringCollection sc = 
                    Clipboard.GetFileDropList();

                // Copied into an array so a pasted file list takes the same single-image check and
                // dialogs as a drag-and-drop.
                string[] fileNames = new string[sc.Count];

                sc.CopyTo(fileNames, 0);

                AddFiles(fileNames);
            }
        }

        private void AddImage(System.Drawing.Image image, string filename, string description)
        {
            string finalPath;
            
            // Writes the image as a PNG file named exactly filename inside the directory returned
            // by MakeTempPath, so it can then be attached like any other file path.
            try
            {
                // Place file at temp path
                string tmpPath = _gci.MakeTempPath();
            
                // Save as PNG
                finalPath = Path.Combine(tmpPath, filename);

                image.Save(finalPath, System.Drawing.Imaging.ImageFormat.Png);
            }
            catch(Exception e)
            {
                _gci.ShowCommandException(e);
                // On a save failure nothing is added and no event is raised.
                return;
            }

            AddFiles(new string[]{finalPath}, description);
        }

        private void buttonDelete_Click(object sender, EventArgs e)
        {
            if(dataGridViewAttachments.SelectedRows != null &&
                dataGridViewAttachments.SelectedRows.Count > 0)
            {
                if (MessageBox.Show(this, "Do you wish to delete the selected attachment?",
                    "Confirm Attachment Deletion",
                    MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    // Only the first selected row is deleted; EnableDisableButtons keeps Delete
                    // enabled only when exactly one row is selected.
                    DataGridViewRow row = dataGridViewAttachments.SelectedRows[0];

                    Object dataBoundItem = row.DataBoundItem;

                    MantisItemAttachment mia = (MantisItemAttachment)dataBoundItem;

                    DeleteFiles(mia);
                }
            }
        }

        /// <summary>
        /// Derives button and menu state from the current selection; it runs on every selection
        /// change and at the end of Init.
        /// </summary>
        private void EnableDisableButtons()
        {
            DataGridViewSelectedRowCollection selRows = dataGridViewAttachments.SelectedRows;

            int selectedCount = (selRows != null) ? selRows.Count : 0;

            if(selectedCount > 0)
            {
                // If a selected row is associated with a 
                //  MantisItemAttachmentFullDetail object
                //  then it has not been successfully stored
                //  to the database and thus it can't be 
                //  Viewed or Gotten
                foreach(DataGridViewRow dgvr in dataGridViewAttachments.SelectedRows)
                {
                    // A single unsaved row anywhere in the selection is enough to disable Get and
                    // View for the whole selection.
                    Object o = dgvr.DataBoundItem;

                    if(o is MantisItemAttachmentFullDetail)
                    {
                        buttonDelete.Enabled = selectedCount == 1;
                        contextMenuItemGet.Enabled = false;
                        contextMenuItemView.Enabled = false;
                        return;
                    }
                }
                
                // Despite its name, bMultipleRows is true only when exactly one row is selected:
                // with three stored rows selected, Delete and View turn off while Get stays on.
                bool bMultipleRows = selectedCount == 1;

                buttonDelete.Enabled = bMultipleRows;

                contextMenuItemGet.Enabled = true;
                contextMenuItemView.Enabled = bMultipleRows;
            }
            else
            {
                buttonDelete.Enabled = false;
                contextMenuItemGet.Enabled = false;
                contextMenuItemView.Enabled = false;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Prepares the control for one message, so Gci should already be set. A null collection
        /// leaves the binding source's previous data source in place, while the added list is
        /// replaced in every case.
        /// </summary>
        public void Init(int msgID, MantisItemAttachmentColl attachments)
        {
            _nMsgID = msgID;
            _addedAttachments = new MantisItemAttachmentFullDetailColl();
            _attachments = attachments;

            if(_attachments != null)
            {
                mantisItemAttachmentBindingSource.DataSource = _attachments;
            }

            mantisItemAttachmentBindingSource.AllowNew = true;

            EnableDisableButtons();
        }

        #endregion

        private void dataGridViewAttachments_SelectionChanged(object sender, EventArgs e)
        {
            EnableDisableButtons();
        }

        private void buttonView_Click(object sender, EventArgs e)
        {
            if(NotifyViewButtonClicked != null)
            {
                NotifyViewButtonClicked(sender, e);
            }
        }

        private void buttonGet_Click(object sender, EventArgs e)
        {
            if(NotifyGetButtonClicked != null)
            {
                NotifyGetButtonClicked(sender, e);
            }
        }

        /// <summary>
        /// Raises the same view event as the View menu item, with the grid as sender.
        /// </summary>
        private void dataGridViewAttachments_DoubleClick(object sender, EventArgs e)
        {
            if(NotifyViewButtonClicked != null)
            {
                NotifyViewButtonClicked(sender, e);
            }
        }

        /// <summary>
        /// Only file drops get the Copy effect; any other data leaves the effect unchanged.
        /// </summary>
        private void dataGridViewAttachments_DragEnter(object sender, DragEventArgs e)
        {
            // Is this a drag and drop of files?
            if(e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Yes, set it to a copy operation
                e.Effect = DragDropEffects.Copy;
            }
        }

        private void dataGridViewAttachments_DragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Dropped files take the same path as a file list pasted from the clipboard.
                AddFiles((string[])(e.Data.GetData(DataFormats.FileDrop)));
            }
        }

        /// <summary>
        /// Chooses a dialog for dropped or pasted files: a single file that loads as an image goes
        /// through the image dialog and is saved again as PNG, while anything else goes to the
        /// generic file dialog, whose confirmed paths reach AddFiles(string[], string).
        /// </summary>
        private void AddFiles(string[] files)
        {
            Image imgFile = null;

            // If a single file, check to see if it is an image file
            if (files.Length == 1)
            {
                try
                {
                    // Try opening this file as an image
                    imgFile = Image.FromFile(files[0]);
                }
                catch
                {
                    // Any load failure means the file is treated as a non-image; a batch of two or
                    // more files is never tried as images.
                    imgFile = null;
                }
            }

            if (imgFile != null)
            {
                // Open FormAddImageAttachment for it
                FormAddImageAttachment faia = new FormAddImageAttachment();

                faia.AttachmentImage = imgFile;
                // The name is offered without its extension, e.g. shot.jpg becomes shot.
                faia.Filename = Path.GetFileNameWithoutExtension(files[0]);

                if (faia.ShowDialog() == DialogResult.OK)
                {
                    AddImage(faia.AttachmentImage, faia.Filename, faia.Description);
                }
            }
            else
            {
                // Show FormAddAttachment with the file names
                FormAddAttachment formAttach = new FormAddAttachment();

                // The paths actually added are read back from the dialog after it closes, not
                // taken from this array.
                formAttach.FilePaths = files;

                if (formAttach.ShowDialog() == DialogResult.OK)
                {
                    if (formAttach.FilePaths.Length > 0)
                    {
                        AddFiles(formAttach.FilePaths,
                            formAttach.Description);
                    }
                }
            }
        }

        private void dataGridViewAttachments_KeyUp(object sender, KeyEventArgs e)
        {
            // Ctrl+V on the grid reuses the clipboard button's logic; that handler never reads its
            // sender or arguments, so null is passed for both.
            if(e.Control && e.KeyCode == Keys.V)
            {
                buttonAddFromClipboard_Click(null, null);
            }
        }
    }
}
