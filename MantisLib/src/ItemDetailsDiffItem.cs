using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// One changed block between two versions of an item's details.
	/// </summary>
	[Serializable]
	public class ItemDetailsDiffItem
	{
		private long _origLineNumber;
		private long _origNumberOfLines;
		private string _origLines;
		private long _modLineNumber;
		private long _modNumberOfLines;
		private string _modLines;

		/// <summary>
		/// Creates an empty ItemDetailsDiffItem (XML serialization needs it).
		/// </summary>
		public ItemDetailsDiffItem()
		{
		}

		/// <summary>
		/// First line in the old text.
		/// </summary>
		public long OrigLineNumber
		{
			get { return _origLineNumber; }
			set { _origLineNumber = value; }
		}

		/// <summary>
		/// Lines in the old text.
		/// </summary>
		public long OrigNumberOfLines
		{
			get { return _origNumberOfLines; }
			set { _origNumberOfLines = value; }
		}

		/// <summary>
		/// Old lines.
		/// </summary>
		public string OrigLines
		{
			get { return _origLines; }
			set { _origLines = value; }
		}

		/// <summary>
		/// First line in the new text.
		/// </summary>
		public long ModLineNumber
		{
			get { return _modLineNumber; }
			set { _modLineNumber = value; }
		}

		/// <summary>
		/// Lines in the new text.
		/// </summary>
		public long ModNumberOfLines
		{
			get { return _modNumberOfLines; }
			set { _modNumberOfLines = value; }
		}

		/// <summary>
		/// New lines.
		/// </summary>
		public string ModLines
		{
			get { return _modLines; }
			set { _modLines = value; }
		}
	}
}
