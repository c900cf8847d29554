/*
 * Writes and checks a three-part export file header made of a string, a GUID's bytes and an
 * integer.
 */
using System;
using System.IO;

namespace VaultFolderExportImport
{	
	internal class VaultFolderExportHeader
	{
		/// <summary>
		/// A null writer writes nothing, and write exceptions are swallowed, so the caller cannot
		/// tell whether the header was written.
		/// </summary>
		public static void WriteHeader(BinaryWriter bw)
		{
			try
			{
				if (bw != null)
				{
					bw.Write (VaultFolderExportImportDefines.EXPORTFILEHEADER_1);
					bw.Write (VaultFolderExportImportDefines.EXPORTFILEHEADER_2);
					bw.Write (VaultFolderExportImportDefines.EXPORTFILEHEADER_3);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Returns false on null input. The string comparison is case-sensitive. The byte array is
		/// rebuilt into a Guid, which requires exactly 16 bytes.
		/// </summary>
		public static bool IsValidHeader(string strH1, byte[] bH2, int nH3)
		{
			bool bIsValid = false;
			if (strH1 != null && bH2 != null)
			{
				bIsValid = String.Compare(strH1, VaultFolderExportImportDefines.EXPORTFILEHEADER_1, false) == 0 && 
						   new Guid (bH2) == new Guid (VaultFolderExportImportDefines.EXPORTFILEHEADER_2) &&
						   nH3 == VaultFolderExportImportDefines.EXPORTFILEHEADER_3;
			}

			return bIsValid;
		}
	}
}
