// Stand-in for Microsoft.Web.Administration.ApplicationPoolRecycling (IIS configuration API).
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// The &lt;recycling&gt; settings of a pool.
    /// </summary>
    public sealed class ApplicationPoolRecycling
    {
        private readonly XElement _pool;

        internal ApplicationPoolRecycling(XElement pool)
        {
            _pool = pool;
        }

        /// <summary>When the worker process is recycled on a schedule.</summary>
        public ApplicationPoolPeriodicRestart PeriodicRestart
        {
            get { return new ApplicationPoolPeriodicRestart(_pool); }
        }
    }
}
