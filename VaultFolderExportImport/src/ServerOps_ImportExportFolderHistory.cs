/*
 * Supports exporting and importing folder history with several independent helpers. A label record
 * extends the base label item with a recursion flag and promotions and writes itself in a
 * versioned binary layout that Read must consume in the same order. A summary walks a repository
 * delta tree once and indexes every node by object ID, giving each node a name-based path, an
 * ID-based path and a parent link. A binary search maps a transaction ID to the object version in
 * force at that transaction. Two comparers order change-set items, one by transaction and display
 * path and one by path dependencies between moves, branches, shares and snapshots, and a helper
 * finds delta nodes by name path or ID path.
 */
using System;
using VaultLib;
using System.IO;
using VaultClientNetLib;
using System.Collections;
using VaultClientUILib;
using System.Windows.Forms;
using VaultClientOperationsLib;



namespace VaultFolderExportImport
{
    // Encapsulate label information that will be used when exporting/importing
    [Serializable]
    internal class VaultLabelItemX_ImpExp : VaultLib.VaultLabelItemX
    {
        // Allow us to access a default constructor
        // only for deserializing instances of this class
        private VaultLabelItemX_ImpExp() : base()
        {
        }

        // Recursively label item?
        protected bool _bRecursive = true;

        // Any promotions to be applied?
        protected VaultLabelPromotion[] _vlpPromotions = null;

        /// <summary>
        /// Copies each field of the given label item, but _bRecursive keeps its default of true and
        /// _vlpPromotions stays null, so callers must set Recursive and LabelPromotions themselves
        /// when they matter.
        /// </summary>
        public VaultLabelItemX_ImpExp(VaultLabelItemX x) : base()
        {
            this._nObjID = x.ID;
            this._nObjVersion = x.Version;
            this._nObjVerID = x.ObjVerID;
            this._nType = x.Type;
            this._nTxID = x.TxID;
            this._strName = x.Label;
            this._dtTxDate = x.TxDate;
            this._dtLabelDate = x.LabelDate;
            this._strComment = x.Comment;
            this._nUserID = x.UserID;
            this._strUserName = x.UserName;
            this._strUserLogin = x.UserLogin;
            this._nLabelID = x.LabelID;
            this._nRootObjID = x.RootID;
            this._nNumChanges = x.NumberChanges;
            this._cbLabelType = x.LabelType;
            this._dtLastChange = x.LastChange;
            this._strLabelCreationPath = x.LabelCreationPath;
            this._strLabelPath = x.LabelPath;
            this._strCurrentPath = x.CurrentPath;
        }

        /// <summary>
        /// Builds an empty instance through the private constructor and fills it with Read, so the
        /// reader must be positioned at a record written by Write.
        /// </summary>
        public static VaultLabelItemX_ImpExp Deserialize(BinaryReader br)
        {
            VaultLabelItemX_ImpExp vVal = new VaultLabelItemX_ImpExp();
            vVal.Read(br);

            return vVal;
        }

        public bool Recursive
        {
            get { return _bRecursive; }
            set { _bRecursive = value; }
        }

        public VaultLabelPromotion[] LabelPromotions
        {
            get { return _vlpPromotions; }
            set { _vlpPromotions = value; }
        }

        /// <summary>
        /// Layout: an int format version (1), the base fields, label ID, root ID, change count,
        /// label type, user ID, last-change ticks, three optional path strings, then a promotion
        /// count followed by each promotion; Read consumes exactly this order, so any change here
        /// must be mirrored there.
        /// </summary>
        public override void Write(BinaryWriter bw)
        {
            int nVer = 1;
            bw.Write(nVer);

            base.Write(bw);
            bw.Write(_nLabelID);
            bw.Write(_nRootObjID);
            bw.Write(_nNumChanges);
            bw.Write(_cbLabelType);
            bw.Write(_nUserID);
            // Written as UTC ticks; Read turns them back into a local time.
            bw.Write(_dtLastChange.ToUniversalTime().Ticks);

            // A presence flag precedes each optional string because BinaryWriter.Write(string)
            // throws on null; Read checks the flag before reading the string.
            bw.Write(_strLabelCreationPath != null);
            if (_strLabelCreationPath != null)
            {
                bw.Write(_strLabelCreationPath);
            }

            bw.Write(_strLabelPath != null);
            if (_strLabelPath != null)
            {
                bw.Write(_strLabelPath);
            }

            bw.Write(_strCurrentPath != null);
            if (_strCurrentPath != null)
            {
                bw.Write(_strCurrentPath);
            }

            // A null array and an empty array are both written as a count of 0, and Read leaves
            // the array null for 0, so an empty array comes back as null.
            int nPromotions = 0;
            if (_vlpPromotions != null)
                nPromotions = _vlpPromotions.Length;
            bw.Write(nPromotions);
            if (nPromotions > 0)
            {
                foreach (VaultLabelPromotion vlp in _vlpPromotions)
                {
                    vlp.Write(bw);
                }
            }
        }

        public override void Read(BinaryReader br)
        {
            // The format version is read and discarded; Read handles only the single layout that
            // Write produces.
            br.ReadInt32();

            base.Read(br);
            _nLabelID = br.ReadInt64();
            _nRootObjID = br.ReadInt64();
            _nNumChanges = br.ReadInt32();
            _cbLabelType = br.ReadUInt16();
            _nUserID = br.ReadInt32();
            // Mirrors Write: the stored UTC ticks are wrapped and converted to local time.
            _dtLastChange = new VaultDateTime(br.ReadInt64()).ToLocalTime();

            if (br.ReadBoolean())
            {
                _strLabelCreationPath = br.ReadString();
            }

            if (br.ReadBoolean())
            {
                _strLabelPath = br.ReadString();
            }

            if (br.ReadBoolean())
            {
                _strCurrentPath = br.ReadString();
            }

            // With a count of 0 the field keeps its initial null rather than becoming an empty
            // array.
            int nPromotions = br.ReadInt32();
            if (nPromotions > 0)
            {
                _vlpPromotions = new VaultLabelPromotion[nPromotions];
                for (int i = 0; i < nPromotions; ++i)
                {
                    _vlpPromotions[i] = VaultLabelPromotion.Deserialize(br);
                }
            }
        }
    }

    /// <summary>
    /// Adds no behaviour of its own; each constructor forwards its message, status code and inner
    /// exception to VaultClientException.
    /// </summary>
    public class VaultFolderExportImportException : VaultLib.VaultClientException
    {
        public VaultFolderExportImportException(int nStatusCode) : base(nStatusCode)
        {
        }

        public VaultFolderExportImportException(int nStatusCode, Exception e) : base(nStatusCode, e)
        {
        }

        public VaultFolderExportImportException(string strMessage, int nStatusCode) : base(strMessage, nStatusCode)
        {
        }

        public VaultFolderExportImportException(string strMessage, int nStatusCode, Exception e) : base(strMessage, nStatusCode, e)
        {
        }
    }

    /// <summary>
    /// One node of the flattened delta tree: Path joins item names with "/", ObjPath joins object
    /// IDs the same way, and Parent links back toward the root, which has no parent.
    /// </summary>
    internal class VaultRepositoryDeltaSummaryItem
    {
        private string _strObjPath;
        private string _strPath;
        private VaultFSObjectDelta _fsoDelta;
        private bool _bLeafNode = false;
        private VaultRepositoryDeltaSummaryItem _siParent = null;

        public VaultRepositoryDeltaSummaryItem(string path, string objpath, VaultFSObjectDelta node, VaultRepositoryDeltaSummaryItem parent)
        {
            _strObjPath = objpath;
            _strPath = path;
            _fsoDelta = node;
            _siParent = parent;

            // A file delta is always a leaf; a folder delta is a leaf only when both its Files and
            // its Folders are null or empty, and anything that is not a file delta is cast to a
            // folder delta.
            if (node is VaultFileDelta)
            {
                _bLeafNode = true;
            }
            else
            {
                VaultFolderDelta vfd = (VaultFolderDelta)node;

                if (vfd.Files == null || vfd.Files.Length == 0)
                {
                    if (vfd.Folders == null || vfd.Folders.Length == 0)
                    {
                        _bLeafNode = true;
                    }
                }
            }
        }

        public string ObjPath
        {
            get { return _strObjPath; }
        }

        public string Path
        {
            get { return _strPath; }
        }

        public VaultFSObjectDelta DeltaNode
        {
            get { return this._fsoDelta; }
        }

        public bool IsLeaf
        {
            get { return this._bLeafNode; }
        }

        public VaultRepositoryDeltaSummaryItem Parent
        {
            get { return this._siParent; }
        }

        /// <summary>
        /// Checks this item first and then walks up through Parent, returning the first item whose
        /// delta ID equals nParentID, or null once the root has been checked without a match.
        /// </summary>
        public VaultRepositoryDeltaSummaryItem FindParentByID(long nParentID)
        {
            VaultRepositoryDeltaSummaryItem vrdsi = null;
            if (_fsoDelta.ID == nParentID)
            {
                vrdsi = this;
            }
            else
            {
                if (this._siParent != null)
                {
                    vrdsi = _siParent.FindParentByID(nParentID);
                }
            }

            return vrdsi;
        }

        /// <summary>
        /// True only when this item and every ancestor up to the root have a delta with
        /// PinFromObjVerID 0; for example, an unpinned file under a folder whose PinFromObjVerID is
        /// 5 yields false.
        /// </summary>
        public bool IsDeltaNodePinnable()
        {
            bool bPinnable = (_fsoDelta != null) && (_fsoDelta.PinFromObjVerID == 0);
            if (bPinnable)
            {
                if (_siParent != null)
                {
                    bPinnable = _siParent.IsDeltaNodePinnable();
                }
            }

            return bPinnable;
        }
    }

    /// <summary>
    /// Built once from a repository delta; the constructor fills _hdObjects by a full walk of the
    /// tree, and later calls only read it.
    /// </summary>
    internal class VaultRepositoryDeltaSummary
    {
        private VaultRepositoryDelta _rd;

        public VaultRepositoryDelta RepositoryDelta
        {
            get { return _rd; }
        }

        /// <summary>
        /// Depth-first walk that creates one summary item per delta node and recurses with the
        /// node's own paths as the new parent paths.
        /// </summary>
        private void ParseDeltaItem(VaultFSObjectDelta f, string strNamedParentPath, string strObjParentPath, VaultRepositoryDeltaSummaryItem parent)
        {
            // Build repository-based path for this object
            string strItemPath = null;
            string strObjPath = null;
            string strName = f.Name;
            string strID = f.ID.ToString();
            // The root is visited with empty parent paths, so its paths are just its own name and
            // ID; for example, root "R" with ID 1, folder "a" with ID 7 and file "f.txt" with ID 9
            // give "R/a/f.txt" and "1/7/9".
            if (strNamedParentPath.Length > 0)
            {
                strItemPath = strNamedParentPath + "/" + strName;
                strObjPath = strObjParentPath + "/" + strID;
            }
            else
            {
                strItemPath = strName;
                strObjPath = strID;
            }

            VaultRepositoryDeltaSummaryItem rdsi = new VaultRepositoryDeltaSummaryItem(strItemPath, strObjPath, f, parent);

            // Each ID maps to a list, so an ID met at several places in the tree keeps every
            // occurrence, in the order the walk reaches them.
            ArrayList alItems = (ArrayList)_hdObjects[f.ID];
            if (alItems == null)
            {
                _hdObjects[f.ID] = alItems = new ArrayList();
            }
            alItems.Add(rdsi);

            // Files are visited before subfolders, which fixes the order in which children are
            // added to the lists.
            if (f is VaultFolderDelta)
            {
                VaultFolderDelta vfd = (VaultFolderDelta)f;
                if (vfd.Files != null)
                {
                    for (int i = 0; i < vfd.Files.Length; ++i)
                    {
                        ParseDeltaItem(vfd.Files[i], strItemPath, strObjPath, rdsi);
                    }
                }

                if (vfd.Folders != null)
                {
                    for (int i = 0; i < vfd.Folders.Length; ++i)
                    {
                        ParseDeltaItem(vfd.Folders[i], strItemPath, strObjPath, rdsi);
                    }
                }
            }
        }

        /// <summary>
        /// Keys are boxed long IDs taken from the delta nodes, so a lookup must pass a long; a
        /// boxed int key would not match a boxed long.
        /// </summary>
        private System.Collections.Specialized.HybridDictionary _hdObjects = new System.Collections.Specialized.HybridDictionary();

        public VaultRepositoryDeltaSummary(VaultRepositoryDelta rd)
        {
            this._rd = rd;

            // With a null delta or a null root the dictionary stays empty, and GetSummaryItems
            // returns null for every ID.
            if (rd != null && rd.Root != null)
            {
                // recursively iterate through the delta structure to collect every item
                ParseDeltaItem(rd.Root, string.Empty, string.Empty, null);
            }
        }

        /// <summary>
        /// Returns null for an ID not present in the tree.
        /// </summary>
        public ArrayList GetSummaryItems(long nID)
        {
            return (ArrayList)_hdObjects[nID];
        }

        public System.Collections.Specialized.HybridDictionary SummaryContainer
        {
            get { return _hdObjects; }
        }
    }

    /// <summary>
    /// The lookup is a binary search, so the array is expected to be sorted by ascending
    /// OriginTxID.
    /// </summary>
    public class VaultObjectVersions
    {
        private VaultObjectVersionInfo[] _voviItems;

        public VaultObjectVersions(VaultObjectVersionInfo[] ar)
        {
            this._voviItems = ar;
        }

        /// <summary>
        /// Searches the half-open range [l, r) and returns the version of the item with the
        /// greatest OriginTxID not above nTxID, or -1 if every item in the range is above it; with
        /// OriginTxIDs 10, 20, 30 and versions 1, 2, 3, tx 25 returns 2, tx 30 returns 3 and tx 5
        /// returns -1.
        /// </summary>
        private long GetObjVersionForTx(long nTxID, int l, int r)
        {
            long nObjVersion = -1;

            if (l < r)
            {
                int m = (l + r) / 2;
                if (_voviItems[m].OriginTxID == nTxID)
                {
                    nObjVersion = _voviItems[m].Version;
                }
                else
                {
                    if (_voviItems[m].OriginTxID > nTxID)
                    {
                        nObjVersion = GetObjVersionForTx(nTxID, l, m);
                    }
                    else
                    {
                        nObjVersion = GetObjVersionForTx(nTxID, m + 1, r);
                        // The right half held no item at or below nTxID, so the middle item,
                        // already known to be below it, supplies the version.
                        if (nObjVersion == -1)
                        {
                            nObjVersion = _voviItems[m].Version;
                        }
                    }
                }
            }

            return nObjVersion;
        }

        /// <summary>
        /// A null or empty array returns 0, while a non-empty array with no item at or before the
        /// transaction returns -1, so callers can see either value when no version is found.
        /// </summary>
        public long GetObjVersionForTx(long nTxID)
        {
            long nObjVersion = 0;
            if ((_voviItems != null) && _voviItems.Length > 0)
                nObjVersion = GetObjVersionForTx(nTxID, 0, _voviItems.Length);

            return nObjVersion;
        }
    }

    /// <summary>
    /// Orders change-set items by transaction and then by display path, ignoring case; both
    /// arguments must be IChangeSet_ImpExp items that are also ChangeSetItem instances, or the
    /// casts throw.
    /// </summary>
    internal class IChangeSet_TxOrder_ImpExp_Comparer : IComparer
    {
        public int Compare(object x, object y)
        {
            IChangeSet_ImpExp icsi_x = (IChangeSet_ImpExp)x;
            IChangeSet_ImpExp icsi_y = (IChangeSet_ImpExp)y;

            int ret = icsi_x.TxItem.CompareTo(icsi_y.TxItem);
            if (ret == 0)
            {
                ret = String.Compare(((ChangeSetItem)x).DisplayRepositoryPath, ((ChangeSetItem)y).DisplayRepositoryPath, true);
            }

            return ret;
        }
    }

    /// <summary>
    /// Orders change-set items so that an item whose destination or source path contains another
    /// item's path is placed before or after it, falling back to transaction order and then to
    /// display path.
    /// </summary>
    public sealed class IChangeSet_Dependency_ImpExp_Comparer : IComparer
    {
        /// <summary>
        /// When true, Compare negates every result, reversing the whole ordering.
        /// </summary>
        private bool _bReverse = false;

        public IChangeSet_Dependency_ImpExp_Comparer(bool reverse)
        {
            this._bReverse = reverse;
        }

        public IChangeSet_Dependency_ImpExp_Comparer() : base()
        {
        }

        /// <summary>
        /// Gives the object path before the transaction and the path it ends up at after it for
        /// copy-branch, snapshot, share-branch, move and share items; every other item type leaves
        /// both paths null.
        /// </summary>
        private void GetMultiObjPathsForChangeSetItem(IChangeSet_ImpExp csi, out string strPreTxPath, out string strPostTxPath)
        {
            strPreTxPath = strPostTxPath = null;
            if (csi is ChangeSetItem_CopyBranch_ImpExp)
            {
                ChangeSetItem_CopyBranch_ImpExp x_cb = (ChangeSetItem_CopyBranch_ImpExp)csi;
                strPreTxPath = x_cb.ObjPath;
                strPostTxPath = x_cb.BranchObjPath;
            }
            else
            {
                if (csi is ChangeSetItem_Snapshot_ImpExp)
                {
                    ChangeSetItem_Snapshot_ImpExp x_sss = (ChangeSetItem_Snapshot_ImpExp)csi;
                    strPreTxPath = x_sss.ObjPath;
                    strPostTxPath = x_sss.SnapshotObjPath;
                }
                else
                {
                    if (csi is ChangeSetItem_ShareBranch_ImpExp)
                    {
                        ChangeSetItem_ShareBranch_ImpExp x_sbb = (ChangeSetItem_ShareBranch_ImpExp)csi;
                        strPreTxPath = x_sbb.ObjPath;
                        strPostTxPath = x_sbb.BranchObjPath;
                    }
                    else
                    {
                        if (csi is ChangeSetItem_Move_ImpExp)
                        {
                            ChangeSetItem_Move_ImpExp x_m = (ChangeSetItem_Move_ImpExp)csi;
                            strPreTxPath = x_m.ObjPath;
                            // A move has no stored destination object path, so it is built by
                            // appending the moved object's ID to the new owner's ID path, in the
                            // same form as the other object paths.
                            strPostTxPath = VaultLib.RepositoryPath.Combine(x_m.NewOwnerObjPath, x_m.ObjID.ToString());
                        }
                        else
                        {
                            if (csi is ChangeSetItem_Share_ImpExp)
                            {
                                ChangeSetItem_Share_ImpExp x_s = (ChangeSetItem_Share_ImpExp)csi;
                                strPreTxPath = x_s.ObjPath;
                                strPostTxPath = x_s.NewShareObjPath;
                            }
                        }
                    }
                }
            }
        }

        private int compare_deprecated(IChangeSet_ImpExp x, IChangeSet_ImpExp y)
        {
            string strX_PreTx_ObjPath = null;
            string strX_PostTx_ObjPath = null;
            string strY_PreTx_ObjPath = null;
            string strY_PostTx_ObjPath = null;
            int iRetVal = 0;

            GetMultiObjPathsForChangeSetItem(x, out strX_PreTx_ObjPath, out strX_PostTx_ObjPath);
            GetMultiObjPathsForChangeSetItem(y, out strY_PreTx_ObjPath, out strY_PostTx_ObjPath);

            if (x is ChangeSetItem_Delete_ImpExp || x is ChangeSetItem_DeleteFile_ImpExp || x is ChangeSetItem_DeleteFolder_ImpExp)
            {
                if (!String.IsNullOrEmpty(strY_PostTx_ObjPath))
                {
                    if (VaultLib.RepositoryPath.AreEqual(x.ObjPath, y.ObjPath))
                    {
                        iRetVal = 1;
                    }
                    else
                    {
                        if (VaultLib.RepositoryPath.IsAncestorOf(x.ObjPath, y.ObjPath))
                        {
                            iRetVal = 1;
                        }
                        else
                        {
                            if (VaultLib.RepositoryPath.IsAncestorOf(y.ObjPath, x.ObjPath))
                            {
                                iRetVal = -1;
                            }
                        }
                    }
                }
                else
                {
                    if (!String.IsNullOrEmpty(strY_PreTx_ObjPath))
                    {
                        if (VaultLib.RepositoryPath.IsAncestorOf(x.ObjPath, strY_PreTx_ObjPath)
                            || VaultLib.RepositoryPath.IsAncestorOf(strY_PreTx_ObjPath, x.ObjPath)
                            )
                        {
                            iRetVal = 1;
                        }
                    }
                    if (!String.IsNullOrEmpty(strY_PostTx_ObjPath))
                    {
                        if (VaultLib.RepositoryPath.IsAncestorOf(x.ObjPath, strY_PostTx_ObjPath)
                            || VaultLib.RepositoryPath.IsAncestorOf(strY_PostTx_ObjPath, x.ObjPath)
                            )
                        {
                            iRetVal = 1;
                        }
                    }
                }
            }
            else
            {
                if (y is ChangeSetItem_Delete_ImpExp || y is ChangeSetItem_DeleteFile_ImpExp || y is ChangeSetItem_DeleteFolder_ImpExp)
                {
                    if (!String.IsNullOrEmpty(strX_PostTx_ObjPath))
                    {
                        if (VaultLib.RepositoryPath.AreEqual(y.ObjPath, x.ObjPath))
                        {
                            iRetVal = -1;
                        }
                        else
                        {
                            if (VaultLib.RepositoryPath.IsAncestorOf(y.ObjPath, x.ObjPath))
                            {
                                iRetVal = -1;
                            }
                            else
                            {
                                if (VaultLib.RepositoryPath.IsAncestorOf(x.ObjPath, y.ObjPath))
                                {
                                    iRetVal = 1;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(strX_PreTx_ObjPath))
                        {
                            if (VaultLib.RepositoryPath.IsAncestorOf(y.ObjPath, strX_PreTx_ObjPath)
                                || VaultLib.RepositoryPath.IsAncestorOf(strX_PreTx_ObjPath, y.ObjPath)
                                )
                            {
                                iRetVal = -1;
                            }
                        }
                        if (!String.IsNullOrEmpty(strX_PostTx_ObjPath))
                        {
                            if (VaultLib.RepositoryPath.IsAncestorOf(y.ObjPath, strX_PostTx_ObjPath)
                                || VaultLib.RepositoryPath.IsAncestorOf(strX_PostTx_ObjPath, y.ObjPath)
                                )
                            {
                                iRetVal = -1;
                            }
                        }
                    }
                }
            }
            if (iRetVal == 0)
            {
                if (!String.IsNullOrEmpty(strX_PostTx_ObjPath) && !String.IsNullOrEmpty(strY_PostTx_ObjPath))
                {
                    if (VaultLib.RepositoryPath.IsAncestorOf(strY_PostTx_ObjPath, strX_PreTx_ObjPath)
                        || VaultLib.RepositoryPath.IsAncestorOf(strX_PreTx_ObjPath, strY_PostTx_ObjPath)
                        )
                    {
                        iRetVal = 1;
                    }
                    else
                    {
                        if (VaultLib.RepositoryPath.IsAncestorOf(strX_PostTx_ObjPath, strY_PreTx_ObjPath)
                            || VaultLib.RepositoryPath.IsAncestorOf(strY_PreTx_ObjPath, strX_PostTx_ObjPath)
                            )
                        {
                            iRetVal = -1;
                        }
                    }
                }
                else
                {
                    if (!String.IsNullOrEmpty(strX_PostTx_ObjPath))
                    {
                        if (!VaultLib.RepositoryPath.AreEqual(strX_PostTx_ObjPath, y.ObjPath)
                            && VaultLib.RepositoryPath.IsAncestorOf(strX_PostTx_ObjPath, y.ObjPath)
                            )
                        {
                            iRetVal = -1;
                        }
                        else
                        {
                            if (!VaultLib.RepositoryPath.AreEqual(y.ObjPath, strX_PostTx_ObjPath)
                                && (VaultLib.RepositoryPath.IsAncestorOf(y.ObjPath, strX_PostTx_ObjPath)
                                    || VaultLib.RepositoryPath.IsAncestorOf(strX_PreTx_ObjPath, y.ObjPath))
                                )
                            {
                                iRetVal = 1;
                            }
                        }
                    }
                    else if (!String.IsNullOrEmpty(strY_PostTx_ObjPath))
                    {
                        if (!VaultLib.RepositoryPath.AreEqual(strY_PostTx_ObjPath, x.ObjPath)
                            && VaultLib.RepositoryPath.IsAncestorOf(strY_PostTx_ObjPath, x.ObjPath)
                            )
                        {
                            iRetVal = 1;
                        }
                        else
                        {
                            if (!VaultLib.RepositoryPath.AreEqual(x.ObjPath, strY_PostTx_ObjPath))
                            {
                                if (VaultLib.RepositoryPath.IsAncestorOf(x.ObjPath, strY_PostTx_ObjPath)
                                    || VaultLib.RepositoryPath.IsAncestorOf(strY_PreTx_ObjPath, x.ObjPath)
                                    )
                                {
                                    iRetVal = -1;
                                }
                            }
                        }
                    }
                }
                if (iRetVal == 0)
                {
                    iRetVal = x.TxItem.CompareTo(y.TxItem);
                    if (iRetVal == 0)
                    {
                        iRetVal = String.Compare(((ChangeSetItem)x).DisplayRepositoryPath, ((ChangeSetItem)y).DisplayRepositoryPath, true);
                    }
                }
            }

            return iRetVal;
        }

        /// <summary>
        /// Same reference returns 0 at once; otherwise the move rules below decide the order, and
        /// any result left at 0 falls back to transaction and display-path order.
        /// </summary>
        private int compare(IChangeSet_ImpExp x, IChangeSet_ImpExp y)
        {
            int iRetVal = 0;
            if((x != null) && (y != null) && (x == y))
            {
                return iRetVal;
            }

            string strX_PreTx_ObjPath = null;
            string strX_PostTx_ObjPath = null;
            string strY_PreTx_ObjPath = null;
            string strY_PostTx_ObjPath = null;

            GetMultiObjPathsForChangeSetItem(x, out strX_PreTx_ObjPath, out strX_PostTx_ObjPath);
            GetMultiObjPathsForChangeSetItem(y, out strY_PreTx_ObjPath, out strY_PostTx_ObjPath);
            // For two moves, x goes first when its destination contains either of y's paths, and
            // after y when y's destination contains either of x's; for example, x moving object 5
            // under "1/2" gives "1/2/5", and y moving from "1/2/5/8" is placed after x.
            if(x is ChangeSetItem_Move_ImpExp && y is ChangeSetItem_Move_ImpExp)
            {
                if(VaultLib.RepositoryPath.IsAncestorOf(strX_PostTx_ObjPath, strY_PreTx_ObjPath, true) ||
                    VaultLib.RepositoryPath.IsAncestorOf(strX_PostTx_ObjPath, strY_PostTx_ObjPath, true))
                {
                    iRetVal = -1;
                }
                else if(VaultLib.RepositoryPath.IsAncestorOf(strY_PostTx_ObjPath, strX_PreTx_ObjPath, true) ||
                    VaultLib.RepositoryPath.IsAncestorOf(strY_PostTx_ObjPath, strX_PostTx_ObjPath, true))
                {
                    iRetVal = 1;
                }
                else if (VaultLib.RepositoryPath.IsAncestorOf(strX_PreTx_ObjPath, strY_PreTx_ObjPath, true) ||
                    VaultLib.RepositoryPath.IsAncestorOf(strX_PreTx_ObjPath, strY_PostTx_ObjPath, true)
                    )
                {
                    iRetVal = 1;
                }
                else if (VaultLib.RepositoryPath.IsAncestorOf(strY_PreTx_ObjPath, strX_PreTx_ObjPath, true) ||
                    VaultLib.RepositoryPath.IsAncestorOf(strY_PreTx_ObjPath, strX_PostTx_ObjPath, true)
                    )
                {
                    iRetVal = -1;
                }
            }
            else
            {
                // A single move against another item: when the other item has no source path, its
                // own ObjPath is compared instead; the move goes first when its destination
                // contains the other item, and after it when the move's source contains it.
                if(x is ChangeSetItem_Move_ImpExp)
                {
                    if(String.IsNullOrEmpty(strY_PreTx_ObjPath))
                    {
                        if(VaultLib.RepositoryPath.IsAncestorOf(strX_PostTx_ObjPath, y.ObjPath, true))
                        {
                            iRetVal = -1;
                        }
                    }
                    else if(VaultLib.RepositoryPath.IsAncestorOf(strX_PostTx_ObjPath, strY_PreTx_ObjPath, true) ||
                            VaultLib.RepositoryPath.IsAncestorOf(strX_PostTx_ObjPath, strY_PostTx_ObjPath, true)
                            )
                    {
                        iRetVal = -1;
                    }
                    if(iRetVal == 0)
                    {
                        if (String.IsNullOrEmpty(strY_PreTx_ObjPath))
                        {
                            if (VaultLib.RepositoryPath.IsAncestorOf(strX_PreTx_ObjPath, y.ObjPath, true))
                            {
                                iRetVal = 1;
                            }
                        }
                        else if (VaultLib.RepositoryPath.IsAncestorOf(strX_PreTx_ObjPath, strY_PreTx_ObjPath, true) ||
                            VaultLib.RepositoryPath.IsAncestorOf(strX_PreTx_ObjPath, strY_PostTx_ObjPath, true)
                            )
                        {
                            iRetVal = 1;
                        }
                    }
                }
                else if(y is ChangeSetItem_Move_ImpExp)
                {
                    if(String.IsNullOrEmpty(strX_PreTx_ObjPath))
                    {
                        if (VaultLib.RepositoryPath.IsAncestorOf(strY_PostTx_ObjPath, x.ObjPath, true))
                        {
                            iRetVal = 1;
                        }
                    }
                    else if (VaultLib.RepositoryPath.IsAncestorOf(strY_PostTx_ObjPath, strX_PreTx_ObjPath, true) ||
                        VaultLib.RepositoryPath.IsAncestorOf(strY_PostTx_ObjPath, strX_PostTx_ObjPath, true)
                        )
                    {
                        iRetVal = 1;
                    }
                    if(iRetVal == 0)
                    {
                        if (String.IsNullOrEmpty(strX_PreTx_ObjPath))
                        {
                            if (VaultLib.RepositoryPath.IsAncestorOf(strY_PreTx_ObjPath, x.ObjPath, true))
                            {
                                iRetVal = -1;
                            }
                        }
                        else if (VaultLib.RepositoryPath.IsAncestorOf(strY_PreTx_ObjPath, strX_PreTx_ObjPath, true) ||
                           VaultLib.RepositoryPath.IsAncestorOf(strY_PreTx_ObjPath, strX_PostTx_ObjPath, true)
                           )
                        {
                            iRetVal = -1;
                        }
                    }
                }
            }
            // Tie-break matches IChangeSet_TxOrder_ImpExp_Comparer: transaction order first, then
            // display path ignoring case.
            if (iRetVal == 0)
            {
                iRetVal = x.TxItem.CompareTo(y.TxItem);
                if (iRetVal == 0)
                {
                    iRetVal = String.Compare(((ChangeSetItem)x).DisplayRepositoryPath, ((ChangeSetItem)y).DisplayRepositoryPath, true);
                }
            }

            return iRetVal;
        }

        #region IComparer Members

        /// <summary>
        /// Both arguments are cast to IChangeSet_ImpExp, so any other type throws; the multiplier
        /// applies the reverse flag to every result.
        /// </summary>
        public int Compare(object x, object y)
        {
            int nMultiplier = 1;
            if (_bReverse)
                nMultiplier = -1;

            return compare((IChangeSet_ImpExp)x, (IChangeSet_ImpExp)y) * nMultiplier;
        }

        #endregion
    }

    /// <summary>
    /// Pairs an integer index with a transaction; both are public fields set by the constructor.
    /// </summary>
    internal class TxTempFileToExportFile
    {
        public int Idx;
        public ChangeSet_Transaction Tx;
        public TxTempFileToExportFile(int idx, ChangeSet_Transaction tx)
        {
            this.Idx = idx;
            this.Tx = tx;
        }
    }

    internal class VaultRepositoryDeltaHelper
    {
        /// <summary>
        /// Matches arNames[nIdx] against the folder name ignoring case, so the first segment of the
        /// path must be the root's own name.
        /// </summary>
        protected static void FindDeltaObjectsRecursiveByPath(VaultFolderDelta f, string[] arNames, int nIdx, ref ArrayList alDeltas)
        {
            if (arNames != null && arNames.Length > 0)
            {
                if (arNames.Length > nIdx)
                {
                    string strName = arNames[nIdx];
                    if (String.Compare(f.Name, strName, true) == 0)
                    {
                        // One segment left means this folder is the target; two left means the
                        // last name may be a file of this folder.
                        int nPathDepth = arNames.Length - nIdx;
                        if (nPathDepth == 1)
                        {
                            alDeltas.Add(f);
                        }
                        else
                        {
                            // Include file objects one level down?
                            bool bDeltasFound = false;

                            if (nPathDepth == 2 && f.Files != null)
                            {
                                string strFileName = arNames[nIdx + 1];
                                foreach (VaultFileDelta vfd in f.Files)
                                {
                                    if (String.Compare(vfd.Name, strFileName, true) == 0)
                                    {
                                        alDeltas.Add(vfd);
                                        bDeltasFound = true;
                                    }
                                }
                            }

                            // Nothing found, recurse further?
                            if (!bDeltasFound && f.Folders != null)
                            {
                                int nNextIdx = nIdx + 1;
                                foreach (VaultFolderDelta vfd in f.Folders)
                                {
                                    FindDeltaObjectsRecursiveByPath(vfd, arNames, nNextIdx, ref alDeltas);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Splits the path on "/" and searches from the root; a null or empty path, a null delta or
        /// root, or no match all give null rather than an empty array.
        /// </summary>
        public static VaultFSObjectDelta[] FindDeltaObjectsRecursiveByPath(VaultRepositoryDelta rd, string strPath)
        {
            VaultFSObjectDelta[] deltaRet = null;
            if (strPath != null && strPath.Length > 0)
            {
                if (rd != null)
                {
                    if (rd.Root != null)
                    {
                        ArrayList alDeltas = new ArrayList();
                        FindDeltaObjectsRecursiveByPath(rd.Root, strPath.Split(new char[] { '/' }), 0, ref alDeltas);

                        if (alDeltas.Count > 0)
                        {
                            deltaRet = (VaultFSObjectDelta[])alDeltas.ToArray(typeof(VaultFSObjectDelta));
                        }
                    }
                }
            }

            return deltaRet;
        }
        /// <summary>
        /// Same walk as the name search, but each segment is parsed as a long and compared with
        /// node IDs, so a non-numeric segment makes Convert.ToInt64 throw a FormatException.
        /// </summary>
        private static void FindDeltaObjectsRecursiveByObjPath(VaultFolderDelta f, string[] arObjIDs, int nIdx, ref ArrayList alDeltas)
        {
            if (arObjIDs != null && arObjIDs.Length > 0)
            {
                if (arObjIDs.Length > nIdx)
                {
                    long nObjIDs = Convert.ToInt64(arObjIDs[nIdx]);
                    if (f.ID == nObjIDs)
                    {
                        int nPathDepth = arObjIDs.Length - nIdx;
                        if (nPathDepth == 1)
                        {
                            alDeltas.Add(f);
                        }
                        else
                        {
                            // Include file objects one level down?
                            bool bDeltasFound = false;

                            if (nPathDepth == 2 && f.Files != null)
                            {
                                // The file ID is parsed only when exactly two segments remain,
                                // matching the name-based search.
                                long nFileID = Convert.ToInt64(arObjIDs[nIdx + 1]);
                                foreach (VaultFileDelta vfd in f.Files)
                                {
                                    if (vfd.ID == nFileID)
                                    {
                                        alDeltas.Add(vfd);
                                        bDeltasFound = true;
                                    }
                                }
                            }

                            // Nothing found, recurse further?
                            if (!bDeltasFound && f.Folders != null)
                            {
                                int nNextIdx = nIdx + 1;
                                foreach (VaultFolderDelta vfd in f.Folders)
                                {
                                    FindDeltaObjectsRecursiveByObjPath(vfd, arObjIDs, nNextIdx, ref alDeltas);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ID-path counterpart of the name search, for paths in the ObjPath form such as "1/7/9";
        /// null input or no match gives null.
        /// </summary>
        public static VaultFSObjectDelta[] FindDeltaObjectsRecursiveByObjPath(VaultRepositoryDelta rd, string strObjPath)
        {
            VaultFSObjectDelta[] deltaRet = null;
            if (strObjPath != null && strObjPath.Length > 0)
            {
                if (rd != null)
                {
                    if (rd.Root != null)
                    {
                        ArrayList alDeltas = new ArrayList();
                        FindDeltaObjectsRecursiveByObjPath(rd.Root, strObjPath.Split(new char[] { '/' }), 0, ref alDeltas);

                        if (alDeltas.Count > 0)
                        {
                            deltaRet = (VaultFSObjectDelta[])alDeltas.ToArray(typeof(VaultFSObjectDelta));
                        }
                    }
                }
            }

            return deltaRet;
        }
    }
}
