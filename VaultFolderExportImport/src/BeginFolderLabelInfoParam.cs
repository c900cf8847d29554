/*
 * Bundles a folder and a label tree type value into one object so they can be passed together as a
 * single parameter.
 */
using VaultClientPresentationLib;
using VaultClientOperationsLib;
using VaultClientNetLib;

namespace VaultFolderExportImport
{
	internal class BeginFolderLabelInfoParam
	{
		public VaultClientFolder LabeledFolder;
		public short LabelTreeType;

		public BeginFolderLabelInfoParam (VaultClientFolder f, short ltt)
		{
			LabeledFolder = f;
			LabelTreeType = ltt;
		}
	}
}
