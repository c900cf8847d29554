// Stand-in for Microsoft.Web.Administration.ManagedPipelineMode (IIS configuration API).
namespace Microsoft.Web.Administration
{
    /// <summary>How a pool runs managed requests.</summary>
    public enum ManagedPipelineMode
    {
        Integrated = 0,
        Classic = 1
    }
}
