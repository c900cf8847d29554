// Stand-in for Microsoft.Web.Administration.ApplicationPool (IIS configuration API).
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// An application pool: its runtime, pipeline mode, process identity and recycling.
    /// Unset settings read as IIS's defaults.
    /// </summary>
    public sealed class ApplicationPool
    {
        private readonly XElement _element;

        internal ApplicationPool(XElement element)
        {
            _element = element;
        }

        internal XElement Element
        {
            get { return _element; }
        }

        /// <summary>The pool's name.</summary>
        public string Name
        {
            get { return _element.GetString("name", ""); }
            set { _element.Set("name", value); }
        }

        /// <summary>The .NET runtime version loaded in the pool, e.g. "v4.0" ("" for none).</summary>
        public string ManagedRuntimeVersion
        {
            get { return _element.GetString("managedRuntimeVersion", "v4.0"); }
            set { _element.Set("managedRuntimeVersion", value); }
        }

        /// <summary>The request pipeline mode; Integrated by default.</summary>
        public ManagedPipelineMode ManagedPipelineMode
        {
            get { return _element.GetEnum("managedPipelineMode", ManagedPipelineMode.Integrated); }
            set { _element.Set("managedPipelineMode", value); }
        }

        /// <summary>The worker process settings (identity, idle timeout).</summary>
        public ApplicationPoolProcessModel ProcessModel
        {
            get { return new ApplicationPoolProcessModel(_element); }
        }

        /// <summary>The recycling settings.</summary>
        public ApplicationPoolRecycling Recycling
        {
            get { return new ApplicationPoolRecycling(_element); }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
