/*
 * Compares two versions of a repository file, or a shelved item with its repository version, and
 * draws the result as an HTML table. On each request Page_Load reads the target from the query
 * string and the display mode (layout, wrapping, context size) from a persistent cookie. The first
 * request fills the mode and version drop-downs and the caption; a postback reads the drop-downs
 * and marks the mode dirty when it differs from the cookie. The button handler then rewrites the
 * cookie and, when another version pair was picked, redirects to a new query string. In PreRender
 * the DiffList is fetched from the service API, turned by display_list into equal, changed and
 * end-of-file nodes with anchors and gap markers, and drawn in unified or side-by-side form into a
 * label.
 */
namespace VaultService.VaultWeb
{
    using System;
    using System.Data;
    using System.Web;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using System.Collections;
    using System.Text;
    using VaultLib;
    using VaultServiceBase;
    using System.Web.UI;
    using System.Text.RegularExpressions;
    using VaultServiceAPILib;

    /// <summary>
    /// Instance fields hold per-request state: the mode, version and shelveset values are worked
    /// out again from the query string, the cookie and the posted drop-downs each time the control
    /// loads.
    /// </summary>
    public class FileDiff : System.Web.UI.UserControl

    {
        #region Private Members
        

        /// <summary>
        /// Stores identifier for the cookie that stores the client diff display preferences
        /// (not in session because this is supposed to be client specific, and not reset
        /// once the session expires)
        /// </summary>
        public const string DIFF_MODE_COOKIE = "diff_mode";

        /// <summary>
        /// Identifier used in cookie store for diff_mode 'type'
        /// </summary>
        public const string DIFF_MODE_COOKIE_KEY_TYPE = "t";

        /// <summary>
        /// Identifier used in cookie store for diff_mode 'wrap'
        /// </summary>
        public const string DIFF_MODE_COOKIE_KEY_WRAP = "w";

        /// <summary>
        /// Identifier used in cookie store for diff_mode 'context size'
        /// </summary>
        public const string DIFF_MODE_COOKIE_KEY_CONTEXT = "c";

        /// <summary>
        /// Labels for the layout drop-down, in the same order as enumDiffMode_Type; a drop-down
        /// index is cast straight to the enum, and the array length limits the values accepted from
        /// the cookie or the form.
        /// </summary>
        static string[] astrDiffMode_Type = { "Unified", "Side-by-Side" };
        /// <summary>
        /// Two entries in enumDiffMode_Wrap order, used the same way as the layout labels.
        /// </summary>
        static string[] astrDiffMode_Wrap = { "No Wrap", "Wrap" };
        /// <summary>
        /// Four entries in enumDiffMode_Context order; indexes 1 and 2 become 3 and 6 lines of
        /// context in the display_list constructor.
        /// </summary>
        static string[] astrDiffMode_Context = { "No Context", "3 Lines of Context", "6 Lines of Context", "Full Context" };

        /// <summary>
        /// define a 'display_node' that wraps a DiffNode and includes extra
        /// display-specific information -- including the diff mode.
        /// </summary>
        class display_node
        {
            /// <summary>
            /// EQ marks unchanged lines and NEQ a changed run. EOF is the node every import method
            /// adds last; renderers draw its optional gap row and then stop.
            /// </summary>
            public enum enumAttr { eEQ, eNEQ, eEOF };

            /// <summary>
            /// Line positions are zero-based indexes into FileOfLines.m_lines, and renderers add 1
            /// when they show them; anchor values are -1 when the node has no anchor or link.
            /// </summary>
            public display_node(enumAttr attr, int firstLeft, int lenLeft, int firstRight, int lenRight,
                                bool bGap, int hrefName, int hrefPrev, int hrefNext)
            {
                this.m_attr = attr;
                this.m_firstLeft = firstLeft;
                this.m_lenLeft = lenLeft;
                this.m_firstRight = firstRight;
                this.m_lenRight = lenRight;
                this.m_bGap = bGap;
                this.m_hrefName = hrefName;
                this.m_hrefPrev = hrefPrev;
                this.m_hrefNext = hrefNext;
            }
            public enumAttr m_attr;

            public int m_firstLeft;
            public int m_lenLeft;

            public int m_firstRight;
            public int m_lenRight;

            /// <summary>
            /// When true, renderers draw a blank gap row before this node to mark skipped lines; on
            /// the EOF node it marks trailing lines that are not shown.
            /// </summary>
            public bool m_bGap;

            public int m_hrefName;      // local anchor name for this change
            public int m_hrefPrev;      // link to local anchor name of previous change on this page
            public int m_hrefNext;      // link to local anchor name of next change on this page

            /// <summary>
            /// Predicates that the import passes and renderers use in place of comparing m_attr
            /// directly.
            /// </summary>
            public bool IsEQ()   { return (m_attr == enumAttr.eEQ);   }
            public bool IsNEQ()  { return (m_attr == enumAttr.eNEQ);  }
            public bool IsEOF()  { return (m_attr == enumAttr.eEOF);  }
            public bool HasGap() { return (m_bGap);  }

            /// <summary>
            /// Returns one debug line listing all fields, ending in an HTML line break;
            /// display_list.dump joins these lines with an indent of four non-breaking spaces.
            /// </summary>
            public string dump(string strIndent)
            {
                string s = String.Format("{0}display_node: [{1}] [left {2},{3}] [right {4},{5}] [gap {6}] [name {7}] [links {8} {9}]<br/>\n",
                                         strIndent,
                                         m_attr.ToString(),
                                         m_firstLeft,
                                         m_lenLeft,
                                         m_firstRight,
                                         m_lenRight,
                                         m_bGap,
                                         m_hrefName,
                                         m_hrefPrev,
                                         m_hrefNext);
                return (s);
            }
        };

        /// <summary>
        /// define a 'display_list' that extends a DiffList with extra
        /// display-specific information -- including the diff mode.  this
        /// adjusts the list based upon the requested context size.
        /// </summary>
        class display_list : ArrayList
        {
            /// <summary>
            /// File contents of both sides are taken from the DiffList so the renderers can read
            /// line text at a node's zero-based indexes.
            /// </summary>
            public FileOfLines m_left_file;
            public FileOfLines m_right_file;

            /// <summary>
            /// Chooses the import strategy from the context mode; a value outside the enum falls to
            /// the default case and is handled as no context. Each strategy adds nodes in file
            /// order and ends with exactly one EOF node.
            /// </summary>
            public display_list(enumDiffMode_Context context,
                                ref DiffList dl)
                : base()
            {
                m_left_file = dl.m_left_file;
                m_right_file = dl.m_right_file;

                switch (context)
                {
                    default:
                    case enumDiffMode_Context.eNoContext:
                        this._importDiffList_NoContext(ref dl);
                        break;
                    case enumDiffMode_Context.e3Context:
                        this._importDiffList_Context(3, ref dl);
                        break;
                    case enumDiffMode_Context.e6Context:
                        this._importDiffList_Context(6, ref dl);
                        break;
                    case enumDiffMode_Context.eFullContext:
                        this._importDiffList_FullContext(ref dl);
                        break;
                }
            }

            /// <summary>
            /// Adds only the changed runs, each with a gap row before it, and numbers their anchors
            /// 0, 1, 2 in list order, so a node's prev link is the number before its own. For
            /// example, three DiffNodes get names 0,1,2, prev links -1,0,1 and, after the second
            /// pass, next links 1,2,-1.
            /// </summary>
            private void _importDiffList_NoContext(ref DiffList dl)
            {
                int nName = 0;
                int nPrev = -1;

                foreach (DiffNode d in dl)
                {
                    this.Add(new display_node(display_node.enumAttr.eNEQ,
                                              d.m_left_firstLine, d.m_left_countLines,
                                              d.m_right_firstLine, d.m_right_countLines,
                                              true, nName, nPrev, -1));
                    nPrev = nName;
                    nName++;
                }

                // A next link can only be filled once the following node exists, hence this second
                // pass. The last change keeps -1 because the loop stops before it, and EOF is
                // added only afterwards.
                for (int k=0; k<this.Count-1; k++)
                {
                    display_node n0 = (display_node)this[k];
                    display_node n1 = (display_node)this[k+1];
                    
                    n0.m_hrefNext = n1.m_hrefName;
                }

                // EOF sits at the end of both files with zero length; its gap flag draws one last
                // gap row after the final change.
                this.Add(new display_node(display_node.enumAttr.eEOF,
                                          dl.m_left_file.m_lines.Length, 0,
                                          dl.m_right_file.m_lines.Length, 0,
                                          true, -1, -1, -1));
            }
            
            /// <summary>
            /// Shows every line: an EQ node for each unchanged stretch between changes, one NEQ
            /// node per change, and a final EQ node for the lines after the last change. Only NEQ
            /// nodes get anchor names, numbered from 0.
            /// </summary>
            private void _importDiffList_FullContext(ref DiffList dl)
            {
                int  nName = 0;
                int  nPrev = -1;

                int  firstLeft  = 0;
                int  firstRight = 0;
                
                int  lenLeftEQ;
                int  lenRightEQ;
                
                foreach (DiffNode d in dl)
                {
                    lenLeftEQ  = d.m_left_firstLine  - firstLeft;
                    lenRightEQ = d.m_right_firstLine - firstRight;
                    if (lenLeftEQ > 0  ||  lenRightEQ > 0)
                        this.Add(new display_node(display_node.enumAttr.eEQ,
                                                  firstLeft, lenLeftEQ,
                                                  firstRight, lenRightEQ,
                                                  false, -1, -1, -1));

                    this.Add(new display_node(display_node.enumAttr.eNEQ,
                                              d.m_left_firstLine, d.m_left_countLines,
                                              d.m_right_firstLine, d.m_right_countLines,
                                              false, nName, nPrev, -1));
                    nPrev = nName;
                    nName++;
                    
                    // Move past this change so the next pass of the loop measures the stretch that
                    // follows it.
                    firstLeft  = d.m_left_firstLine  + d.m_left_countLines;
                    firstRight = d.m_right_firstLine + d.m_right_countLines;
                }

                // Lines after the last change up to the end of each file; they become a final EQ
                // node when either side has any.
                lenLeftEQ  = dl.m_left_file.m_lines.Length  - firstLeft;
                lenRightEQ = dl.m_right_file.m_lines.Length - firstRight;

                if (lenLeftEQ > 0  ||  lenRightEQ > 0)
                    this.Add(new display_node(display_node.enumAttr.eEQ,
                                              firstLeft, lenLeftEQ,
                                              firstRight, lenRightEQ,
                                              false, -1, -1, -1));

                // Links each NEQ node to the name of the next NEQ node, skipping EQ nodes in
                // between. Setting k to m - 1 makes the loop's k++ resume at the node just found,
                // so each NEQ is visited once; a NEQ with no later NEQ scans to the end and keeps
                // -1.
                for (int k=0; k<this.Count-1; k++)
                {
                    display_node n0 = (display_node)this[k];
                    
                    if (n0.IsNEQ())
                    {
                        //  find the next chunk that is different and write its name here
                        
                        int m;
                        for (m=k+1; m<this.Count; m++)
                        {
                            display_node n1 = (display_node)this[m];
                            
                            if (n1.IsNEQ())
                            {
                                n0.m_hrefNext = n1.m_hrefName;
                                break;
                            }
                        }
                        
                        //  continue with the chunk just found
                        //  (we know there won't be a useful anchor in between for n0).

                        k = m - 1;
                    }
                }
                
                // Added after the linking pass, so that scan never sees this node.
                this.Add(new display_node(display_node.enumAttr.eEOF,
                                          dl.m_left_file.m_lines.Length, 0,
                                          dl.m_right_file.m_lines.Length, 0,
                                          false, -1, -1, -1));

                {
                    // This[0] always exists here because EOF was just added. When the file opens
                    // with unchanged lines, that first EQ node gets a next link to anchor 0, the
                    // first change, so the reader can jump there from the top of the table.
                    display_node n0 = (display_node)this[0];
                    
                    if (n0.IsEQ())
                    {
                        n0.m_hrefNext = 0;
                    }
                }
            }

            /// <summary>
            /// Shows each change with up to lenWanted unchanged lines before and after it. The
            /// anchor goes on the first node of each shown group: the leading context EQ node when
            /// one is written, otherwise the NEQ node itself. Decisions are based on the length of
            /// the stretch on the left side.
            /// </summary>
            private void _importDiffList_Context(int lenWanted, 
                                                 ref DiffList dl)
            {
                /* the defined DiffLists being returned have two side-effects:
                 * 1) if there are no differences, the list is empty.
                 * 2) any sequential 'NEQ' chunk is adjusted s.t. the EQ line before are included in the 'NEQ'
                */
                int  nName = 0;
                // NName is the next anchor number to hand out and nPrev the last one handed out,
                // so each new anchor's prev link points back to the group before it.
                int  nPrev = -1;

                int  lenEQ;
                
                int  firstLeft  = 0;
                int  firstRight = 0;
                
                int  lenLeftEQ;
                int  lenRightEQ;
                
                // False until the first change is handled; it decides whether a stretch before a
                // change is leading context for the first change or lies between two changes.
                bool bWroteChunk = false;
                
                foreach (DiffNode d in dl)
                {
                    lenLeftEQ  = d.m_left_firstLine  - firstLeft;
                    lenRightEQ = d.m_right_firstLine - firstRight;
                    if (lenLeftEQ > 0 || lenRightEQ > 0)
                    {
                        //  write EQ before we get to this diff chunk (so that we know we
                        //  are not at the first diff chunk).  write the preceding portion
                        //  based upon the requested context length.
                        //
                        //  if this is not the first EQ chunk we've written, we must check
                        //  to see if the length is long enough that we will write the
                        //  '^***' anchor and preceding chunk.  if it isn't long enough,
                        //  we write the whole thing and do not write another anchor.
                        //
                        //  if this is the first EQ chunk, we write the last portion of the
                        //  chunk and write the '^***' anchor.
                        
                        if (bWroteChunk)
                        {
                            // Between two changes, a stretch of at most 2 * lenWanted lines is
                            // drawn in full and joins both changes into one group with no new
                            // anchor. A longer stretch is cut into lenWanted trailing lines for
                            // the previous change and, after a gap row, lenWanted leading lines
                            // for this change, which carry the new anchor. With lenWanted 3 and a
                            // previous change ending at 12: a change at 16 gives one EQ node of 4
                            // lines, while a change at 20 gives EQ 12..14 and, after a gap, EQ
                            // 17..19 with an anchor.
                            if (lenLeftEQ <= 2*lenWanted)
                            {
                                // we are here if the gap from the 'last' chunk to 'this' chunk is
                                // less (or equal to) twice the requested context length, so we
                                // do simple context at the end of the 'last' chunk.

                                this.Add(new display_node(display_node.enumAttr.eEQ,
                                                          firstLeft, lenLeftEQ,
                                                          firstRight, lenRightEQ,
                                                          false, -1, -1, -1));
                            }
                            else
                            {
                                // we are here if the gap from the 'last' chunk to 'this' chunk is
                                // greater than twice the requested context.  there will be two
                                // EQ chunks to display: one with the same amount of trailing context
                                // as the last chunk wants; then one with the same amount of context
                                // at the front of the 'next' chunk.
                                
                                this.Add(new display_node(display_node.enumAttr.eEQ,
                                                          firstLeft, lenWanted,     // start + trailing
                                                          firstRight, lenWanted,
                                                          false, -1, -1, -1));

                                // Leading context for this change starts lenWanted lines before it
                                // on each side; the gap flag marks the lines skipped between the
                                // two EQ nodes.
                                this.Add(new display_node(display_node.enumAttr.eEQ,
                                                          d.m_left_firstLine - lenWanted, lenWanted,   // lookback from 'next' chunk
                                                          d.m_right_firstLine - lenWanted, lenWanted,
                                                          true, nName, nPrev, -1));
                                nPrev = nName;
                                nName++;
                            }
                        }
                        else
                        {
                            if (lenLeftEQ <= lenWanted)
                            {
                                // we are here if this is the first chunk to process and the gap
                                // from the beginning to it is less (or equal to) the requested
                                // context length, so we process the whole thing as context.
                                
                                this.Add(new display_node(display_node.enumAttr.eEQ,
                                                          firstLeft, lenLeftEQ,
                                                          firstRight, lenRightEQ,
                                                          false, nName, nPrev, -1));
                                nPrev = nName;
                                nName++;
                            }
                            else
                            {
                                // we are here if this is the first chunk to process and the gap
                                // from the beginning to it is greater than the requested context
                                // length, so we show the lookback from the chunk.
                                
                                this.Add(new display_node(display_node.enumAttr.eEQ,
                                                          d.m_left_firstLine - lenWanted, lenWanted,   // lookback from 'this' chunk
                                                          d.m_right_firstLine - lenWanted, lenWanted,
                                                          true, nName, nPrev, -1));
                                nPrev = nName;
                                nName++;
                            }
                        }
                    }

                    // write changed chunk

                    if (lenLeftEQ > 0 || lenRightEQ > 0)
                        this.Add(new display_node(display_node.enumAttr.eNEQ,
                                                  d.m_left_firstLine, d.m_left_countLines,
                                                  d.m_right_firstLine, d.m_right_countLines,
                                                  false, -1, -1, -1));
                    else
                    {
                        this.Add(new display_node(display_node.enumAttr.eNEQ,
                                                  d.m_left_firstLine, d.m_left_countLines,
                                                  d.m_right_firstLine, d.m_right_countLines,
                                                  false, nName, nPrev, -1));
                        nPrev = nName;
                        nName++;
                    }
                    
                    // Record where this change ends on each side, so the next stretch and the
                    // trailing context are measured from there.
                    firstLeft  = d.m_left_firstLine  + d.m_left_countLines;
                    firstRight = d.m_right_firstLine + d.m_right_countLines;
                    
                    bWroteChunk = true;
                }

                // The body runs once and always leaves through the break at its end.
                while (true)
                {
                    bool bShowEllipsis;

                    // With no changes, no trailing context is added and only the EOF node follows;
                    // it gets a gap row when the left file has any lines.
                    if (dl.Count > 0)
                    {
                        // they they have changes in the file.  emit the EQ
                        // lines that'll give us one more chunk of context
                        // between the last (dirty) line and the end of file.
                        
                        lenLeftEQ  = dl.m_left_file.m_lines.Length  - firstLeft;
                        lenRightEQ = dl.m_right_file.m_lines.Length - firstRight;

                        lenEQ = (lenLeftEQ <= lenWanted) ? lenLeftEQ : lenWanted;
                        if (lenEQ > 0)
                            this.Add(new display_node(display_node.enumAttr.eEQ,
                                                      firstLeft, lenEQ,
                                                      firstRight, lenEQ,
                                                      false, -1, -1, -1));

                        bShowEllipsis = (lenLeftEQ > lenWanted);
                    }
                    else
                    {
                        // there are no changes to this file, but the file
                        // may have some lines we want to display to represent
                        // "no differences at line 0".  this only happens for
                        // empty repository files....
                        
                        bShowEllipsis = (dl.m_left_file.m_lines.Length > 0);
                    }

                    // Links each anchored node, EQ or NEQ, to the next anchored node and skips
                    // nodes without an anchor. As in the full-context pass, k jumps to the node
                    // found, so the scan stays linear.
                    for (int k=0; k<this.Count-1; k++)
                    {
                        display_node n0 = (display_node)this[k];
                    
                        if (n0.m_hrefName != -1)
                        {
                            //  find the next chunk that is different and write its name here
                        
                            int m;
                            for (m=k+1; m<this.Count; m++)
                            {
                                display_node n1 = (display_node)this[m];
                            
                                if (n1.m_hrefName != -1)
                                {
                                    n0.m_hrefNext = n1.m_hrefName;
                                    break;
                                }
                            }
                        
                            //  continue with the chunk just found
                            //  (we know there won't be a useful anchor in between for n0).

                            k = m - 1;
                        }
                    }
                
                    // The EOF gap row appears only when lines beyond the trailing context were
                    // left out.
                    this.Add(new display_node(display_node.enumAttr.eEOF,
                                              dl.m_left_file.m_lines.Length, 0,
                                              dl.m_right_file.m_lines.Length, 0,
                                              bShowEllipsis, -1, -1, -1));

                    break;
                }
            }

            /// <summary>
            /// Debug listing of every node as HTML-formatted text.
            /// </summary>
            public string dump()
            {
                string s = "display_list:<br/>\n";
                
                foreach (display_node n in this)
                    s += n.dump("&nbsp;&nbsp;&nbsp;&nbsp;");

                return (s);
            }
        }
        
        //////////////////////////////////////////////////////////////////
        /// state information for the diff that we are displaying.

        protected System.Web.UI.WebControls.DropDownList ddl_DiffModeType;
        /// <summary>
        /// The three mode drop-downs list the label arrays in order, so each SelectedIndex equals
        /// the enum value.
        /// </summary>
        protected System.Web.UI.WebControls.DropDownList ddl_DiffModeWrap;
        protected System.Web.UI.WebControls.DropDownList ddl_DiffModeContext;

        /// <summary>
        /// Set by _parseQueryStrings, either from the File value, which may carry a numeric
        /// repository prefix before the path, or from repID; used in the service calls and the
        /// caption links.
        /// </summary>
        int             m_nFileRepositoryID;
        string          m_strFileRepositoryPath = string.Empty;


        /// <summary>
        /// Object id and the two compared versions: the right one from Version, the left one from
        /// Baseline or, when that is missing or not a number, one less than the right.
        /// </summary>
        long            m_nObjectID;
        long            m_nVersionLeft;
        long            m_nVersionRight;
        /// <summary>
        /// Origin transaction ids of the two versions, taken from the version list; -1 means not
        /// found and suppresses the Details link.
        /// </summary>
        long            m_nTransactionIdLeft = -1;
        long            m_nTransactionIdRight = -1;
        /// <summary>
        /// Shelveset id, item index and shelveset owner from ssid, ssItemID and uid. A nonzero
        /// m_ssid switches the control to shelveset mode, which hides the version picker and diffs
        /// a shelved item.
        /// </summary>
        int m_ssid;
        int m_ssItemID;
        int m_shelvesetOwnerID;

        /// <summary>
        /// Enum values also serve as drop-down indexes and as the numbers stored in the cookie, so
        /// their order must stay in step with the label arrays.
        /// </summary>
        public enum enumDiffMode_Type      { eUnifiedType, eSideBySideType };
        const enumDiffMode_Type     ENUM_DIFF_MODE_TYPE_DEFAULT  = enumDiffMode_Type.eUnifiedType;
        enumDiffMode_Type           m_modeType;
        
        public enum enumDiffMode_Wrap      { eNoWrap, eWrap };
        const enumDiffMode_Wrap     ENUM_DIFF_MODE_WRAP_DEFAULT  = enumDiffMode_Wrap.eNoWrap;
        enumDiffMode_Wrap           m_modeWrap;
        
        public enum enumDiffMode_Context   { eNoContext, e3Context, e6Context, eFullContext };
        const enumDiffMode_Context         ENUM_DIFF_MODE_CONTEXT_DEFAULT = enumDiffMode_Context.e3Context;
        enumDiffMode_Context               m_modeContext = ENUM_DIFF_MODE_CONTEXT_DEFAULT;
        
        /// <summary>
        /// Set on postback when the posted drop-down choices differ from the mode read from the
        /// cookie; tells the button handler to rewrite the cookie.
        /// </summary>
        bool            m_bDiffModeDirty;

        
        //////////////////////////////////////////////////////////////////

        bool            m_bRedirectToNewDiff;


        #endregion Private Members


        #region Constructor/Destructor

        public FileDiff()
        {
        }
        #endregion Constructor/Destructor
        #region Public Members

        protected System.Web.UI.WebControls.DropDownList ddl_OtherDiffLeft;
        protected System.Web.UI.WebControls.DropDownList ddl_OtherDiffRight;
        protected System.Web.UI.HtmlControls.HtmlTable OtherDiffs;
        /// <summary>
        /// Version list from the service; filled by _getVersionList and searched by _getObjectDiff
        /// for the ids of both versions.
        /// </summary>
        VaultServiceBase.VaultObjectVersionInfoColl _verInfoList;
        protected System.Web.UI.WebControls.Button btn_DiffModeView;
        protected System.Web.UI.WebControls.Button btn_OtherDiffView;
        protected System.Web.UI.WebControls.Label lbl_DiffCaption;
        protected System.Web.UI.WebControls.Label lbl_DiffBody;
        protected System.Web.UI.WebControls.Label lbl_DiffEmpty;
        protected System.Web.UI.WebControls.Label LabelError;

        #endregion Public Members


        #region Private Methods

        /// <summary>
        /// Extract Request.QueryString values.
        /// </summary>
        private void _parseQueryStrings()
        {
            // Version and Object share one try, so when Version is missing or not a number, Object
            // is not read either and both stay 0 on a fresh control.
            try
            {
                m_nVersionRight = long.Parse(Request.QueryString["Version"]);
                m_nObjectID = long.Parse(Request.QueryString["Object"]);
            }
            catch
            {
            }

            // The shelveset values are optional: without ssid all three stay 0 and the control
            // works in version-diff mode. Parsing stops at the first bad value and leaves the
            // later ones at 0.
            try
            {
                m_ssid = int.Parse(Request.QueryString["ssid"]);
                m_ssItemID = int.Parse(Request.QueryString["ssItemID"]);
                m_shelvesetOwnerID = int.Parse(Request.QueryString["uid"]);
            }
            catch (Exception)
            {
            }

            // Baseline query is optional
            try
            {
                m_nVersionLeft = long.Parse(Request.QueryString["Baseline"]);
            }
            catch
            {
                // Without a usable Baseline the diff is against the previous version; for example,
                // Version 7 gives baseline 6.
                m_nVersionLeft = m_nVersionRight - 1;
            }


            string file = Request.QueryString["File"];

            string repID = string.Empty;

            if (file != null)
            {
                // A File value that does not start with "$" is read as a repository id followed by
                // the path: "3$/src/a.cs" gives id 3 and path "$/src/a.cs". A prefix that is not a
                // number selects repository 1.
                if (!file.StartsWith("$"))
                {
                    int nIndex = file.IndexOf("$");

                    repID = file.Substring(0, nIndex);

                    m_strFileRepositoryPath = file.Substring(nIndex);

                    if (repID != string.Empty)
                    {
                        try
                        {
                            m_nFileRepositoryID = int.Parse(repID);

                        }
                        catch
                        {
                            m_nFileRepositoryID = 1;

                        }
                    }
                }
                else if (file.StartsWith("$"))
                {
                    // A path with no prefix refers to repository 1.
                    m_nFileRepositoryID = 1;
                    m_strFileRepositoryPath = file;
                }
            }
            else
            {
                // Without File, the repository comes from repID; the path is set to "$" only when
                // repID is unusable and otherwise stays empty.
                try
                {
                    m_nFileRepositoryID = int.Parse(Request.QueryString["repID"]);
                }
                catch
                {
                    m_nFileRepositoryID = 1;
                    m_strFileRepositoryPath = "$";
                }
            }
        }

        /// <summary>
        /// Applies mode values given as integers, ignores any outside the range of their label
        /// array, and returns true when at least one applied value differs from the current mode.
        /// For example, with context currently at 3 lines (1), a value of 3 sets full context and
        /// returns true, while 9 is ignored.
        /// </summary>
        private bool _importDiffModeValues(int vt,
                                           int vw,
                                           int vc)
        {
            bool bDirty = false;
            
            if ((vt >= 0)  &&  (vt < astrDiffMode_Type.Length))
            {
                enumDiffMode_Type mt = (enumDiffMode_Type)vt;
                
                bDirty |= (mt != m_modeType);
                
                m_modeType = mt;
            }
            
            if ((vw >= 0)  &&  (vw < astrDiffMode_Wrap.Length))
            {
                enumDiffMode_Wrap mw = (enumDiffMode_Wrap)vw;
                
                bDirty |= (mw != m_modeWrap);
                
                m_modeWrap = mw;
            }
            
            if ((vc >= 0)  &&  (vc < astrDiffMode_Context.Length))
            {
                enumDiffMode_Context mc = (enumDiffMode_Context)vc;
                
                bDirty |= (mc != m_modeContext);
                
                m_modeContext = mc;
            }

            return (bDirty);
        }


        /// <summary>
        /// Resets to the defaults before reading. A missing cookie, or one with any of its three
        /// values missing or not a number, leaves all three at their defaults, because int.Parse
        /// throws and the catch skips the import.
        /// </summary>
        private void _initializeDiffModeFromClientCookie()
        {
            m_modeType    = ENUM_DIFF_MODE_TYPE_DEFAULT;
            m_modeWrap    = ENUM_DIFF_MODE_WRAP_DEFAULT;
            m_modeContext = ENUM_DIFF_MODE_CONTEXT_DEFAULT;

            HttpCookie cookie = Request.Cookies[DIFF_MODE_COOKIE];
            
            if (cookie == null)
                return;

            try
            {
                int vt = int.Parse(cookie.Values[DIFF_MODE_COOKIE_KEY_TYPE]);
                int vw = int.Parse(cookie.Values[DIFF_MODE_COOKIE_KEY_WRAP]);
                int vc = int.Parse(cookie.Values[DIFF_MODE_COOKIE_KEY_CONTEXT]);
                
                // The change flag is not needed here; this only sets the baseline that posted form
                // values are later compared against.
                _importDiffModeValues(vt,vw,vc);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes all three values as one multi-value cookie; an Expires of DateTime.MaxValue keeps
        /// it across browser sessions.
        /// </summary>
        private void _saveDiffModeSettingsToCookie()
        {
            HttpCookie cookie = new HttpCookie(DIFF_MODE_COOKIE);
            cookie.Expires = System.DateTime.MaxValue;
            cookie.Values.Add(DIFF_MODE_COOKIE_KEY_TYPE, ((int)m_modeType).ToString());
            cookie.Values.Add(DIFF_MODE_COOKIE_KEY_WRAP, ((int)m_modeWrap).ToString());
            cookie.Values.Add(DIFF_MODE_COOKIE_KEY_CONTEXT, ((int)m_modeContext).ToString());
            Response.AppendCookie(cookie);
        }

        /// <summary>
        /// Items are added in label-array order, so selecting by the enum value picks the matching
        /// label. Called only on the first request.
        /// </summary>
        private void _populateDiffModeFormControls()
        {
            for (int k=0; k<astrDiffMode_Type.Length; k++)
                ddl_DiffModeType.Items.Add(astrDiffMode_Type[k]);
            
            for (int k=0; k<astrDiffMode_Wrap.Length; k++)
                ddl_DiffModeWrap.Items.Add(astrDiffMode_Wrap[k]);
            
            for (int k=0; k<astrDiffMode_Context.Length; k++)
                ddl_DiffModeContext.Items.Add(astrDiffMode_Context[k]);

            // Selects the current mode, from the cookie or the defaults, in each drop-down.
            ddl_DiffModeType.Items[(int)m_modeType].Selected = true;
            ddl_DiffModeWrap.Items[(int)m_modeWrap].Selected = true;
            ddl_DiffModeContext.Items[(int)m_modeContext].Selected = true;
        }
        
        /// <summary>
        /// Reads the posted choices. Because Page_Load loads the cookie first, the dirty flag means
        /// the user picked a mode other than the stored one.
        /// </summary>
        private void _extractDiffModeSettingsFromFormControls()
        {
            int mt = ddl_DiffModeType.SelectedIndex;
            int mw = ddl_DiffModeWrap.SelectedIndex;
            int mc = ddl_DiffModeContext.SelectedIndex;

            m_bDiffModeDirty = _importDiffModeValues(mt,mw,mc);
        }
        
        /// <summary>
        /// Retrieve version list for this object.
        /// </summary>
        private void _getVersionList()
        {
            // In shelveset mode there is no version pair to choose, so the version picker is
            // hidden and no list is fetched.
            if ( m_ssid != 0 )
            {
                OtherDiffs.Visible = false;
                return;
            }
            try
            {
                int nUserID = VaultServiceAPISystem.GetSessionUserID();
                long nStatusMask = 1;
                // The list comes back through the ref argument. An error code or a null list ends
                // the method here with a message and leaves the drop-downs unfilled.
                int nRval = VaultServiceAPILib.VaultServiceAPI.GetObjectVersionListIncludingTrunk(nUserID,
                                m_nObjectID, nStatusMask, false, 0x7fFFff00, ref _verInfoList);
                if (nRval != VaultConstants.NO_ERROR)
                {
                    LabelError.Text = "Could not get Version List.";
                    return;
                }
                if (_verInfoList == null)
                {
                    LabelError.Text = "Could not get Version List.";
                    return;
                }
            }
            catch (Exception e)
            {
                // An exception from the service call is shown as its message, and the drop-downs
                // are left as they were.
                LabelError.Text = e.Message;
                return;
            }

            // Both drop-downs get the same items in list order, so one index serves both. Each
            // item matching the left or right version is selected, and its origin transaction id
            // is saved for the caption's Details links.
            ddl_OtherDiffLeft.Items.Clear();
            ddl_OtherDiffRight.Items.Clear();

            int index = 0;
            foreach (VaultObjectVersionInfo verInfo in _verInfoList)
            {
                // Item text is "version -- date"; _redirectToNewDiff reads the version back out of
                // this exact layout, so the two must change together.
                string item = string.Format("{0} -- {1}", verInfo.Version, verInfo.TxDate);
                ddl_OtherDiffLeft.Items.Add(item);
                if (verInfo.Version == m_nVersionLeft)
                {
                    ddl_OtherDiffLeft.SelectedIndex = index;
                    m_nTransactionIdLeft = verInfo.OriginTxID;
                }

                ddl_OtherDiffRight.Items.Add(item);
                if (verInfo.Version == m_nVersionRight)
                {
                    ddl_OtherDiffRight.SelectedIndex = index;
                    m_nTransactionIdRight = verInfo.OriginTxID;
                }

                index++;
            }
        }

        /// <summary>
        /// Only records that the user picked another version pair; the redirect happens in
        /// btn_DiffView_Click, which ASP.NET raises after change events in the same postback.
        /// </summary>
        protected void ddl_OtherDiff_Changed(object sender, EventArgs e)
        {
            m_bRedirectToNewDiff = true;
        }

        /// <summary>
        /// Builds a query string for the same page with the chosen versions, keeping the current
        /// Baseline or Version when a choice does not match the pattern. It redirects only when the
        /// flag is set.
        /// </summary>
        protected void _redirectToNewDiff()
        {
            string file = Request.QueryString["File"];
            string obj  = Request.QueryString["Object"];
            string left = Request.QueryString["Baseline"];
            string right = Request.QueryString["Version"];

            string leftSelected = ddl_OtherDiffLeft.SelectedValue;
            string rightSelected = ddl_OtherDiffRight.SelectedValue;

            // extract version
            string pattern = @"(?<version>\d+)\s+--\s(?<datetime>.*)";
            // Captures the leading digits before " -- "; an item beginning "12 -- " yields version
            // 12.
            Regex reg = new Regex(pattern);
            Match m = reg.Match(leftSelected);
            if (m.Success)
                left = m.Groups["version"].Value;

            Match m2 = reg.Match(rightSelected);
            if (m2.Success)
                right = m2.Groups["version"].Value;

            // File and Object are carried over unchanged; the shelveset parameters are not part of
            // the new query.
            string CommonQueryString =
                string.Format("File={0}&Object={1}&Version={2}&Baseline={3}",
                              Server.UrlEncode(file), 
                              Server.UrlEncode(obj),
                              Server.UrlEncode(right),
                              Server.UrlEncode(left));
            string path = Request.Url.AbsolutePath;
            string queryString = string.Format("{0}?{1}", path, CommonQueryString);
            if (m_bRedirectToNewDiff)
                Response.Redirect(queryString);

        }

        /// <summary>
        /// By the time this runs, Page_Load has set m_bDiffModeDirty and any change event has set
        /// the redirect flag. The cookie is written first because Response.Redirect ends the
        /// response.
        /// </summary>
        protected void btn_DiffView_Click(object sender, EventArgs e)
        {
            if (m_bDiffModeDirty)
                _saveDiffModeSettingsToCookie();

            if (m_bRedirectToNewDiff)
                this._redirectToNewDiff();
        }

        /// <summary>
        /// Handle Page Load event.
        /// 
        ///</summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Order matters: every later step needs the query values, and the cookie must be read
            // before the form so the postback comparison has its baseline.
            _parseQueryStrings();
            _initializeDiffModeFromClientCookie();

            // On the first request the drop-downs are filled and the caption is built, which needs
            // the transaction ids set by _getVersionList. On a postback only the mode choices are
            // read; the diff itself is fetched later, in PreRender.
            if (!this.Page.IsPostBack)
            {
                _populateDiffModeFormControls();
                _getVersionList ();
                _loadDiffCaption();
            }
            else
            {
                _extractDiffModeSettingsFromFormControls();
            }
        }

        /// <summary>
        /// Returns the encoded path as plain text when WebCommon.IsAtPath returns false, otherwise
        /// a link to the history page. Its File value joins repository id and encoded path in the
        /// id-then-path form that _parseQueryStrings splits apart.
        /// </summary>
        private string _makeViewHistoryLink()
        {
            if (!WebCommon.IsAtPath(m_nFileRepositoryID, m_strFileRepositoryPath, m_nObjectID))
                return Server.HtmlEncode(m_strFileRepositoryPath);
            return (string.Format("<a href=\"/VaultService/VaultWeb/VaultHistory.aspx?File={0}{1}\">{2}</a>", m_nFileRepositoryID, Server.UrlEncode(m_strFileRepositoryPath), Server.HtmlEncode(m_strFileRepositoryPath)));
        }

        /// <summary>
        /// Builds "Version N (", adds a File link when WebCommon.IsAtPath is true and a Details
        /// link when the transaction id is known, then closes with ")". Version 5 with transaction
        /// -1 and IsAtPath false gives "Version 5 ()".
        /// </summary>
        private string _makeViewFileLink(long version, long transaction_id)
        {
            string s = "";

            s += string.Format("Version {0} (", version);
            if (WebCommon.IsAtPath(m_nFileRepositoryID, m_strFileRepositoryPath, m_nObjectID))
                s += string.Format("<a href=\"/VaultService/VaultWeb/GetFile.aspx?repid={1}&path={2}&version={0}\">File</a> ",
                                    version, m_nFileRepositoryID, Server.UrlEncode(m_strFileRepositoryPath));

            if (transaction_id != -1)
                s += string.Format(" <a href=\"/VaultService/VaultWeb/TransactionDetails.aspx?repid={0}&txid={1}\">Details</a>", 
                    m_nFileRepositoryID, transaction_id);

            s += ")";

            return (s);
        }

        /// <summary>
        /// Version mode shows the path link and both version links; shelveset mode shows a fixed
        /// caption.
        /// </summary>
        private void _loadDiffCaption()
        {
            if (m_ssid == 0)
            {
                lbl_DiffCaption.Text = string.Format("{0} : {1} vs {2}", _makeViewHistoryLink(),
                                        _makeViewFileLink(m_nVersionLeft, m_nTransactionIdLeft),
                                        _makeViewFileLink(m_nVersionRight, m_nTransactionIdRight));
            }
            else
            {
                lbl_DiffCaption.Text = "Repository Version vs Shelveset Version" ;
            }

        }

        /// <summary>
        /// Opens the table with a builder preallocated for about a million characters, lets the
        /// chosen layout add columns and rows, and puts the HTML into the diff label. View state is
        /// off for the label, so this large markup is not sent back and forth and is rebuilt on
        /// each PreRender.
        /// </summary>
        private void _drawDiffBody(ref display_list displayList)
        {
            StringBuilder sb = new StringBuilder("<table class=\"webdiff_table\">\n",1024*1024);

            switch (m_modeType)
            {
                default:
                case enumDiffMode_Type.eUnifiedType:
                    _drawDiffBody_Unified(ref displayList, ref sb);
                    break;
                
                case enumDiffMode_Type.eSideBySideType:
                    _drawDiffBody_SideBySide(ref displayList, ref sb);
                    break;
            }

            sb.Append("</table>\n");

            lbl_DiffBody.EnableViewState = false;
            lbl_DiffBody.Text = sb.ToString();
        }

        /// <summary>
        /// Draws one row per line across six columns: prev link, next link, left number, right
        /// number, sign and text. EQ nodes show the left text with both numbers; NEQ nodes show all
        /// left lines as deletions and then all right lines as insertions.
        /// </summary>
        private void _drawDiffBody_Unified(ref display_list displayList, 
                                           ref StringBuilder sb)
        {
            //	COL elements define the columns: prev next l_line  r_line    @@@ content
            
            sb.Append("<COL id=\"webdiff_colprevlink\"/>");
            sb.Append("<COL id=\"webdiff_colnextlink\"/>");
            sb.Append("<COL id=\"webdiff_collinenrleft\"/>");
            sb.Append("<COL id=\"webdiff_collinenrright\"/>");
            sb.Append("<COL id=\"webdiff_colunified\"/>");
            sb.Append("<COL id=\"webdiff_col_u_content\"/>");
            sb.Append("\n");
            
            // The gap row spans all six columns and is styled only by its class.
            string gaptext = " <tr class=\"webdiff_gaprow\"><td colspan=\"6\"></td></tr>\n";
            string strPrev = "<img src=\"../Style/Images/webdiff_prev.gif\" alt=\"^\">";
            string strNext = "<img src=\"../Style/Images/webdiff_next.gif\" alt=\"v\">";

            foreach (display_node dn in displayList)
            {
                // The gap row is drawn before the EOF check, so a gap flag on EOF produces a last
                // row for trailing lines that were left out.
                if (dn.HasGap())
                    sb.Append(gaptext);

                if (dn.IsEOF())
                    break;

                // The anchor and prev/next links appear only on the first row drawn for a node;
                // when the node has no left lines, that is its first right-side row.
                bool bFirstLine = true;

                for (int k=0; k<dn.m_lenLeft; k++)
                {
                    // we show both old and new linenumbers for unchanged lines and
                    // only the left linenumber for deleted lines.

                    //  	<td>	<td>	<td>	<td>	code comes here
                    //   	prev	next	lnum	lnum

                    sb.Append(" <tr>\n");

                    sb.Append("  <td>");
                    // The anchor is named chg plus the node name, matching the #chg targets of the
                    // prev and next links.
                    if (bFirstLine  &&  dn.m_hrefName != -1)
                        sb.AppendFormat("<a name=\"chg{0}\"></a>", dn.m_hrefName);
                    if (bFirstLine  &&  dn.m_hrefPrev != -1)
                        sb.AppendFormat("<a href=\"#chg{0}\">{1}</a>", dn.m_hrefPrev, strPrev);
                    else
                        sb.Append("&nbsp;");
                    sb.Append("</td>\n");

                    sb.Append("  <td>");
                    if (bFirstLine  &&  dn.m_hrefNext != -1)
                        sb.AppendFormat("<a href=\"#chg{0}\">{1}</a>", dn.m_hrefNext, strNext);
                    else
                        sb.Append("&nbsp;");
                    sb.Append("</td>\n");

                    if (dn.IsEQ())
                    {
                        // unchanged -- show both line numbers -- and no sign

                        sb.AppendFormat("  <td>{0}</td>\n", (dn.m_firstLeft + k + 1));
                        // Line numbers are shown one-based: a node starting at index 7 shows 8 on
                        // its first row.
                        sb.AppendFormat("  <td>{0}</td>\n", (dn.m_firstRight + k + 1));
                        sb.Append("  <td>&nbsp;</td>\n");
                    	// EQ text is read from the left file, and nowrap is added unless wrapping
                    	// was chosen.
                    	sb.AppendFormat("  <td {1}>{0}</td>\n", EncodeString(displayList.m_left_file.m_lines[dn.m_firstLeft + k].m_text),((int)m_modeWrap == (int)enumDiffMode_Wrap.eNoWrap) ? "nowrap" : "");
                    }
                    else
                    {
                        // changed -- only show left linenumber, red '-', bold code
                        
                        sb.AppendFormat("  <td class=\"webdiff_del\">{0}</td>\n", (dn.m_firstLeft + k + 1));
                        sb.Append("  <td>&nbsp;</td>\n");
                        sb.Append("  <td class=\"webdiff_del\">-</td>\n");
                    	sb.AppendFormat("  <td {1} class=\"webdiff_del\">{0}</td>\n", EncodeString(displayList.m_left_file.m_lines[dn.m_firstLeft + k].m_text),((int)m_modeWrap == (int)enumDiffMode_Wrap.eNoWrap) ? "nowrap" : "");
                    }
                    
                    sb.Append(" </tr>\n");

                    bFirstLine = false;
                }
                
                // Insertions follow the deletions of the same change; a pure deletion has
                // m_lenRight 0 and skips this.
                if (dn.IsNEQ()  &&  dn.m_lenRight > 0)
                {
                    // write changed lines of other side

                    for (int k=0; k<dn.m_lenRight; k++)
                    {
                        // only the rightlinenr gets printed for inserted lines.

                        sb.Append(" <tr>\n");

                        sb.Append("  <td>");
                        if (bFirstLine  &&  dn.m_hrefName != -1)
                            sb.AppendFormat("<a name=\"chg{0}\"></a>", dn.m_hrefName);
                        if (bFirstLine  &&  dn.m_hrefPrev != -1)
                            sb.AppendFormat("<a href=\"#chg{0}\">{1}</a>", dn.m_hrefPrev, strPrev);
                        else
                            sb.Append("&nbsp;");
                        sb.Append("</td>\n");

                        sb.Append("  <td>");
                        if (bFirstLine  &&  dn.m_hrefNext != -1)
                            sb.AppendFormat("<a href=\"#chg{0}\">{1}</a>", dn.m_hrefNext, strNext);
                        else
                            sb.Append("&nbsp;");
                        sb.Append("</td>\n");

                        sb.Append("  <td>&nbsp;</td>\n");
                        sb.AppendFormat("  <td class=\"webdiff_add\">{0}</td>\n", (dn.m_firstRight + k + 1));
                        sb.Append("  <td class=\"webdiff_add\">+</td>\n");
                    	sb.AppendFormat("  <td {1} class=\"webdiff_add\">{0}</td>\n", EncodeString(displayList.m_right_file.m_lines[dn.m_firstRight + k].m_text),((int)m_modeWrap == (int)enumDiffMode_Wrap.eNoWrap) ? "nowrap" : "");
                    
                        sb.Append(" </tr>\n");

                        bFirstLine = false;
                    }
                }               
            }
        }
        

        /// <summary>
        /// Draws both files with one row per pair of lines across eight columns: prev and next
        /// links, then number, sign and text for each side. A NEQ node takes as many rows as its
        /// longer side, and the shorter side is padded with three void cells per row; for a change
        /// of 2 left and 5 right lines, rows 3 to 5 have void left cells.
        /// </summary>
        private void _drawDiffBody_SideBySide(ref display_list displayList, 
                                              ref StringBuilder sb)
        {
            //	COL elements define the columns: prev next l_line  content l_line r_line    content r_line


            sb.Append("<COL id=\"webdiff_colprevlink\"/>");
            sb.Append("<COL id=\"webdiff_colnextlink\"/>");
            sb.Append("<COL id=\"webdiff_collinenrleft\"/>");
            sb.Append("<COL id=\"webdiff_colunified\"/>");
            sb.Append("<COL id=\"webdiff_col_l_content\"/>");
            sb.Append("<COL id=\"webdiff_collinenrright\"/>");
            sb.Append("<COL id=\"webdiff_colunified\"/>");
            sb.Append("<COL id=\"webdiff_col_r_content\"/>");
            sb.Append("\n");

            // The gap row spans all eight columns.
            string gaptext = " <tr class=\"webdiff_gaprow\"><td colspan=\"8\"></td></tr>\n";
            string strPrev = "<img src=\"../Style/Images/webdiff_prev.gif\" alt=\"^\">";
            string strNext = "<img src=\"../Style/Images/webdiff_next.gif\" alt=\"v\">";
            string strVoid = "<td class=\"webdiff_void\"></td><td class=\"webdiff_void\"></td><td class=\"webdiff_void\"></td>";

            foreach (display_node dn in displayList)
            {
                if (dn.HasGap())
                    sb.Append(gaptext);
                
                if (dn.IsEOF())
                    break;

                bool bFirstLine = true;

                int lenLine = (dn.m_lenLeft >= dn.m_lenRight) ? dn.m_lenLeft : dn.m_lenRight;
                for (int k=0; k<lenLine; k++)
                {
                    //   	<td>	<td>	<td>	<td>	<td>	  code comes here on two sides
                    //   	prev	next	lnum	lnum
                    
                    sb.Append(" <tr>\n");

                    sb.Append("  <td>");
                    if (bFirstLine  &&  dn.m_hrefName != -1)
                        sb.AppendFormat("<a name=\"chg{0}\"></a>", dn.m_hrefName);
                    if (bFirstLine  &&  dn.m_hrefPrev != -1)
                        sb.AppendFormat("<a href=\"#chg{0}\">{1}</a>", dn.m_hrefPrev, strPrev);
                    else
                        sb.Append("&nbsp;");
                    sb.Append("</td>\n");

                    sb.Append("  <td>");
                    if (bFirstLine  &&  dn.m_hrefNext != -1)
                        sb.AppendFormat("<a href=\"#chg{0}\">{1}</a>", dn.m_hrefNext, strNext);
                    else
                        sb.Append("&nbsp;");
                    sb.Append("</td>\n");

                    // Unchanged rows show the left and right lines side by side at the same offset
                    // k from each side's start.
                    if (dn.IsEQ())
                    {
                        // unchanged -- show line numbers and no signs
                    	
                        sb.AppendFormat("  <td>{0}</td>\n", (dn.m_firstLeft + k + 1));
                        sb.Append("  <td>&nbsp;</td>\n");
                    	sb.AppendFormat("  <td {1}>{0}</td>\n", EncodeString(displayList.m_left_file.m_lines[dn.m_firstLeft + k].m_text),((int)m_modeWrap == (int)enumDiffMode_Wrap.eNoWrap) ? "nowrap" : "");

                        sb.AppendFormat("  <td>{0}</td>\n", (dn.m_firstRight + k + 1));
                        sb.Append("  <td>&nbsp;</td>\n");
                    	sb.AppendFormat("  <td {1}>{0}</td>\n", EncodeString(displayList.m_right_file.m_lines[dn.m_firstRight + k].m_text),((int)m_modeWrap == (int)enumDiffMode_Wrap.eNoWrap) ? "nowrap" : "");
                    }
                    else
                    {
                        // changed -- show line numbers and signs and code

                        if (k < dn.m_lenLeft)
                        {
                            sb.AppendFormat("  <td class=\"webdiff_chg\">{0}</td>\n", (dn.m_firstLeft + k + 1));
                            sb.Append("  <td class=\"webdiff_chg\">-</td>\n");
                            sb.AppendFormat("  <td {1} class=\"webdiff_chg\">{0}</td>\n", EncodeString(displayList.m_left_file.m_lines[dn.m_firstLeft + k].m_text),((int)m_modeWrap == (int)enumDiffMode_Wrap.eNoWrap) ? "nowrap" : "");
                        }
                        else
                            sb.Append(strVoid);
                        
                        if (k < dn.m_lenRight)
                        {
                            sb.AppendFormat("  <td class=\"webdiff_chg\">{0}</td>\n", (dn.m_firstRight + k + 1));
                            sb.Append("  <td class=\"webdiff_chg\">+</td>\n");
                            sb.AppendFormat("  <td {1} class=\"webdiff_chg\">{0}</td>\n", EncodeString(displayList.m_right_file.m_lines[dn.m_firstRight + k].m_text),((int)m_modeWrap == (int)enumDiffMode_Wrap.eNoWrap) ? "nowrap" : "");
                        }
                        else
                            sb.Append(strVoid);
                    }
                    
                    sb.Append(" </tr>\n");

                    bFirstLine = false;
                }               
            }
        }

        /// <summary>
        /// Fetches the DiffList for the current target. On failure it sets LabelError and returns
        /// false. Exceptions are shown, logged through the application's log manager, and also
        /// return false.
        /// </summary>
        private bool _getObjectDiff(out DiffList diffList)
        {
            diffList = null;
            bool ret = false;
            try
            {
                if (m_ssid == 0)
                {
                    int nUserID = VaultServiceAPILib.VaultServiceAPISystem.GetSessionUserID();

                    long nStartingObjId = 0;
                    long nEndingObjId = 0;
                    long ris = 0, rie = 0;
                    // On postbacks Page_Load does not fetch the version list, so it is loaded
                    // here; this also clears and refills the version drop-downs.
                    if (_verInfoList == null)
                    {
                        _getVersionList();
                    }
                    // Finds the object-version id and record id of the right and left versions,
                    // and stops once both object-version ids are nonzero. A version missing from
                    // the list leaves its ids at 0, and they are passed on that way.
                    foreach (VaultObjectVersionInfo verInfo in _verInfoList)
                    {
                        if (verInfo.Version == m_nVersionRight)
                        {
                            nEndingObjId = verInfo.ObjVerID;
                            rie = verInfo.ID;
                        }
                        if (verInfo.Version == m_nVersionLeft)
                        {
                            nStartingObjId = verInfo.ObjVerID;
                            ris = verInfo.ID;
                        }
                        if (0 != nStartingObjId && 0 != nEndingObjId)
                        {
                            break;
                        }
                    }

                    // Both id pairs are passed in right-then-left order.
                    int nRet = VaultServiceAPILib.VaultServiceAPI.GetDiffForWeb(nUserID, m_nFileRepositoryID, m_strFileRepositoryPath,
                                                                                rie,
                                                                                ris,
                                                                                nEndingObjId,
                                                                                nStartingObjId,
                                                                                out diffList);

                    // Success returns at once; every other path falls through to return false.
                    if (nRet == VaultConstants.NO_ERROR)
                    {
                        return true;
                    }

                    LabelError.Text = string.Format(WebResources.WebErrors.GetString("UnableToGetDiff"),
                                                    VaultServiceAPILib.VaultServiceAPISystem.GetErrorString(nRet));

                }
                else
                {
                    int nUserID = VaultServiceAPILib.VaultServiceAPISystem.GetSessionUserID();

                    ShelvesetSummary[] shelvesets = null;

                    VaultLib.ShelvesetDetails ssDetails = null;

                    // Shelveset mode: list the owner's shelvesets in this repository, find the one
                    // whose id is m_ssid, and load its details by name.
                    int nRet = VaultServiceAPI.GetShelveSetList(m_shelvesetOwnerID, m_nFileRepositoryID, ref shelvesets);

                    if (nRet == VaultConstants.NO_ERROR && shelvesets != null)
                    {
                        bool found = false;
                        foreach (ShelvesetSummary summary in shelvesets)
                        {
                            if (summary.ShelvesetId == m_ssid)
                            {
                                nRet = VaultServiceAPI.GetShelveSetDetails(nUserID, m_shelvesetOwnerID, m_nFileRepositoryID, summary.Name, ref ssDetails);
                                if (nRet == VaultConstants.NO_ERROR)
                                {
                                    found = true;
                                    break;
                                }
                                else
                                {
                                    LabelError.Text = "Could not find shelveset " + VaultServiceAPISystem.GetErrorString(nRet);
                                    break;
                                }
                            }
                        }
                        if (!found)
                        {
                            LabelError.Text = "Could not find shelveset with the id " + m_ssid;
                        }
                    }
                    else if (nRet != VaultConstants.NO_ERROR)
                    {
                        LabelError.Text = "Could not find shelvesets " + VaultServiceAPISystem.GetErrorString(nRet);
                    }
                    else
                    {
                        LabelError.Text = "Could not find any shelvesets for the uid " + m_shelvesetOwnerID;
                    }
                    if (ssDetails != null)
                    {
                        // M_ssItemID indexes the shelveset's items; an index at or past the end is
                        // rejected.
                        if (ssDetails.Items.Length <= m_ssItemID)
                        {
                            LabelError.Text = "Shelveset did not have the requested item.";
                            return false;
                        }
                        // The chosen shelved item is passed to the service, which fills diffList.
                        nRet = VaultServiceAPILib.VaultServiceAPI.GetShelveDiffForWeb(nUserID, m_nFileRepositoryID,
                                                                                      ssDetails.Items[m_ssItemID],
                                                                                      out diffList);
                        if (nRet == VaultConstants.NO_ERROR)
                        {
                            return true;
                        }
                    }
                    LabelError.Text = string.Format(WebResources.WebErrors.GetString("UnableToGetDiff"),
                                                    VaultServiceAPILib.VaultServiceAPISystem.GetErrorString(nRet));

                }
            }

            catch (Exception ex)
            {
                LabelError.Text = ex.Message;

                // The log manager is read from shared application state under the key LogManager.
                VaultLogManager vaultLogManager = (VaultLogManager)VaultServiceBase.ApplicationState.Instance[ "LogManager" ];

                vaultLogManager.LogException(ex);
            }
            return (ret);
        }


        /// <summary>
        /// PreRender
        /// </summary>
        protected void Page_PreRender(Object sender, EventArgs e)
        {
            DiffList diffList;
            
            // When the diff cannot be fetched, neither label's visibility changes and LabelError
            // holds the reason.
            if (!_getObjectDiff(out diffList))
                return;

            if (diffList.Count == 0)
            {
                // empty diff list means no changes on this file.
                
                lbl_DiffBody.Visible = false;
                lbl_DiffEmpty.Visible = true;
            }
            else
            {
                // we have one or more changes on this file.
                
                display_list displayList = new display_list(m_modeContext, ref diffList);

                // The display list uses the context mode set during Page_Load, which on a postback
                // already reflects the posted drop-downs.
                lbl_DiffEmpty.Visible = false;
                lbl_DiffBody.Visible  = true;
                
                _drawDiffBody(ref displayList);
            }
		}

        /// <summary>
        /// HTML-encodes the line, then keeps its spacing visible: each pair of spaces becomes two
        /// non-breaking spaces and each tab becomes four. Pairs are replaced left to right, so
        /// three spaces become two &amp;nbsp; and one plain space.
        /// </summary>
        private String EncodeString( String diffString ){
            String htmlString = System.Web.HttpUtility.HtmlEncode(diffString);
            String preserveString = htmlString.Replace("  ", "&nbsp;&nbsp;");
            return preserveString.Replace("\t", "&nbsp;&nbsp;&nbsp;&nbsp;");
		}
		#region Web Form Designer generated code
		/// <summary>
		/// Wires up Page_Load and Page_PreRender before the base OnInit runs.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
            this.PreRender += new EventHandler(Page_PreRender);
		}
		#endregion

		#endregion
	}
}
