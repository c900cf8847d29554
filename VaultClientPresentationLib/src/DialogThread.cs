/*
 * Shows a form modally after the client instance's pre-work checklist has run, then disposes the
 * form.
 */
using System.Windows.Forms;

namespace VaultClientPresentationLib
{
    public class DialogThread
    {
        Form m_dlgForm;
        GUIClientInstance m_gci;

        public DialogThread(Form dlgForm,
            GUIClientInstance gci)
        {
            m_dlgForm = dlgForm;
            m_gci = gci;
        }

        public void Show()
        {
            m_gci.PreWorkCheckList();

            m_dlgForm.ShowDialog();

            // Modal forms are not disposed on close, so this frees it, which means Show can run
            // only once.
            m_dlgForm.Dispose();
        }
    }
}
