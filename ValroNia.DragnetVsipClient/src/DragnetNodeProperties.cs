/*
 * Declares an empty public class whose only member is a parameterless constructor, so it holds no
 * state or behavior.
 */
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Microsoft.VisualStudio.Shell.Interop;
using IVsProject = Microsoft.VisualStudio.Shell.Interop.IVsProject;
using Microsoft.VisualStudio;

namespace ValroNia.DragnetVsipClient
{
    public class DragnetNodeProperties
    {
        public DragnetNodeProperties() {}
    }
}
