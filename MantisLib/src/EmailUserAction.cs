using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// A user to mail about an event, with the preferences that apply.
	/// </summary>
	[Serializable]
	public class EmailUserAction
	{
		private int _uid;
		private int _projectID;
		private string _label;
		private string _email;
		private string _preferences;
		private bool _htmlEmail;
		private int _itemTypeID;
		private EmailAction _emailAction;
		private bool _active;

		/// <summary>
		/// Creates an empty EmailUserAction (XML serialization needs it).
		/// </summary>
		public EmailUserAction()
		{
		}

		/// <summary>
		/// Creates a EmailUserAction from the given values.
		/// </summary>
		public EmailUserAction(int uid, int projectID, string label, string email, string preferences, bool htmlEmail, int itemTypeID, EmailAction emailAction, bool active)
		{
			_uid = uid;
			_projectID = projectID;
			_label = label;
			_email = email;
			_preferences = preferences;
			_htmlEmail = htmlEmail;
			_itemTypeID = itemTypeID;
			_emailAction = emailAction;
			_active = active;
		}

		/// <summary>
		/// User.
		/// </summary>
		public int UID
		{
			get { return _uid; }
			set { _uid = value; }
		}

		/// <summary>
		/// Project whose settings apply.
		/// </summary>
		public int ProjectID
		{
			get { return _projectID; }
			set { _projectID = value; }
		}

		/// <summary>
		/// User name.
		/// </summary>
		public string Label
		{
			get { return _label; }
			set { _label = value; }
		}

		/// <summary>
		/// E-mail address.
		/// </summary>
		public string Email
		{
			get { return _email; }
			set { _email = value; }
		}

		/// <summary>
		/// E-mail preferences (XML).
		/// </summary>
		public string Preferences
		{
			get { return _preferences; }
			set { _preferences = value; }
		}

		/// <summary>
		/// Whether mail goes as HTML.
		/// </summary>
		public bool HtmlEmail
		{
			get { return _htmlEmail; }
			set { _htmlEmail = value; }
		}

		/// <summary>
		/// Item type.
		/// </summary>
		public int ItemTypeID
		{
			get { return _itemTypeID; }
			set { _itemTypeID = value; }
		}

		/// <summary>
		/// Events mailed.
		/// </summary>
		public EmailAction EmailAction
		{
			get { return _emailAction; }
			set { _emailAction = value; }
		}

		/// <summary>
		/// Whether the user is active.
		/// </summary>
		public bool Active
		{
			get { return _active; }
			set { _active = value; }
		}
	}
}
