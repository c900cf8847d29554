// Stand-in for Microsoft.Web.Administration.ApplicationPoolPeriodicRestart (IIS configuration API).
using System;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// The &lt;periodicRestart&gt; settings of a pool's recycling.
    /// </summary>
    public sealed class ApplicationPoolPeriodicRestart
    {
        private readonly XElement _pool;

        internal ApplicationPoolPeriodicRestart(XElement pool)
        {
            _pool = pool;
        }

        /// <summary>Running time after which the worker process is recycled; zero turns it off. 29 hours by default.</summary>
        public TimeSpan Time
        {
            get { return (_pool.Elements("recycling").Elements("periodicRestart").FirstOrDefault() ?? new XElement("periodicRestart")).GetTimeSpan("time", new TimeSpan(1, 5, 0, 0)); }
            set { _pool.GetOrAdd("recycling").GetOrAdd("periodicRestart").Set("time", value); }
        }
    }
}
