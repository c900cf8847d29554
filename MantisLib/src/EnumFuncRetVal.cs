using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// Return codes of the project, login and session calls (0 is success).
	/// </summary>
	public sealed class EnumFuncRetVal
	{
		public const int SUCCESS = 0;
		public const int AUTHFAILED = 1001;
		public const int USERINACTIVE = 1002;
		public const int AUTHTICKETINVALID = 1006;
		public const int SERVICE_FUNC_FAILED = 1101;
		public const int INVALIDPARAM = 1103;
		public const int PROJECTADDFAILED = 1201;
		public const int PROJECTEDITFAILED = 1202;
		public const int PROJECTLISTFAILED = 1203;
		public const int SESSIONDELETIONFAILED = 1204;
		public const int PROJECTNOTEXIST = 1407;

		private EnumFuncRetVal() {}
	}
}
