using System;

namespace MantisLib
{
	/// <summary>
	/// The "no date" value of Fortress. It lies inside the SQL Server datetime range, so it can be
	/// stored and sent as a parameter.
	/// </summary>
	public sealed class MantisDate
	{
		private static readonly DateTime _dtEmpty = new DateTime(1900, 1, 1, 0, 0, 0);

		private MantisDate() {}

		/// <summary>
		/// The date that stands for "no date" (1 Jan 1900).
		/// </summary>
		public static DateTime EmptyDate()
		{
			return _dtEmpty;
		}

		/// <summary>
		/// True for the empty date and for any date before it (DateTime.MinValue included).
		/// </summary>
		public static bool IsEmptyDate(DateTime dt)
		{
			return (dt <= _dtEmpty);
		}
	}
}
