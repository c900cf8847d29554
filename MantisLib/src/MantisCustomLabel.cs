using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// One of the two custom item fields and its label.
	/// </summary>
	[Serializable]
	public class MantisCustomLabel
	{
		private int _id;
		private string _label;
		private bool _requiredField;
		private bool _useWithExternalSubmission;

		/// <summary>
		/// Creates an empty MantisCustomLabel (XML serialization needs it).
		/// </summary>
		public MantisCustomLabel()
		{
		}

		/// <summary>
		/// Creates a MantisCustomLabel from the given values.
		/// </summary>
		public MantisCustomLabel(int id, string label, bool requiredField, bool useWithExternalSubmission)
		{
			_id = id;
			_label = label;
			_requiredField = requiredField;
			_useWithExternalSubmission = useWithExternalSubmission;
		}

		/// <summary>
		/// Custom field number.
		/// </summary>
		public int ID
		{
			get { return _id; }
			set { _id = value; }
		}

		/// <summary>
		/// Label shown for the field.
		/// </summary>
		public string Label
		{
			get { return _label; }
			set { _label = value; }
		}

		/// <summary>
		/// Whether a value is required.
		/// </summary>
		public bool RequiredField
		{
			get { return _requiredField; }
			set { _requiredField = value; }
		}

		/// <summary>
		/// Whether the field is offered on external submission.
		/// </summary>
		public bool UseWithExternalSubmission
		{
			get { return _useWithExternalSubmission; }
			set { _useWithExternalSubmission = value; }
		}
	}
}
