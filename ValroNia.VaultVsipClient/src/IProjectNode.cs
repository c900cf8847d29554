using System;
using Microsoft.VisualStudio.Shell.Interop;

namespace ValroNia.VaultVsipClient
{
	/// <summary>
	/// A working folder tree node that stands for a project.
	/// </summary>
	interface IProjectNode
	{
		IVsHierarchy ProjectHierarchy { get; }
	}
}
