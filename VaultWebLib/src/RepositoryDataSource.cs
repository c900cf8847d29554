/*
 * Exposes the folder tree of the session's current repository as a hierarchical data source for
 * tree-bound controls. OnInit loads the repository for the RepID kept in session state from the
 * application's TreeManager. GetHierarchicalView then returns one cached RepositoryDataSourceView,
 * whose Select lists the subfolders of its path. Each RepositoryHierarchicalData node looks up its
 * own folder and lists its children, sorted, on demand. Every folder lookup takes the last object
 * GetObjectsByPath returns for the path. Nodes compare by folder name, so child lists come out in
 * name order.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using VaultServiceBase;

namespace VaultWebLib
{
    [
        ToolboxData("<{0}:RepositoryDataSource runat=server></{0}:RepositoryDataSource>"),
        DefaultProperty("Path")
    ]
    public class RepositoryDataSource : WebControl, IHierarchicalDataSource
    {
        private VaultRepository _repository = null;
        private RepositoryDataSourceView _view = null;

        #region Properties
        [
        Localizable(true),
        Bindable(true),
        Category("Appearance"),
        DefaultValue("")
        ]
        public int RepID
        {
            get
            {
                // RepID is stored in session state rather than view state, so every page in the
                // session shares it; -1 is returned when none is stored.
                object o = this.Page.Session["RepID"];
                if (o != null)
                {
                    return (int)o;
                }

                return -1;
            }
            set
            {
                this.Page.Session["RepID"] = value;
            }
        }

        [
       Localizable(true),
       Bindable(true),
       Category("Appearance"),
       DefaultValue("")
       ]
        public string Path
        {
            get
            {
                String s = (String)ViewState["Path"];
                if (s != null)
                    return s;

                return String.Empty;
            }
            set
            {
                ViewState["Path"] = value;
            }
        }
        #endregion
        public RepositoryDataSource()
        {
        }

        public VaultRepository CurrentRepository
        {
            get
            {
                return _repository;
            }
        }

        public RepositoryDataSource(string path)
        {
            Path = path;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // With -3 no repository is loaded, and CurrentRepository stays null.
            if (RepID == -3) return;

            VaultServiceAPILib.VaultTreeManager TreeManager =
            (VaultServiceAPILib.VaultTreeManager)ApplicationState.Instance["TreeManager"];
            // The values 0 and -1 also leave the repository unloaded, and Select then returns an
            // empty list.
            if (RepID != 0 && RepID != -1)
            {
                try
                {
                    TreeManager.GetCurrentTree(RepID, out _repository);
                }
                catch (VaultLib.VaultBuildTreeException)
                {
                    // the session's repository is gone: the master page chooses the page's repository after this
                }
            }
        }

        public VaultFolder GetVaultFolder(string path)
        {
            int nIndex = 0;
            VaultFSObjects pObjs = null;
            // The last object returned is taken as the target, and the as cast gives null when it
            // is not a VaultFolder.
            _repository.GetObjectsByPath(path, out pObjs, out nIndex);
            if (pObjs != null && pObjs.Count > 0)
            {
                return pObjs[pObjs.Count - 1] as VaultFolder;
            }
            else
            {
                return null;
            }
        }

        public HierarchicalDataSourceView GetHierarchicalView(string viewPath)
        {
            // An empty view path is mapped to "$" so that the lookup in Select never receives an
            // empty string.
            if (viewPath == "") viewPath = "$";

            // Cache and reuse the view
            if (_view == null)
                _view =  new RepositoryDataSourceView (_repository, viewPath);
            else
                _view.Path = viewPath;

            // The same view object comes back on every call with only its path changed, so a
            // caller still holding an earlier view sees the new path too.
            return _view;

        }

        public event System.EventHandler DataSourceChanged;
    }

    [
    Serializable
    ]
    internal class RepositoryDataSourceView : HierarchicalDataSourceView
    {
        VaultRepository _repository;
        private string _path = string.Empty;

        public string Path
        {
            get { return _path; }
            set { _path = value; }
        }
        RepositoryDataSource _tree;
        public RepositoryDataSourceView(VaultRepository rep, string path)
        {
            _repository = rep;
            _path = path;
        }
        private RepositoryHierarchicalEnumerable ret = new RepositoryHierarchicalEnumerable();
        public VaultFolder GetVaultFolder(string path)
        {
            int nIndex = 0;
            VaultFSObjects pObjs = null;
            _repository.GetObjectsByPath(path, out pObjs, out nIndex);
            if (pObjs != null && pObjs.Count > 0)
            {
                return pObjs[pObjs.Count - 1] as VaultFolder;
            }
            else
            {
                return null;
            }
        }
        public override IHierarchicalEnumerable Select()
        {
            // Without a repository an empty list is returned and no path lookup is done.
            if (_repository == null) return new RepositoryHierarchicalEnumerable();
            VaultFolder vFolder = GetVaultFolder(_path);
            RepositoryHierarchicalEnumerable repEnumerable = new RepositoryHierarchicalEnumerable();
            ArrayList arrFolders = new ArrayList();

            // Subfolder names are requested with the path plus a slash as prefix, and each
            // returned string is passed on as a child node's path.
            vFolder.GetNonRecursiveSubFolderNames(_path + "/", arrFolders);

            if (arrFolders != null && arrFolders.Count > 0)
            {
                foreach (string strPath in arrFolders)
                {
                    // These top-level entries keep the order they were returned in, whereas
                    // GetChildren sorts its list.
                    repEnumerable.Add(new RepositoryHierarchicalData(_tree, strPath, _repository));
                }
            }
            return repEnumerable;
        }
    }
    // subclassing a list and we need to implement the IHierarchicalEnumerable interface
    [
     Serializable
    ]
    internal class RepositoryHierarchicalEnumerable : System.Collections.Generic.List<RepositoryHierarchicalData>, IHierarchicalEnumerable
    {
        /// <summary>
        /// Every enumerated item is a RepositoryHierarchicalData, which implements IHierarchyData,
        /// so the item serves as its own hierarchy data.
        /// </summary>
        public IHierarchyData GetHierarchyData(object enumeratedItem)
        {
            return enumeratedItem as IHierarchyData;
        }
    }

    [
    Serializable
    ]
    public class RepositoryHierarchicalData : IHierarchyData, IComparable
    {
        VaultFolder _vaultFolder = null;
        VaultRepository _repository = null;
        private string _path = string.Empty;
        private string _text = string.Empty;
        RepositoryDataSource _tree;
        public RepositoryHierarchicalData(RepositoryDataSource tree, string path, VaultRepository repository)
        {
            _path = path;
            _repository = repository;
            // The folder is looked up once, at construction, so each new node costs one path
            // lookup. A path that does not resolve to a folder leaves _vaultFolder null and Text
            // empty.
            _vaultFolder = GetVaultFolder(path);
            _tree = tree;
        }
        public VaultFolder GetVaultFolder(string path)
        {
            int nIndex = 0;
            VaultFSObjects pObjs = null;
            _repository.GetObjectsByPath(path, out pObjs, out nIndex);
            if (pObjs != null && pObjs.Count > 0)
            {
                return pObjs[pObjs.Count - 1] as VaultFolder;
            }
            else
            {
                return null;
            }
        }
        public void AddChild (string path)
        {
            GetVaultFolder(path);
        }
        public IHierarchicalEnumerable GetChildren()
        {
            ArrayList arrFolders = new ArrayList();
            RepositoryHierarchicalEnumerable repEnumerable = new RepositoryHierarchicalEnumerable();
            _vaultFolder.GetNonRecursiveSubFolderNames(_path + "/", arrFolders);

            if (arrFolders != null && arrFolders.Count > 0)
            {
                // Make it sortable
                arrFolders.Sort();

                foreach (string strPath in arrFolders)
                {
                    repEnumerable.Add(new RepositoryHierarchicalData(_tree, strPath, _repository));
                }
            }
            // A second sort by CompareTo orders the nodes by folder name, so the final order
            // follows display names rather than full path strings.
            repEnumerable.Sort();

            return repEnumerable;
        }

        public IHierarchyData GetParent()
        {
            // The parent path is found by removing the last occurrence of the folder name and
            // trimming slashes. For example, "$/a/b" with name "b" becomes "$/a/" after removal
            // and "$/a" after trimming.
            int nNameIndex = _path.LastIndexOf(_vaultFolder.Name);
            string strPath = nNameIndex >= 0 ? _path.Remove(nNameIndex, _vaultFolder.Name.Length) : _path;
            strPath = strPath.Trim('/');
            return new RepositoryHierarchicalData(_tree, strPath, _repository);
        }

        public bool HasChildren
        {
            get
            {
                ArrayList arrFolders = new ArrayList();
                // An empty prefix is passed here because only whether any subfolder exists
                // matters, not the names.
                _vaultFolder.GetNonRecursiveSubFolderNames("", arrFolders);

                if (arrFolders != null && arrFolders.Count > 0)
                {
                    return true;
                }
                return false;
            }
        }

        public string Text
        {
            get
            {
                if (_vaultFolder != null)
                {
                    return _vaultFolder.Name;
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                _text = value;
            }
        }
        public object Item
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Each read builds a new parent node, and with it a new folder lookup.
        /// </summary>
        public RepositoryHierarchicalData Parent
        {
            get
            {
                return GetParent() as RepositoryHierarchicalData;
            }
        }
        public string Path
        {
            get
            {
                return _path;
            }
        }
        public string Type
        {
            get
            {
                // This is the runtime class name, so a subclass reports its own name.
                return GetType().Name;
            }
        }
        public int CompareTo(object obj)
        {
            // Display names are compared with the culture-sensitive string comparison, and
            // comparing with an object of another type throws InvalidCastException.
            return (this.Text.CompareTo(((RepositoryHierarchicalData)obj).Text));
        }

    }
}
