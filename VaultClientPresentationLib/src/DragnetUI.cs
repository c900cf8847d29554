/*
 * Holds per-node data (a key, names, an object ID and a filter-change flag) and supplies a
 * drop-down-only category picker bound to MantisCategory items, which shows each item's Label and
 * yields its ID as the value. Init fills the picker from the client's category list for a given ID
 * and puts a "(None)" entry with ID 0 first, selected.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using MantisLib;

namespace VaultClientPresentationLib
{
    public class DragnetNodeTag
    {
        public bool causesFilterChange;
        public int lineIndex;
        public int objectID;
        public string containerKey = string.Empty;
        public string name = string.Empty;
        public string extraInfo = string.Empty;
        public string systemName = string.Empty;

        public DragnetNodeTag()
        {
        }

        public int ObjectID
        {
            get { return objectID; }
            set { objectID = value; }
        }

        /// <summary>
        /// Sets every field except lineIndex and extraInfo, which stay 0 and empty.
        /// </summary>
        public DragnetNodeTag(string key, string sysName, string nme, int oid, bool bchange)
        {
            containerKey = key;
            name = nme;
            systemName = sysName;
            causesFilterChange = bchange;
            objectID = oid;
        }
    }

    public class CategoryComboBox : ComboBox
    {
        private IContainer components;
        private BindingSource mantisCategoryBindingSource;
        private List<MantisCategory> _bindValues = new List<MantisCategory>();

        /// <summary>
        /// The components container owns the binding source, so disposing it releases that too.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.mantisCategoryBindingSource = new System.Windows.Forms.BindingSource(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.mantisCategoryBindingSource)).BeginInit();
            this.SuspendLayout();
            // mantisCategoryBindingSource
            this.mantisCategoryBindingSource.DataSource = typeof(MantisLib.MantisCategory);
            // CategoryComboBox
            this.DataSource = this.mantisCategoryBindingSource;
            this.DisplayMember = "Label";
            this.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ValueMember = "ID";
            ((System.ComponentModel.ISupportInitialize)(this.mantisCategoryBindingSource)).EndInit();
            this.ResumeLayout(false);

        }

        public CategoryComboBox()
            : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each call appends to the same list, so calling twice repeats the categories and
        /// "(None)".
        /// </summary>
        public void Init(int pid, GUIClientInstance gci)
        {
            MantisLib.MantisCategory[] cats = null;
            MantisLib.MantisCategory none = new MantisLib.MantisCategory();
            none.ID = 0;
            none.Label = "(None)";
            gci.ListDragnetCategories(pid, out cats);
            // If no array comes back, the list holds only the "(None)" entry.
            if (cats != null)
                _bindValues.AddRange(cats);

            _bindValues.Insert(0, none);
            // Binding happens after the list is complete, then selecting none makes SelectedValue
            // 0.
            mantisCategoryBindingSource.DataSource = _bindValues;
            SelectedItem = none;
        }
    }
}
