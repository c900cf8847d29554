using System;

namespace MantisLib
{
	/// <summary>
	/// Converts between the int the database returns for bit flags and bool.
	/// </summary>
	public sealed class BitAndIntConverter
	{
		private BitAndIntConverter() {}

		/// <summary>
		/// True only for exactly 1.
		/// </summary>
		public static bool ConvertToBool(int nStatus)
		{
			return nStatus == 1;
		}

		/// <summary>
		/// 1 for true, 0 for false.
		/// </summary>
		public static int ConvertToInt(bool bStatus)
		{
			return bStatus ? 1 : 0;
		}
	}
}
