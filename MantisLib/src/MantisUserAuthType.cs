using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// How a user is authenticated: by the Fortress password or by Active Directory.
	/// </summary>
	public enum MantisUserAuthType
	{
		Default = 0,
		ActiveDirectory = 1
	}
}
