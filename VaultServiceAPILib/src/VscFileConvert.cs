/*
 * Contains two pieces used to convert and serve repository content. slnprjinfo parses one Project
 * line of a solution file into a type GUID, name, path and project GUID. Its LoadProjectFile
 * resolves the path and then either records an HTML-formatted error in util.Errors or loads the
 * project through prj. VaultDelta rebuilds file versions from stored delta chains with the VCDiff
 * engine. CreateFullFile applies a chain to an empty source; DeltaCreate produces a delta between
 * two versions, falling back to diffing two rebuilt full files when the cache manager requests
 * that; CreateShelvedFile streams a shelved item. Results return as VaultError status codes, and
 * some failures are raised as exceptions.
 */
using System.Web;
using System.Web.Services;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using VaultLib;
using VaultServiceBase;
using VaultServiceSQL;
using System.IO;
using GalviLio;
using System.Management;

namespace VaultServiceAPILib
{
	/// <summary>
	/// Built from one solution line. Valid stays false, and the parsed fields stay null, when the
	/// line does not match the Project pattern.
	/// </summary>
	internal class slnprjinfo
	{
		private string m_strProjectLine;
		private bool m_bValid = false;
		/// <summary>
		/// Set by the caller. When true, LoadProjectFile skips the existence check and passes the
		/// flag on to prj.
		/// </summary>
		public bool m_bIsWebSite = false;
		public string m_strKeyGuid;
		private string m_strPrjName;
		public string m_strPrjPath;
		private string m_strPrjGuid;
		public bool m_bHas_GSSCC_Info;
		/// <summary>
		/// Stays null until LoadProjectFile either finds the project file on disk or is handling a
		/// web site.
		/// </summary>
		public prj m_prj;

		public slnprjinfo(string strProjectLine)
		{
			m_strProjectLine = strProjectLine;

			string strKeyGuid = "\"\\{(?<keyGuid>[A-Fa-f0-9\\-]+)\\}\"";		// example   "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}"
			string strPrjName = "\"(?<prjName>[^\"]+)\"";						// example   "Sample1"
			string strPrjPath = "\"(?<prjPath>[^\"]+)\"";						// example   "Sample1\Sample1.csproj"
			string strPrjGuid = "\"\\{(?<prjGuid>[A-Fa-f0-9\\-]+)\\}\"";		// example   "{153F8205-A4BD-4298-A4A7-C42DEC1292DD}"

			// The pattern requires exactly one whitespace character on each side of '=' and after
			// each comma. The braces around both GUIDs are matched outside the named groups, so
			// the captured values have no braces.
			string strPattern = string.Format("Project\\({0}\\)\\s=\\s{1},\\s{2},\\s{3}", strKeyGuid, strPrjName, strPrjPath, strPrjGuid);

			Regex reg1 = new Regex(strPattern);
			Match m1 = reg1.Match(m_strProjectLine);
			if(!m1.Success)
			{
				// util.Err also appends to util.Errors, so that list must exist before an
				// unmatched line is parsed.
				util.Err(string.Format("Match failed for [{0}]", m_strProjectLine));
				return;
			}

			m_strKeyGuid = m1.Groups["keyGuid"].Value;
			m_strPrjName = m1.Groups["prjName"].Value;
			m_strPrjPath = m1.Groups["prjPath"].Value;
			m_strPrjGuid = m1.Groups["prjGuid"].Value;
			m_bValid = true;
		}

		/// <summary>
		/// The switch compares extensions case-sensitively, so ".CSPROJ" counts as unsupported.
		/// </summary>
		private bool IsASupportedType(string projectFilePath)
		{
			string ext = Path.GetExtension(projectFilePath);
			switch(ext)
			{
				case ".csproj":
				case ".vbproj":
				case ".vjsproj":
				case ".vcproj":
				case ".dbp":
					return true;
			}
			return false;
		}

		public bool LoadProjectFile(string strDirSln, string slnName)
		{
			util.Log(string.Format("LoadProjectFile: name [{0}] path [{1}]", m_strPrjName, m_strPrjPath));
			string strPath = null;
			// A relative project path is resolved against the solution's folder.
			if(Path.IsPathRooted(m_strPrjPath)) strPath = m_strPrjPath;
			else strPath = Path.Combine(strDirSln, m_strPrjPath);

			// A missing project file is reported but still returns true, leaving m_prj null; web
			// sites skip this check and go straight to prj.
			if(!m_bIsWebSite && !File.Exists(strPath))
			{
				if (IsASupportedType(strPath))
				{
					util.Errors.Add("<b>Failed To Bind</b>: " + HttpUtility.HtmlEncode(m_strPrjPath) + ".  The file doesn't exist in the expected spot in the repository, or is outside the solution's folder.  <a target=\"_blank\" href=\"http://support.example/viewtopic.php?p=39467#p39467\">Click here</a> for more information. ");
					// For a supported type, the stored path is replaced with the solution name, so
					// ProjectPath reports slnName from then on.
					this.m_strPrjPath = slnName;
				}
				else
				{
					util.Errors.Add("<b>Failed To Bind</b>: " + HttpUtility.HtmlEncode(m_strPrjPath) + ".  Unsupported project type.  Please use the " + Brander.ShortProductName + " Visual Studio Enhanced Client to <a target=\"_blank\" href=\"http://support.example/viewtopic.php?p=39061#p39061\">bind</a> this project.");
				}
				return true;
			}

			m_prj = new prj(strPath, m_bIsWebSite);
			// False is returned only when prj could not load an existing project.
			if(!m_prj.Valid)
			{
				return false;
			}

			return true;
		}

		public void DebugDump()
		{
			util.Log(string.Format("Solution Project Line [{0}]", m_strProjectLine));
			util.Log(string.Format("    keyGuid: {0}", m_strKeyGuid));
			util.Log(string.Format("    prjName: {0}", m_strPrjName));
			util.Log(string.Format("    prjPath: {0}", m_strPrjPath));
			util.Log(string.Format("    prjGuid: {0}", m_strPrjGuid));
		}
		public bool Valid { get { return m_bValid; } }
		public string ProjectPath { get { return m_strPrjPath; } }
		public string ProjectName { get { return m_strPrjName; } }
	}

	#region Delta operations
	/// <summary>
	/// VaultDelta.
	/// </summary>
	public class VaultDelta
	{
		public VaultDelta()
		{

		}
		
		/// <summary>
		/// CheckCRCForAddFile.
		/// </summary>
		/// <param name="strDeltaName"></param>
		/// <param name="nFullFileCRC"></param>
		/// <returns></returns>
		public static int CheckCRCForAddFile(string strDeltaName, uint nFullFileCRC)
		{
			// Rebuilds the uploaded file by applying the delta to an empty source in a scratch
			// temp file, then compares the rebuilt CRC. It returns 0 on a match and 1505
			// otherwise; a failed apply throws instead of returning a status.
			int iStatus = 1;
			string strTempFileName = VaultServiceAPISystem.GetTempFileName((string)null);
			// FileMode.Open requires the name returned by GetTempFileName to already exist as a
			// file.
			FileStream fsNewFile = new FileStream(strTempFileName, System.IO.FileMode.Open, FileAccess.ReadWrite);
			FileStream fsDelta = new FileStream(strDeltaName, System.IO.FileMode.Open, FileAccess.Read);
			VCDiff.VCDiff diff = new VCDiff.VCDiff();
			diff.SetDelta(fsDelta);
			diff.SetSource();
			diff.SetTarget(fsNewFile);
			diff.WorkingFolderPath = VaultServiceAPISystem.GetWorkingFolder();
			bool bApplyOk = diff.Apply();
			fsNewFile.Close();
			fsDelta.Close();
			// Only the CRC of the rebuilt content is needed, so the temp file is removed before
			// diff.TargetCRC is compared.
			File.Delete(strTempFileName);
			if(bApplyOk)
			{
				iStatus = (diff.TargetCRC == nFullFileCRC) ? 0 : 1505;
			}
			else
			{
				throw new VaultDbException((int)VaultError.DeltaApplyFailedOnServer);
			}
			return iStatus;
		}

		/// <summary>
		/// CreateFullFile
		/// </summary>
		/// <param name="vsConn"></param>
		/// <param name="nRepID"></param>
		/// <param name="nObjVerID"></param>
		/// <param name="strFileToken"></param>
		/// <param name="deltaIfAvailable"></param>
		/// <param name="sFullFileStream"></param>
		/// <param name="crc"></param>
		/// <param name="nCRC"></param>
		/// <returns></returns>
		public static int CreateFullFile(VaultSqlConn vsConn, 
										 int nRepID, 
										 long nObjVerID, 
										 string strFileToken, 
										 ref bool deltaIfAvailable, 
										 Stream sFullFileStream,
										 RunningCRC32 crc,
										 ref uint nCRC)
		{
			// With deltaIfAvailable false, the merged chain is written to a temp file and applied
			// against an empty source, so sFullFileStream receives plain file content. With it
			// true, GetDeltaChainForFullFile writes directly into the stream and is passed the
			// token, crc and nCRC.
			int iStatus = 0;
			int iBufferSize = VaultServiceAPISystem.GetDBBufferSize();		// block read buffer
			VaultFileCacheManager fcm = (VaultFileCacheManager)VaultServiceBase.ApplicationState.Instance["FileCacheManager"];
			if(!deltaIfAvailable)
			{
				string fullFileNameTemp = VaultServiceAPISystem.GetTempFileName((string)null);
				// We stuff our diff chain into a temp file so we don't blow up server memory
				using(FileStream fsMergedDelta = new FileStream(fullFileNameTemp, System.IO.FileMode.Open, FileAccess.ReadWrite))
				{
					// get delta chain as merged delta. Stuff into temp file.
					try
					{
						// A VaultDbException is turned into its status code so that the temp file
						// is still deleted below.
						iStatus = fcm.GetDeltaChainForFullFile(vsConn, nRepID, nObjVerID, iBufferSize, (string)null, fsMergedDelta);
					} 
					catch(VaultDbException ex)
					{
						iStatus = ex.StatusCode;
					}
					// build our full file by applying this merged delta against a 0 length file
					if(iStatus == (int)VaultError.OK)
					{
						// Rewinds because the chain was just written to this stream, and VCDiff
						// must read it from the beginning.
						fsMergedDelta.Seek(0, SeekOrigin.Begin);
						VCDiff.VCDiff diff = new VCDiff.VCDiff();
						diff.SetSource();
						diff.SetDelta(fsMergedDelta);
						diff.SetTarget(sFullFileStream);
						diff.WorkingFolderPath = VaultServiceAPISystem.GetWorkingFolder();
						if(diff.Apply()) 
						{
							iStatus = (int)VaultError.OK;
						}
						else
						{
							iStatus = (int)VaultError.DeltaApplyFailedOnServer;
						}
					}
				}
				if(System.IO.File.Exists(fullFileNameTemp)) 
				{
					File.Delete(fullFileNameTemp);
				}
				// Only database and apply failures become exceptions; any other non-OK status from
				// the cache manager is returned to the caller.
				if(iStatus == (int)VaultError.DbException)
				{
					throw new VaultDbException(iStatus);
				}
				if(iStatus == (int)VaultError.DeltaApplyFailedOnServer)
				{
					throw new VaultServerDeltaException("Delta Apply Failed");
				}
				deltaIfAvailable = false;
			}
			else
			{
				try
				{
					iStatus = fcm.GetDeltaChainForFullFile(vsConn, nRepID, nObjVerID, iBufferSize, strFileToken, sFullFileStream, crc, ref nCRC);
				} 
				catch(VaultDbException ex)
				{
					// In this branch every database failure comes back as a status instead of
					// being thrown.
					iStatus = ex.StatusCode;
				}
			}
			return iStatus;
		}

		public static int CreateFullFile(VaultSqlConn vsConn, 
										 int nRepID, 
										 long nObjVerID, 
										 string strFileToken, 
										 ref bool deltaIfAvailable, 
										 Stream sFullFileStream)
		{
			// Overload for callers that need no CRC: it passes a null RunningCRC32 and discards
			// the computed value.
			uint nCRC = 0;
			return CreateFullFile(vsConn, nRepID, nObjVerID, strFileToken, ref deltaIfAvailable, sFullFileStream, null, ref nCRC);
		}

		/// <summary>
		/// Helper function to create a delta from 2 input files.
		/// VCDiff.DLL prototype does not support streams so we do here.
		/// </summary>
		/// <param name="fsBaseStream"></param>
		/// <param name="fsTargetStream"></param>
		/// <param name="fsTempDeltaStream"></param>
		/// <returns></returns>
		public static int DeltaCreate(FileStream fsBaseStream, FileStream fsTargetStream, FileStream fsTempDeltaStream)
		{
			// VCDiff reads and writes from the streams' current positions, so callers rewind the
			// base and target first. A failed Create yields DiffCreateFailedOnServer.
			int iStatus = (int)VaultError.OK;
			VCDiff.VCDiff diff = new VCDiff.VCDiff();
			
			diff.SetSource(fsBaseStream);
			diff.SetTarget(fsTargetStream);
			diff.SetDelta(fsTempDeltaStream);
			diff.WorkingFolderPath = VaultServiceAPISystem.GetWorkingFolder();
			if(diff.Create() == false)
			{
				iStatus = (int)VaultError.DiffCreateFailedOnServer;
			}
			return iStatus;		
		}

		/// <summary>
		/// Create a delta between supplied base and target files (or create full file)
		/// </summary>
		/// <param name="vsConn"></param>
		/// <param name="nRepID"></param>
		/// <param name="nBaseObjVerID"></param>
		/// <param name="nTargetObjVerID"></param>
		/// <param name="strFileToken"></param>
		/// <param name="sDeltaStream"></param>
		/// <param name="crc"></param>
		/// <param name="nCRC"></param>
		/// <returns></returns>
		public static int DeltaCreate(VaultSqlConn vsConn, 
									  int nRepID,
									  long nBaseObjVerID, 
									  long nTargetObjVerID, 
									  string strFileToken,  
									  Stream sDeltaStream,
									  RunningCRC32 crc,
									  ref uint nCRC)
		{
			int iStatus = 0;
			bool bTargetDeltaIfAvailable = false;

			// A base version of 0 leaves nothing to diff from, so the result is the target rebuilt
			// from an empty file, requested with deltaIfAvailable set to true.
			if(nBaseObjVerID == 0)
			{
				bTargetDeltaIfAvailable = true;
				iStatus = CreateFullFile(					// full target file that grows from 0 length base
					vsConn, 
					nRepID, 
					nTargetObjVerID,
					strFileToken,
					ref bTargetDeltaIfAvailable,
					sDeltaStream,
					crc,
					ref nCRC);
			}
			else
			{
				int iBufferSize = VaultServiceAPISystem.GetDBBufferSize();
				// The chain limit is passed to GetDeltaChain. That call sets bUseFullFiles when
				// the delta must instead be built from two rebuilt full files below.
				int iDeltaChainLimit = VaultServiceAPISystem.GetChainLimit();
				bool bUseFullFiles = false;
				try
				{
					VaultFileCacheManager fcm = (VaultFileCacheManager)VaultServiceBase.ApplicationState.Instance["FileCacheManager"];
					iStatus = fcm.GetDeltaChain(vsConn, nRepID, nBaseObjVerID, nTargetObjVerID, iDeltaChainLimit, iBufferSize, strFileToken, sDeltaStream, ref bUseFullFiles, crc, ref nCRC);
				}
				catch(VaultDbException ex)
				{
					iStatus = ex.StatusCode;
				}
				// A non-OK status from GetDeltaChain is returned without throwing, unlike failures
				// in the full-file path below.
				if(iStatus == (int)VaultError.OK)
				{
					//
					// never produce a reverse delta from clientFile to baseFile with delta (even if
					// baseFile doesn't exist on server and we'll be sending a full file) because it
					// would require a read - hold - send sequence which is expensive on our
					// db memory and makes the server & db hang around for the entire transfer
					// if we have a process continually consuming deltas.
					//
					if(bUseFullFiles == true)
					{
						// create temp old and new full files - then create a delta
						string tempOldFileName = VaultServiceAPISystem.GetTempFileName((string)null);
						string tempNewFileName = VaultServiceAPISystem.GetTempFileName((string)null);
						string tempDeltaFileName = VaultServiceAPISystem.GetTempFileName((string)null);
						using(FileStream fsOldFile = new FileStream(tempOldFileName, System.IO.FileMode.Open, FileAccess.ReadWrite)) 
						{
							using(FileStream fsNewFile = new FileStream(tempNewFileName, System.IO.FileMode.Open, FileAccess.ReadWrite)) 
							{
								using(FileStream fsDelta = new FileStream(tempDeltaFileName, System.IO.FileMode.Open, FileAccess.ReadWrite)) 
								{
									// Both versions are rebuilt as plain full files;
									// bTargetDeltaIfAvailable is still false here, so the target
									// takes the same path as the base.
									bool deltaIfPossible = false;
									iStatus = CreateFullFile(vsConn, nRepID, nBaseObjVerID,  null, ref deltaIfPossible, fsOldFile);
									// Each rebuilt file is rewound so that DeltaCreate reads it
									// from the start, and the finished delta is rewound before it
									// is copied out.
									fsOldFile.Seek(0, SeekOrigin.Begin);
									if(iStatus == (int)VaultError.OK) 
									{
										iStatus = CreateFullFile(vsConn, nRepID, nTargetObjVerID,  null, ref bTargetDeltaIfAvailable, fsNewFile);
										fsNewFile.Seek(0, SeekOrigin.Begin);
									}
									if(iStatus == (int)VaultError.OK) 
									{
										iStatus = DeltaCreate(fsOldFile, fsNewFile, fsDelta);
										fsDelta.Seek(0, SeekOrigin.Begin);
									}
									if(iStatus == (int)VaultError.OK) 
									{
										// The header carrying the delta length and file token is
										// written ahead of the delta only when a token was
										// supplied.
										if(strFileToken != (string)null)
										{
											VaultStreamHeader vsh = new VaultStreamHeader(
												fsDelta.Length, 
												strFileToken,
												1,
												1);
											vsh.WriteToStream(sDeltaStream);					// write header used to assign unique token for download-direct
										}
										VaultStreamCopy.CopyStream(fsDelta, sDeltaStream, iBufferSize);
									}
								}
							}
						}
						// Temp files are removed only after the using blocks have closed their
						// streams; a non-OK status then becomes an exception.
						if(System.IO.File.Exists(tempOldFileName))
						{
							File.Delete(tempOldFileName);
						}
						if(System.IO.File.Exists(tempNewFileName))
						{
							File.Delete(tempNewFileName);
						}
						if(System.IO.File.Exists(tempDeltaFileName))
						{
							File.Delete(tempDeltaFileName);
						}
						if(iStatus != (int)VaultError.OK)
						{
							throw new VaultDbException(iStatus);
						}
					}
				}
			}
			return iStatus;
		}

		public static int DeltaCreate(VaultSqlConn vsConn, 
									  int nRepID,
									  long nBaseObjVerID, 
									  long nTargetObjVerID, 
									  string strFileToken,  
									  Stream sDeltaStream)
		{
			// Overload without CRC tracking: it passes a null RunningCRC32 and discards the
			// computed value.
			uint nCRC = 0;
			return DeltaCreate(vsConn, nRepID, nBaseObjVerID, nTargetObjVerID, strFileToken, sDeltaStream, null, ref nCRC);
		}

		/// <summary>
		/// Get the Shelved file
		/// </summary>
		/// <param name="vsConn"></param>
		/// <param name="nRepID"></param>
		/// <param name="vidsi"></param>
		/// <param name="strFileToken"></param>
		/// <param name="sFullFileStream"></param>
		/// <param name="nCRC"></param>
		/// <returns></returns>
		public static int CreateShelvedFile(
			VaultSqlConn vsConn, 
			int nRepID,
			ref VaultIntDnldShelvedItem vidsi,
			string strFileToken,
			Stream sFullFileStream,
			ref uint nCRC)
		{
			// Streams the shelved item from the database into sFullFileStream through
			// VaultSqlSCC.GetShelvedFile. On success, the delta length it reports is stored on
			// vidsi, and the caller sees the change through the ref parameter.
			int iStatus = (int)VaultError.OK;
			int iBufferSize = VaultServiceAPISystem.GetDBBufferSize();		// block read buffer
			long nFileDeltaLength = 0;
			VaultFileCacheManager fcm = (VaultFileCacheManager)VaultServiceBase.ApplicationState.Instance["FileCacheManager"];
			try
			{
				iStatus = VaultSqlSCC.GetShelvedFile(
					vsConn, 
					vidsi.Item,
					iBufferSize, 
					strFileToken, 
					sFullFileStream, 
					null, 
					null, 
					ref nCRC,
					ref nFileDeltaLength);
				if(iStatus == (int)VaultError.OK)
				{
					vidsi.FileDeltaLength = nFileDeltaLength;
				}
			} 
			catch(VaultDbException ex)
			{
				iStatus = ex.StatusCode;
			}
			// Only the DbException status is rethrown; other failures come back as the return
			// value.
			if(iStatus == (int)VaultError.DbException)
			{
				throw new VaultDbException(iStatus);
			}
			return iStatus;
		}
	}
	#endregion

}
