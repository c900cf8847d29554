using System;
using Microsoft.VisualStudio.Shell.Interop;

namespace ValroNia.VaultVsipClient
{
	/// <summary>
	/// A working folder tree node that stands for the solution.
	/// </summary>
	interface ISolutionNode
	{
		IVsHierarchy SolutionHierarchy { get; }
	}
}
