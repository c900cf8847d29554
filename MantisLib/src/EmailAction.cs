using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// Which item events a user is mailed about (bit flags, as the database stores them).
	/// </summary>
	[Flags]
	public enum EmailAction
	{
		None = 0,
		Add = 1,
		Modify = 2,
		Comment = 4,
		Attachment = 8,
		Delete = 16
	}
}
