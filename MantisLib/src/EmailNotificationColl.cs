using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// A list of EmailNotification objects.
	/// </summary>
	[Serializable]
	public class EmailNotificationColl : List<EmailNotification>
	{
	}
}
