using System;

namespace ValroNia.DragnetVsipClient
{
	/// <summary>
	/// Command ids of the package's command set (GuidList.guidDragnetVsipClientCmdSet). Callers
	/// compare them with the shell's uint command ids through a cast or GetHashCode, which for an
	/// enum is its value.
	/// </summary>
	enum VsipCustomConstants
	{
		WhatAmIDoingHereCommand = 0x0100,
		SearchCommand = 0x0101,
		OnContextSearchCommand = 0x0102,
		cmdIConnect = 0x0110,
		cmdIDisconnect = 0x0111,
		cmdIReconnect = 0x0112,
		cmdIGotoItem = 0x0120,
		cmdIExecuteAction = 0x0121,
		cmdIRefreshItem = 0x0122,
		cmdIDelete = 0x0123,
		cmdIEditQuery = 0x0124
	}
}
