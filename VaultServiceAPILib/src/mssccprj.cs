/*
 * Parses an INI-style source control file into global name/value pairs and named sections, then
 * answers queries about a section's SCC_Aux_Path value. Section names and their
 * NameValueCollections are kept in two parallel lists whose indexes must stay equal, so the index
 * from lookupSection selects the matching collection. Valid becomes true only when every line was
 * read and recognised; a read error or an unknown line stops parsing and is logged through
 * util.Err. getServicePath and getRepositoryId both split the aux path text that getAuxPath
 * returns.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Specialized;
using System.Text.RegularExpressions;

namespace VaultServiceAPILib
{
	/// <summary>
	/// This class models the .vspscc and .scc files
	///		They are normal win.ini style files
	/// </summary>
	internal class mssccprj
	{
		private bool m_bValid = false;
		private string m_strPath;
		private ArrayList m_alSectionNames;
		private ArrayList m_alNameValues;
		private NameValueCollection m_nvcolGlobal;

		public mssccprj(string strPath)
		{
			m_strPath = strPath;
			m_alSectionNames = new ArrayList();
			m_alNameValues = new ArrayList();

			m_nvcolGlobal = new NameValueCollection();

			string[] arrLines;

			try
			{
				util.Log("Reading SCC file [" + m_strPath + "]");
				arrLines = File.ReadAllLines(m_strPath);
			}
			catch(Exception e)
			{
				util.Err("Error reading SCC file [" + m_strPath + "]");
				util.Err(string.Format("Message [{0}]", e.Message));
				return;
			}

			// A line is a section header when it matches [name]. Otherwise it must match name =
			// value, where the name is word characters and the value is the rest of the line.
			Regex reg1 = new Regex(@"\s*\[(?<section>[^\]]*)\]");
			Regex reg2 = new Regex(@"\s*(?<name>\w+)\s*=\s*(?<value>.*)");

			int ndxSection = -1;
			int ndxNVPair = -1;
			foreach(string str in arrLines)
			{
				string strLine = str.Trim();

				// Blank lines and lines beginning with ';' are comments and are skipped.
				if(strLine == "" || strLine.StartsWith(";"))
					continue;

				Match m1 = reg1.Match(strLine);
				if(m1.Success)
				{
					string strSectionName = m1.Groups["section"].Value;
					ndxSection = m_alSectionNames.Add(strSectionName);
					ndxNVPair = m_alNameValues.Add(new NameValueCollection());

					if(ndxSection != ndxNVPair)
					{
						util.Err("Coding Error: section ndx != NVPair ndx");
						return;
					}
					continue;
				}
				
				Match m2 = reg2.Match(strLine);
				if(m2.Success)
				{
					string strName = m2.Groups["name"].Value;
					string strValue = m2.Groups["value"].Value;

					// Pairs that appear before the first section header go to the global
					// collection. NameValueCollection.Add joins the values of a repeated name with
					// commas.
					if(ndxNVPair == -1)
					{
						m_nvcolGlobal.Add(strName, strValue);
					}
					else
					{
						((NameValueCollection)m_alNameValues[ndxNVPair]).Add(strName, strValue);
					}
				} 
				else
				{
					util.Err(string.Format("Unknown line [{0}] in file [{1}]", strLine, m_strPath));
					return;
				}
			}

			m_bValid = true;
		}

		public int lookupSection(string strSection)
		{
			// Names are matched exactly and case-sensitively; with duplicate section names, the
			// first one wins.
			int iSection = m_alSectionNames.IndexOf(strSection);
			if (iSection == -1)
			{
				util.Err(string.Format("Could not find section [{0}] in [{1}]", strSection, m_strPath));
				return -1;
			}

			return iSection;			
		}

		/*
	$/RepositoryPath:servername|servicepath|repositoryname
	$/RepositoryPath:servername|servicepath|repositoryname:repID
		 */
		public bool getAuxPath(string strSection, out string strAuxPath)
		{
			int iSection = lookupSection(strSection);
			if(iSection == -1)
			{
				strAuxPath = "";
				return false;
			}
			// Returns true even when the section has no SCC_Aux_Path, leaving strAuxPath null, so
			// callers also check for null.
			strAuxPath = ((NameValueCollection)m_alNameValues[iSection])["SCC_Aux_Path"];
			return true;
		}

		public bool getServicePath(string strSection, out string strServicePath)
		{
			string strAuxPath;
			if(!getAuxPath(strSection, out strAuxPath) || strAuxPath == null)
			{
				strServicePath = "";
				return false;
			}

			int ndxServicePath = strAuxPath.IndexOf('|');
			// Takes the text before the first '|'; for "host|svc|Repo:7" this gives "host".
			strServicePath = strAuxPath.Substring(0, ndxServicePath);


			return true;
		}

		public bool getRepositoryId(string strSection, out int nRepositoryId)
		{
			string strAuxPath;

			if(!getAuxPath(strSection, out strAuxPath) || strAuxPath == null)
			{
				nRepositoryId = -1;
				return false;
			}

			int ndxServicePath = strAuxPath.IndexOf('|');
			// Looks for ':' only after the first '|'. For "host|svc|Repo:7" this yields "7",
			// giving id 7. Without a colon, the whole text is parsed and the parse fails.
			int ndxColon = strAuxPath.IndexOf(':', ndxServicePath);

			string strRepID = strAuxPath.Substring(ndxColon+1);
			
			if(!int.TryParse(strRepID, out nRepositoryId))
			{
				nRepositoryId = -1;
				util.Err(string.Format("Could not get Repository Id from SCC_Aux_Path value [{0}] in [{1}]", strSection, m_strPath));
				return false;
			}

			return true;
		}

		public void DebugDump()
		{
			util.Log("Contents of SCC file [" + m_strPath + "]");
			util.Log(string.Format("    Global N/V Pairs:"));
			for(int i = 0; i < m_nvcolGlobal.Count; i++)
			{
				util.Log(string.Format("        [{0}][{1}]", m_nvcolGlobal.GetKey(i), m_nvcolGlobal.Get(i)));
			}
			for(int i = 0; i < m_alSectionNames.Count; i++)
			{
				util.Log(string.Format("    Section: [{0}]", m_alSectionNames[i]));
				for(int j = 0; j < ((NameValueCollection)m_alNameValues[i]).Count; j++)
				{
					util.Log(string.Format("        [{0}][{1}]", ((NameValueCollection)m_alNameValues[i]).GetKey(j), ((NameValueCollection)m_alNameValues[i]).Get(j)));
				}
			}

		}

		public bool Valid { get { return m_bValid; } }
	}
}
