using System;
using System.Collections;
using System.Xml.Serialization;

using MantisLib;

namespace MantisServiceAPI
{
    /// <summary>
    /// Manage information that is static during the lifetime of
    /// the app.
    /// </summary>
    public sealed class MantisServiceAPICache
    {
        #region Fields

        /// <summary>
        /// Created once when the type initializes and shared by every caller for the whole run.
        /// </summary>
        private static readonly MantisServiceAPICache _this = new MantisServiceAPICache();
        private DNLogManager_File _lMgr = null;
        private WebConfigConnectString _wccsWIT = null;
        private WebConfigConnectString _wccsMaster = null;

        private Hashtable _htQueryItemSortCols = new Hashtable();
        private MantisCustomLabelColl _mclColl = new MantisCustomLabelColl();

        /// <summary>
        /// The default of 600 holds until a caller sets SqlCommandTimeout.
        /// </summary>
        private int _nSqlCommandTimeout = 600;

        // when connecting to the vault service, this token is
        // passed in the message.  
        private Guid? _guidSecurityToken = null;

        #endregion

        private MantisServiceAPICache()
        {
        }

        /// <summary>
        /// Always returns the same shared instance despite the name.
        /// </summary>
        public static MantisServiceAPICache CreateMantisServiceAPICache()
        {
            return _this;
        }

        /// <summary>
        /// Map a complete Query coluimn name to the column sort object.
        /// </summary>
        public Hashtable QueryItemSortCols
        {
            // The table is shared and handed out directly, so callers change the cached contents
            // in place.
            get { return (_htQueryItemSortCols); }
        }

        /// <summary>
        /// Custom labels.
        /// </summary>
        public MantisCustomLabelColl CustomLabels
        {
            get { return (_mclColl); }
        }

        /// <summary>
        /// Manage message logger.
        /// </summary>
        public DNLogManager_File LogManager
        {
            get { return (_lMgr); }
            set
            {
                _lMgr = value;
            }
        }

        /// <summary>
        /// WIT connection string reader.
        /// </summary>
        public WebConfigConnectString ConnectStringReaderWIT
        {
            get { return (_wccsWIT); }
            set
            {
                _wccsWIT = value;
            }
        }

        /// <summary>
        /// Master connection string reader.
        /// </summary>
        public WebConfigConnectString ConnectStringReaderMaster
        {
            get { return (_wccsMaster); }
            set
            {
                _wccsMaster = value;
            }
        }


        public int SqlCommandTimeout
        {
            get { return (_nSqlCommandTimeout); }
            set
            {
                _nSqlCommandTimeout = value;
            }
        }

        /// <summary>
        /// Returns null for an index outside 0 to Count - 1 rather than throwing.
        /// </summary>
        public MantisCustomLabel GetCustomLabel(int nIdx)
        {
            MantisCustomLabel mcl = null;
            if (nIdx >= 0 && nIdx < _mclColl.Count)
            {
                mcl = _mclColl[nIdx];
            }

            return (mcl);
        }

        /// <summary>
        /// False until SecurityToken has been set once.
        /// </summary>
        public bool IsSecurityTokenValid
        {
            get { return (!(_guidSecurityToken == null)); }
        }

        public Guid SecurityToken
        {
            // Throws InvalidOperationException if the token was never set, so check
            // IsSecurityTokenValid first.
            get { return (_guidSecurityToken.Value); }
            set
            {
                _guidSecurityToken = value;
            }
        }
    }
}
