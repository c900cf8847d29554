/*
 * Loads one project file, then sets, refreshes or strips four source-control binding values
 * (SccProjectName, SccLocalPath, SccAuxPath, SccProvider) and writes the result to the project
 * path plus util.OutputFileSuffix. The constructor picks the format by extension and loads it.
 * MSBuild-style XML keeps the bindings as child elements of PropertyGroup, .vcproj XML keeps them
 * as attributes of the VisualStudioProject root, and .dbp files go through DBPProject. After a
 * successful load only the matching one of m_xml_1, m_xml_2 and m_dbp is non-null, and Rewrite
 * dispatches on whichever it finds. Website projects load nothing, and both Rewrite and
 * MakeWriteable then return true without touching the disk.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;

namespace VaultServiceAPILib
{
    internal class prj
    {
        /// <summary>
        /// Project path as passed in; the output path is this string with util.OutputFileSuffix
        /// appended, so an empty suffix means the source file itself is overwritten.
        /// </summary>
        private string m_strPath;
        /// <summary>
        /// Left false when the constructor returns early on an unsupported extension or a failed
        /// load; callers read it through Valid.
        /// </summary>
        private bool m_bValid = false;
        private bool m_bIsWebsite = false;

        /// <summary>
        /// Format 1 elements sit in the MSBuild default namespace, and unprefixed XPath names match
        /// only elements in no namespace, so every query on this document goes through the "x"
        /// prefix bound in m_xmlnsmgr_1.
        /// </summary>
        private XmlDocument m_xml_1;
        private XmlNamespaceManager m_xmlnsmgr_1;

        /// <summary>
        /// Queried with the unprefixed path /VisualStudioProject, so no namespace manager is kept
        /// for it.
        /// </summary>
        private XmlDocument m_xml_2;

        private DBPProject m_dbp;

        /// <summary>
        /// The switch compares extensions case-sensitively, so ".CSPROJ" falls to the default
        /// branch and is reported as unsupported.
        /// </summary>
        public prj(string strPathProject, bool bIsWebSite)
        {
            m_strPath = strPathProject;
            m_bIsWebsite = bIsWebSite;

            // Websites skip loading entirely, leaving all three document fields null.
            if (!bIsWebSite)
            {
                string strExt = Path.GetExtension(m_strPath);
                switch (strExt)
                {
                    case ".csproj":
                    case ".vbproj":
                    case ".vjsproj":
                        if (!load_xml_1())
                            return;
                        break;

                    case ".vcproj":
                        if (!load_xml_2())
                            return;
                        break;

                    case ".dbp":
                        if (!load_dbp())
                            return;
                        break;

                    default:
                        util.Err(string.Format("Unsupported project type [{0}] for [{1}]", strExt, m_strPath));
                        return;
                }
            }

            m_bValid = true;

            string strWorking = Path.GetDirectoryName(m_strPath);

            m_bValid = true;
        }

        /// <summary>
        /// SccLocalPath is built as "&lt;id&gt;~&lt;guid&gt;", e.g. 42 and "abc" give "42~abc";
        /// every branch ends with its matching writer or returns false.
        /// </summary>
        public bool Rewrite(string strProjectName, string strServicePath, int nRepositoryId, string strRepositoryGuid, bool bRemoveBindings)
        {
            if (m_bIsWebsite)
                return true;

            // When all three binding entries already match and no removal is asked for, the file
            // is still written so the output reflects the current content. The comparison ignores
            // case, so a binding that differs only in case counts as a match.
            if (m_xml_1 != null)
            {
                // Only three values are compared; a differing SccProjectName alone still takes the
                // early write path and is not updated.
                if (!bRemoveBindings
                    && existsAndIsEqual_xml_1("SccLocalPath", string.Format("{0}~{1}", nRepositoryId, strRepositoryGuid))
                    && existsAndIsEqual_xml_1("SccAuxPath", strServicePath)
                    && existsAndIsEqual_xml_1("SccProvider", util.ProviderName()))
                {
                    // Format 1 is written with two-space indentation in UTF-8; format 2 below uses
                    // one tab and Encoding.Default.
                    return write_xml(m_xml_1, 2, ' ', Encoding.UTF8);
                }
                else
                {
                    if (bRemoveBindings)
                        return remove_xml_1();
                    else
                        return rewrite_xml_1(strProjectName, strServicePath, nRepositoryId, strRepositoryGuid);
                }
            }
            else if (m_xml_2 != null)
            {
                if (!bRemoveBindings
                    && existsAndIsEqual_xml_2("SccLocalPath", string.Format("{0}~{1}", nRepositoryId, strRepositoryGuid))
                    && existsAndIsEqual_xml_2("SccAuxPath", strServicePath)
                    && existsAndIsEqual_xml_2("SccProvider", util.ProviderName()))
                {
                    return write_xml(m_xml_2, 1, '\t', Encoding.Default);
                }
                else
                {
                    if (bRemoveBindings)
                        return remove_xml_2();
                    else
                        return rewrite_xml_2(strProjectName, strServicePath, nRepositoryId, strRepositoryGuid);
                }
            }
            else if (m_dbp != null)
            {
                // For .dbp files the four values are always assigned and written, whatever
                // bRemoveBindings holds.
                m_dbp.SccProjectName = strProjectName;
                m_dbp.SccLocalPath = string.Format("{0}~{1}", nRepositoryId, strRepositoryGuid);
                m_dbp.SccAuxPath = strServicePath;
                m_dbp.SccProvider = util.ProviderName();
                return write_dbp();
            }
            // Reached when nothing was loaded, for instance when the constructor returned early.
            return false;
        }

        public bool Valid
        {
            get
            {
                return m_bValid;
            }
        }

        public string Pathname
        {
            get
            {
                return m_strPath;
            }
        }

        #region format 1

        /// <summary>
        /// Setting XmlResolver to null stops Load from fetching external resources such as a DTD;
        /// any load or parse exception is logged and turned into false.
        /// </summary>
        private bool load_xml_1()
        {
            try
            {
                m_xml_1 = new XmlDocument();
                m_xml_1.XmlResolver = null;
                m_xml_1.Load(m_strPath);
                m_xmlnsmgr_1 = new XmlNamespaceManager(m_xml_1.NameTable);
                // The "x" prefix used in every format 1 XPath maps to this namespace URI.
                m_xmlnsmgr_1.AddNamespace("x", "http://schemas.microsoft.com/developer/msbuild/2003");
            }
            catch (Exception e)
            {
                util.Err(string.Format("Exception processing project XML (format 1) file [{0}]", m_strPath));
                util.Err(string.Format("Message [{0}]", e.Message));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Succeeds only when the first matching element's text is exactly "SAK", compared
        /// case-sensitively, unlike existsAndIsEqual_xml_1.
        /// </summary>
        private bool verify_sak_1(string strKey)
        {
            string path = string.Format("/x:Project/x:PropertyGroup/x:{0}", strKey);
            // SelectSingleNode returns the first match in document order, so with several
            // PropertyGroups only the first element of that name is examined.
            XmlNode node = m_xml_1.SelectSingleNode(path, m_xmlnsmgr_1);
            if (null == node)
            {
                util.Err(string.Format("Node [{0}] not found in file [{1}]", strKey, m_strPath));
                return false;
            }
            string strInner = node.InnerText;
            if (strInner != "SAK")
            {
                util.Err(string.Format("Expected 'SAK' in node [{0}] in file [{1}]", strKey, m_strPath));
                return false;
            }
            return true;
        }
        #endregion

        #region DBP project file

        /// <summary>
        /// Any exception from DBPProject.LoadFromFile is logged and reported as false, leaving the
        /// object stored but Valid false.
        /// </summary>
        private bool load_dbp()
        {
            try
            {
                m_dbp = new DBPProject();
                m_dbp.LoadFromFile(m_strPath);
            }
            catch (Exception e)
            {
                util.Err(string.Format("Exception processing DBP project file [{0}]", m_strPath));
                util.Err(string.Format("Message [{0}]", e.Message));
                return false;
            }

            return true;
        }

        #endregion

        #region xml 1

        /// <summary>
        /// False when the element is missing; string.Compare with ignoreCase true makes "ABC" equal
        /// "abc".
        /// </summary>
        private bool existsAndIsEqual_xml_1(string strKey, string test)
        {
            string path = string.Format("/x:Project/x:PropertyGroup/x:{0}", strKey);
            XmlNode node = m_xml_1.SelectSingleNode(path, m_xmlnsmgr_1);
            return null != node && (string.Compare(node.InnerText, test, true) == 0);
        }

        /// <summary>
        /// Looks the value up as an attribute of the root element; a missing root is logged and
        /// treated as not equal.
        /// </summary>
        private bool existsAndIsEqual_xml_2(string strKey, string test)
        {
            XmlNode node = m_xml_2.SelectSingleNode("/VisualStudioProject");
            if (null == node)
            {
                util.Err(string.Format("Node [{0}] not found in file [{1}]", "VisualStudioProject", m_strPath));
                return false;
            }

            return (null != node.Attributes[strKey])
                && string.Compare(node.Attributes[strKey].Value, test, true) == 0;
        }

        /// <summary>
        /// Updates run in a fixed order and stop at the first failure; earlier changes stay only in
        /// memory because nothing is written on that path.
        /// </summary>
        private bool rewrite_xml_1(
            string strProjectName, 
            string strServicePath, 
            int nRepositoryId,
            string strRepositoryGuid)
        {
            if (!update_field_xml_1("SccProjectName", strProjectName))
                return false;
            if (!update_field_xml_1("SccLocalPath", string.Format("{0}~{1}", nRepositoryId, strRepositoryGuid)))
                return false;
            if (!update_field_xml_1("SccAuxPath", strServicePath))
                return false;
            if (!update_field_xml_1("SccProvider", util.ProviderName()))
                return false;

            return write_xml(m_xml_1, 2, ' ', Encoding.UTF8);
        }

        private bool update_field_xml_1(string strKey, string strValue)
        {
            // With the empty prefix, path is just "/x:Project/x:PropertyGroup" and path2 appends
            // "/x:" plus the key.
            string strNamespacePrefix = "";
            string path = string.Format("/x:Project/x:PropertyGroup{0}", strNamespacePrefix);
            string path2 = path + "/x:" + strKey;

            XmlNode node = m_xml_1.SelectSingleNode(path2, m_xmlnsmgr_1);
            if (null == node)
            {
                XmlNode parent = m_xml_1.SelectSingleNode(path, m_xmlnsmgr_1);
                if (null == parent)
                {
                    util.Err("Couldn't understand the format of this project file.  It's probably a VS 2003 project file");
                    return false;
                }
                // The new element takes the parent's namespace URI so it serialises without a
                // stray xmlns and later "x:" queries find it.
                XmlNode newNode = m_xml_1.CreateNode(XmlNodeType.Element, strKey, parent.NamespaceURI);
                // The element is appended at the end of the first PropertyGroup, not the one a
                // search by path2 might later match.
                node = parent.AppendChild(newNode);
            }
            node.InnerText = strValue;
            return true;
        }

        /// <summary>
        /// All four elements must exist; the first missing one stops the removal and the file is
        /// not written.
        /// </summary>
        private bool remove_xml_1()
        {
            if (!remove_field_xml_1("SccProjectName"))
                return false;
            if (!remove_field_xml_1("SccLocalPath"))
                return false;
            if (!remove_field_xml_1("SccAuxPath"))
                return false;
            if (!remove_field_xml_1("SccProvider"))
                return false;

            return write_xml(m_xml_1, 2, ' ', Encoding.UTF8);
        }

        /// <summary>
        /// xpg is the first PropertyGroup, while node may sit under a later PropertyGroup.
        /// </summary>
        private bool remove_field_xml_1(string strKey)
        {
            string strNamespacePrefix = "";
            string path = string.Format("/x:Project/x:PropertyGroup{0}", strNamespacePrefix);
            string path2 = string.Format("/x:Project/x:PropertyGroup/x:{0}", strKey);
            XmlNode xpg = m_xml_1.SelectSingleNode(path, m_xmlnsmgr_1);
            XmlNode node = m_xml_1.SelectSingleNode(path2, m_xmlnsmgr_1);
            if (null == xpg || null == node)
            {
                util.Err(string.Format("Node [{0}] not found in file [{1}]", strKey, m_strPath));
                return false;
            }
            // RemoveChild throws when node is not a direct child of xpg, which this catch logs and
            // turns into false.
            try
            {
                xpg.RemoveChild(node);
            }
            catch (Exception e)
            {
                util.Err(string.Format("Exception removing tag [{0}] in XML (format 1) file [{1}]", strKey, m_strPath));
                util.Err(string.Format("Message [{0}]", e.Message));
                return false;
            }
            return true;
        }
        #endregion
        #region xml 2

        /// <summary>
        /// Loaded like format 1 but with no namespace manager, since format 2 queries use plain
        /// names.
        /// </summary>
        private bool load_xml_2()
        {
            try
            {
                m_xml_2 = new XmlDocument();
                m_xml_2.XmlResolver = null;
                m_xml_2.Load(m_strPath);
            }
            catch (Exception e)
            {
                util.Err(string.Format("Exception processing project XML (format 2) file [{0}]", m_strPath));
                util.Err(string.Format("Message [{0}]", e.Message));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Requires the root attribute to be exactly "SAK", compared case-sensitively.
        /// </summary>
        private bool verify_sak_2(string strKey)
        {
            XmlNode node = m_xml_2.SelectSingleNode("/VisualStudioProject");
            if (null == node)
            {
                util.Err(string.Format("Node [{0}] not found in file [{1}]", "VisualStudioProject", m_strPath));
                return false;
            }
            string strInner = node.Attributes[strKey].Value;
            if (strInner != "SAK")
            {
                util.Err(string.Format("Expeced 'SAK' in attribute [{0}] in file [{1}]", strKey, m_strPath));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same fixed order and early stop as rewrite_xml_1, with the values set as root
        /// attributes.
        /// </summary>
        private bool rewrite_xml_2(
            string strProjectName, 
            string strServicePath,
            int nRepositoryId,
            string strRepositoryGuid)
        {
            if (!update_field_xml_2("SccProjectName", strProjectName))
                return false;
            if (!update_field_xml_2("SccLocalPath", string.Format("{0}~{1}", nRepositoryId, strRepositoryGuid)))
                return false;
            if (!update_field_xml_2("SccAuxPath", strServicePath))
                return false;
            if (!update_field_xml_2("SccProvider", util.ProviderName()))
                return false;

            return write_xml(m_xml_2, 1, '\t', Encoding.Default);
        }

        /// <summary>
        /// An existing attribute is overwritten in place; otherwise a new one is created and
        /// attached by name with SetNamedItem.
        /// </summary>
        private bool update_field_xml_2(string strKey, string strValue)
        {
            XmlNode node = m_xml_2.SelectSingleNode("/VisualStudioProject");
            if (null == node)
            {
                util.Err(string.Format("Node [{0}] not found in file [{1}]", "VisualStudioProject", m_strPath));
                return false;
            }
            if (null != node.Attributes[strKey])
            {
                node.Attributes[strKey].Value = strValue;
            }
            else
            {
                // The document node's NamespaceURI is empty, so the new attribute is unqualified
                // and later lookups by plain name find it.
                XmlNode newAttr = m_xml_2.CreateNode(XmlNodeType.Attribute, strKey, m_xml_2.NamespaceURI);
                newAttr.Value = strValue;
                node.Attributes.SetNamedItem(newAttr);
            }
            return true;
        }

        /// <summary>
        /// Stops at the first failure, so the file is written only when all four removals succeed.
        /// </summary>
        private bool remove_xml_2()
        {
            if (!remove_field_xml_2("SccProjectName"))
                return false;
            if (!remove_field_xml_2("SccLocalPath"))
                return false;
            if (!remove_field_xml_2("SccAuxPath"))
                return false;
            if (!remove_field_xml_2("SccProvider"))
                return false;

            return write_xml(m_xml_2, 1, '\t', Encoding.Default);
        }

        /// <summary>
        /// Removes the attribute found by name from the root element.
        /// </summary>
        private bool remove_field_xml_2(string strKey)
        {
            XmlNode node = m_xml_2.SelectSingleNode("/VisualStudioProject");
            if (null == node)
            {
                util.Err(string.Format("Node [{0}] not found in file [{1}]", "VisualStudioProject", m_strPath));
                return false;
            }
            XmlAttribute att = node.Attributes[strKey];
            node.Attributes.Remove(att);
            return true;
        }
        #endregion

        /// <summary>
        /// Setting FileAttributes.Normal clears read-only among the other attributes; with an empty
        /// suffix the writers open m_strPath itself, which a read-only file would refuse.
        /// </summary>
        public bool MakeWriteable()
        {
            if (m_bIsWebsite)
                return true;

            try
            {
                File.SetAttributes(m_strPath, FileAttributes.Normal);
            }
            catch (Exception e)
            {
                util.Err(string.Format("Could not make [{0}] writeable.", m_strPath));
                util.Err(string.Format("Message [{0}]", e.Message));
                return false;
            }
            return true;
        }

        /// <summary>
        /// With a non-empty suffix an existing output file is left untouched and success is
        /// returned; with an empty suffix the check never applies and the source is overwritten.
        /// </summary>
        private bool write_xml(XmlDocument xml, int indent, char chIndent, Encoding enc)
        {
            string strOutputPath = m_strPath + util.OutputFileSuffix;
            if (File.Exists(strOutputPath) && util.OutputFileSuffix != string.Empty)
                return true;

            util.Log(string.Format("Updating project file [{0}]", strOutputPath));

            try
            {
                // The StreamWriter is opened with append false, so any existing file at the output
                // path is truncated before writing.
                XmlTextWriter write = new XmlTextWriter(new StreamWriter(strOutputPath, false, enc));
                write.Formatting = Formatting.Indented;
                write.Indentation = indent;
                write.IndentChar = chIndent;
                xml.PreserveWhitespace = true;
                // WriteTo serialises the whole document through the indenting writer, and Close
                // then flushes and closes the underlying stream.
                xml.WriteTo(write);
                write.Flush();
                write.Close();
            }
            catch (Exception e)
            {
                util.Err(string.Format("Error writing project file [{0}]", strOutputPath));
                util.Err(string.Format("Message [{0}]", e.Message));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Uses the same output path and skip rule as write_xml, but serialisation is left to
        /// DBPProject.WriteToFile.
        /// </summary>
        private bool write_dbp()
        {
            string strOutputPath = m_strPath + util.OutputFileSuffix;
            if (File.Exists(strOutputPath) && util.OutputFileSuffix != string.Empty)
                return true;

            util.Log(string.Format("Updating project file [{0}]", strOutputPath));

            try
            {
                m_dbp.WriteToFile(strOutputPath);
            }
            catch (Exception e)
            {
                util.Err(string.Format("Error writing project file [{0}]", strOutputPath));
                util.Err(string.Format("Message [{0}]", e.Message));
                return false;
            }
            return true;
        }
    }
}
