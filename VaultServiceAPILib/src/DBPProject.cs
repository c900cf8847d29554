/*
 * Reads a line-based project file, drops every line whose trimmed text starts with "Scc", and
 * keeps the rest in two lists split at the first "Begin Folder" line. WriteToFile writes those
 * lists back, with four Scc lines built from the public fields inserted at the split. LoadFromFile
 * must run first so the lines and the reader's encoding are kept.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Security.Cryptography;

namespace VaultServiceAPILib
{
	internal class DBPProject
	{

		public string SccProjectName    = "";
		public string SccLocalPath      = "";
		public string SccAuxPath        = "";
		public string SccProvider       = "";

		private ArrayList linesBeforeFirstFolder = new ArrayList();
		private ArrayList linesAfterFirstFolder = new ArrayList();

		private string projectName      = "";

		private Encoding enc            = System.Text.Encoding.Default;

		public void LoadFromFile(string filePath)
		{
			bool pastFirstFolder = false;
			using (TextReader textReader = new StreamReader(filePath, true))
			{
				String line = "";
				this.enc = ((StreamReader)textReader).CurrentEncoding;

				while ((line = textReader.ReadLine()) != null)
				{
					// Existing Scc lines are discarded here so WriteToFile can write the field
					// values in their place.
					if (!line.TrimStart().StartsWith("Scc"))
					{
						if (line.TrimStart().StartsWith("Begin DataProject"))
						{
							int iFirst = line.IndexOf('"');
							int iLast  = line.LastIndexOf('"');
							projectName = line.Substring(iFirst + 1, iLast - iFirst);
						}

						// The flag is set before the branch below, so the "Begin Folder" line
						// itself goes into the after-list.
						if (line.TrimStart().StartsWith("Begin Folder"))
						{
							pastFirstFolder = true;
						}

						if (!pastFirstFolder)
						{
							linesBeforeFirstFolder.Add(line);
						}
						else
						{
							linesAfterFirstFolder.Add(line);
						}
					}

				}
			}
		}

		public void WriteToFile(String filePath)
		{
			using (TextWriter textWriter = new StreamWriter(filePath, false, this.enc))
			{
				foreach (string thisLine in linesBeforeFirstFolder)
				{
					textWriter.WriteLine(thisLine);
				}

				textWriter.WriteLine("\tSccProjectName = \"" + SccProjectName + "\"");
				textWriter.WriteLine("\tSccLocalPath = \"" + SccLocalPath + "\"");
				textWriter.WriteLine("\tSccAuxPath = \"" + SccAuxPath + "\"");
				textWriter.WriteLine("\tSccProvider = \"" + SccProvider + "\"");

				foreach (string thisLine in linesAfterFirstFolder)
				{
					textWriter.WriteLine(thisLine);
				}
			}
		}
	}
}
