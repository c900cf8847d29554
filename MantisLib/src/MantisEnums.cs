using System;

namespace MantisLib
{
	/// <summary>
	/// Values the item drop-down lists use besides the IDs of the work-item database.
	/// </summary>
	public class MantisEnums
	{
		private MantisEnums()
		{
		}

		/// <summary>
		/// Values of the drop-down lists of the item fields.
		/// </summary>
		public class MantisDrop
		{
			private MantisDrop()
			{
			}

			/// <summary>
			/// Platform list values: Ignore is the "(Ignore)" entry of a query, which filters on no
			/// platform (no platform ID is negative; 0 is "none").
			/// </summary>
			public enum Platform
			{
				Ignore = -1
			}

			/// <summary>
			/// Status list values: Ignore is the "(Ignore)" entry of a query, which filters on no
			/// status.
			/// </summary>
			public enum Status
			{
				Ignore = -1
			}
		}
	}
}
