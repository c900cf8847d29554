using System.Collections;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// A list of files and folders of the repository tree.
	/// </summary>
	public class VaultClientTreeObjectColl : ArrayList
	{
	}
}
