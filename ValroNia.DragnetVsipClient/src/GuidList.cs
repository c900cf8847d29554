using System;

namespace ValroNia.DragnetVsipClient
{
	/// <summary>
	/// Guids of the package, its command set and its tool windows. The string forms are written
	/// without braces so they can be attribute arguments.
	/// </summary>
	static class GuidList
	{
		public const string guidDragnetVsipClientPkgString = "B124721B-7EB0-415E-BCE0-690E4D532974";
		public const string guidDragnetVsipClientCmdSetString = "A2FF29B2-B88D-4E4D-8EA5-D30495C0E3C8";
		public const string guidToolWindowPersistanceString = "CF9DB6B3-6FE7-4302-BEE2-477A196595F1";
		public const string guidGotoToolWindowString = "EE039E62-6BDB-40AB-AED8-9C5E73705A3A";

		public static readonly Guid guidDragnetVsipClientPkg = new Guid(guidDragnetVsipClientPkgString);
		public static readonly Guid guidDragnetVsipClientCmdSet = new Guid(guidDragnetVsipClientCmdSetString);
		/// <summary>
		/// Owner of the tree tool window and of the web browser windows opened from its nodes.
		/// </summary>
		public static readonly Guid guidToolWindowPersistance = new Guid(guidToolWindowPersistanceString);
	}
}
