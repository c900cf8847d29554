/*
 * Shows Mantis statuses as a fixed drop-down list of labels backed by IDs, which Init loads from
 * the client instance.
 */
namespace VaultClientPresentationLib {
    public partial class StatusComboBox : System.Windows.Forms.ComboBox {
        public StatusComboBox() {
            InitializeComponent();
        }
        public void Init(int pid, GUIClientInstance gci) {
            MantisLib.MantisStatus[] statuses = null;
            gci.ListDragnetStatusValues(pid, out statuses);
            // A null result leaves the previous binding data source in place.
            if (statuses != null) {
                this.mantisStatusBindingSource.DataSource = statuses;
            }
        }
    }
}
