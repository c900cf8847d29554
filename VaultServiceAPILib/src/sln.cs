using System;
using System.Collections;
using System.IO;
using System.Text;

namespace VaultServiceAPILib
{
    /// <summary>
    /// A Visual Studio solution file (.sln) and the projects it lists. Rebinding moves the
    /// solution and each project from the MSSCCI binding (GlobalSection(SourceCodeControl)) to the
    /// plugin's own global section, or removes every binding.
    /// </summary>
    internal class sln
    {
        private const string SOLUTION_HEADER = "Microsoft Visual Studio Solution File";
        private const string WEBSITE_KEY_GUID = "E24C65DC-7377-472B-9ABA-BC803B73C61A";
        private const string MSSCCI_SECTION = "SourceCodeControl";

        private string m_strPath;
        private bool m_bValid = false;
        private ArrayList m_alLines;
        private ArrayList m_alProjects = new ArrayList();

        /// <summary>Repository the solution is bound to.</summary>
        public int RepositoryId;
        /// <summary>Unique id (guid) of that repository.</summary>
        public string RepositoryGuid;
        /// <summary>URL of the server's service.</summary>
        public string ServerURL;

        /// <summary>
        /// Reads the solution and parses its Project lines. Valid is false when the file cannot be
        /// read, has no solution header, or holds a Project line that does not parse.
        /// </summary>
        public sln(string strPath)
        {
            m_strPath = strPath;
            try
            {
                util.Log(string.Format("Reading solution file [{0}]", m_strPath));
                m_alLines = new ArrayList(File.ReadAllLines(m_strPath));
            }
            catch (Exception e)
            {
                util.Err(string.Format("Error reading solution file [{0}]", m_strPath));
                util.Err(string.Format("Message [{0}]", e.Message));
                return;
            }

            bool bHeader = false;
            foreach (string strLine in m_alLines)
            {
                if (strLine.Trim().StartsWith(SOLUTION_HEADER))
                    bHeader = true;
            }
            if (!bHeader)
            {
                // Program.RebindSolution rebinds any other file as a single project.
                if (m_strPath.EndsWith(".sln"))
                    util.Err(string.Format("[{0}] is not a solution file", m_strPath));
                return;
            }

            foreach (string strLine in m_alLines)
            {
                if (!strLine.StartsWith("Project("))
                    continue;
                slnprjinfo info = new slnprjinfo(strLine);
                if (!info.Valid)
                    return;
                info.m_bIsWebSite = string.Compare(info.m_strKeyGuid, WEBSITE_KEY_GUID, true) == 0;
                info.m_bHas_GSSCC_Info = isInMsscciSection(info.ProjectPath);
                m_alProjects.Add(info);
            }
            m_bValid = true;
        }

        public bool Valid { get { return m_bValid; } }

        /// <summary>
        /// Loads every project file the solution lists; stops at the first that fails to load.
        /// </summary>
        public bool LoadProjects()
        {
            string strDirSln = Path.GetDirectoryName(Path.GetFullPath(m_strPath));
            string strSlnName = Path.GetFileName(m_strPath);
            foreach (slnprjinfo info in m_alProjects)
            {
                if (!info.LoadProjectFile(strDirSln, strSlnName))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Clears read-only on the solution and on every loaded project.
        /// </summary>
        public bool MakeWriteable()
        {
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
            foreach (slnprjinfo info in m_alProjects)
            {
                if (info.m_prj != null && !info.m_prj.MakeWriteable())
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Rewrites every loaded project, then the solution: the MSSCCI section and any earlier
        /// plugin section are dropped, web sites lose their Scc lines, and unless bindings are
        /// removed the plugin section and the web sites' bindings are written anew.
        /// </summary>
        public bool RewriteAll(bool bRemoveBindings)
        {
            bool bRet = true;
            foreach (slnprjinfo info in m_alProjects)
            {
                if (info.m_prj != null && !info.m_bIsWebSite)
                {
                    if (!info.m_prj.Rewrite(info.ProjectName, ServerURL, RepositoryId, RepositoryGuid, bRemoveBindings))
                        bRet = false;
                }
            }
            if (!bRet)
                return false;
            return writeSolution(bRemoveBindings);
        }

        private string localPath()
        {
            return string.Format("{0}~{1}", RepositoryId, RepositoryGuid);
        }

        /// <summary>
        /// True when the MSSCCI section names the project (SccProjectUniqueNameN = path, where the
        /// solution doubles each backslash).
        /// </summary>
        private bool isInMsscciSection(string strPrjPath)
        {
            bool bInSection = false;
            foreach (string str in m_alLines)
            {
                string strLine = str.Trim();
                if (strLine.StartsWith("GlobalSection(" + MSSCCI_SECTION + ")"))
                    bInSection = true;
                else if (strLine.StartsWith("EndGlobalSection"))
                    bInSection = false;
                else if (bInSection && strLine.StartsWith("SccProjectUniqueName"))
                {
                    int ndx = strLine.IndexOf('=');
                    if (ndx >= 0 && string.Compare(strLine.Substring(ndx + 1).Trim().Replace("\\\\", "\\"), strPrjPath, true) == 0)
                        return true;
                }
            }
            return false;
        }

        private bool writeSolution(bool bRemoveBindings)
        {
            string strOutputPath = m_strPath + util.OutputFileSuffix;
            if (File.Exists(strOutputPath) && util.OutputFileSuffix != string.Empty)
                return true;

            ArrayList alOut = new ArrayList();
            bool bSkipSection = false;
            bool bInWebSite = false;
            slnprjinfo infoWebSite = null;
            int iProject = 0;
            foreach (string str in m_alLines)
            {
                string strLine = str.Trim();
                if (bSkipSection)
                {
                    if (strLine.StartsWith("EndGlobalSection"))
                        bSkipSection = false;
                    continue;
                }
                if (strLine.StartsWith("GlobalSection(" + MSSCCI_SECTION + ")") || util.IsPersistenceSection(strLine))
                {
                    bSkipSection = true;
                    continue;
                }
                if (str.StartsWith("Project("))
                {
                    slnprjinfo info = (slnprjinfo)m_alProjects[iProject++];
                    bInWebSite = info.m_bIsWebSite;
                    infoWebSite = bInWebSite ? info : null;
                }
                else if (str.StartsWith("EndProject"))
                    bInWebSite = false;

                if (bInWebSite && strLine.StartsWith("Scc"))
                    continue;
                if (bInWebSite && !bRemoveBindings && strLine.StartsWith("EndProjectSection"))
                {
                    alOut.Add(string.Format("\t\tSccProjectName = \"{0}\"", infoWebSite.ProjectName));
                    alOut.Add(string.Format("\t\tSccAuxPath = \"{0}\"", ServerURL));
                    alOut.Add(string.Format("\t\tSccLocalPath = \"{0}\"", localPath()));
                    alOut.Add(string.Format("\t\tSccProvider = \"{0}\"", util.ProviderName()));
                }
                if (!bRemoveBindings && strLine == "Global")
                {
                    alOut.Add(str);
                    alOut.Add(string.Format("\tGlobalSection({0}) = preSolution", util.PersistenceKey()));
                    alOut.Add(string.Format("\t\tSccPackage = {{{0}}}", util.GuidPackageString()));
                    alOut.Add(string.Format("\t\tSccAuxPath = {0}", ServerURL));
                    alOut.Add(string.Format("\t\tSccLocalPath = {0}", localPath()));
                    alOut.Add("\tEndGlobalSection");
                    continue;
                }
                alOut.Add(str);
            }

            util.Log(string.Format("Updating solution file [{0}]", strOutputPath));
            try
            {
                // Solutions are written in UTF-8 with a byte order mark, as Visual Studio saves them.
                File.WriteAllLines(strOutputPath, (string[])alOut.ToArray(typeof(string)), new UTF8Encoding(true));
            }
            catch (Exception e)
            {
                util.Err(string.Format("Error writing solution file [{0}]", strOutputPath));
                util.Err(string.Format("Message [{0}]", e.Message));
                return false;
            }
            return true;
        }
    }
}
