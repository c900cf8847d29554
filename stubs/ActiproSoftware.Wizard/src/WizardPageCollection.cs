// Stand-in for ActiproSoftware.Wizard.WizardPageCollection (Actipro wizard control library).
using System;
using System.Collections.ObjectModel;

namespace ActiproSoftware.Wizard
{
    /// <summary>
    /// The pages of a Wizard, in the order Next goes through them. Adding a page puts it among the
    /// wizard's controls; removing it takes it out.
    /// </summary>
    public class WizardPageCollection : Collection<WizardPage>
    {
        private readonly Wizard _wizard;

        internal WizardPageCollection(Wizard wizard)
        {
            _wizard = wizard;
        }

        /// <summary>Adds the pages in order.</summary>
        public void AddRange(WizardPage[] pages)
        {
            if (pages == null)
                throw new ArgumentNullException("pages");
            foreach (WizardPage page in pages)
                Add(page);
        }

        protected override void InsertItem(int index, WizardPage item)
        {
            if (item == null)
                throw new ArgumentNullException("item");
            if (Contains(item))
                throw new ArgumentException("The page is already in the wizard.", "item");
            base.InsertItem(index, item);
            _wizard.OnPageAdded(item);
        }

        protected override void RemoveItem(int index)
        {
            WizardPage page = this[index];
            base.RemoveItem(index);
            _wizard.OnPageRemoved(page);
        }

        protected override void SetItem(int index, WizardPage item)
        {
            RemoveItem(index);
            InsertItem(index, item);
        }

        protected override void ClearItems()
        {
            while (Count > 0)
                RemoveItem(Count - 1);
        }
    }
}
