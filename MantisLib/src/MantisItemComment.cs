using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// A comment (message) of an item.
	/// </summary>
	[Serializable]
	public class MantisItemComment
	{
		private int _id;
		private int _msgID;
		private int _uid;
		private string _subject;
		private DateTime _posted;
		private string _content;
		private bool _html;
		private string _userLogin;
		private MantisItemAttachmentColl _attachments;
		private VaultChangeSet _vaultChangeSet;

		/// <summary>
		/// Creates an empty MantisItemComment (XML serialization needs it).
		/// </summary>
		public MantisItemComment()
		{
		}

		/// <summary>
		/// Creates a MantisItemComment from the given values.
		/// </summary>
		public MantisItemComment(int id, int msgID, int uid, string subject, DateTime posted, string content, bool html, string userLogin)
		{
			_id = id;
			_msgID = msgID;
			_uid = uid;
			_subject = subject;
			_posted = posted;
			_content = content;
			_html = html;
			_userLogin = userLogin;
		}

		/// <summary>
		/// Item the comment belongs to.
		/// </summary>
		public int ID
		{
			get { return _id; }
			set { _id = value; }
		}

		/// <summary>
		/// Message ID.
		/// </summary>
		public int MsgID
		{
			get { return _msgID; }
			set { _msgID = value; }
		}

		/// <summary>
		/// Author.
		/// </summary>
		public int UID
		{
			get { return _uid; }
			set { _uid = value; }
		}

		/// <summary>
		/// Subject.
		/// </summary>
		public string Subject
		{
			get { return _subject; }
			set { _subject = value; }
		}

		/// <summary>
		/// When posted.
		/// </summary>
		public DateTime Posted
		{
			get { return _posted; }
			set { _posted = value; }
		}

		/// <summary>
		/// Text.
		/// </summary>
		public string Content
		{
			get { return _content; }
			set { _content = value; }
		}

		/// <summary>
		/// Whether Content is HTML.
		/// </summary>
		public bool Html
		{
			get { return _html; }
			set { _html = value; }
		}

		/// <summary>
		/// Author login.
		/// </summary>
		public string UserLogin
		{
			get { return _userLogin; }
			set { _userLogin = value; }
		}

		/// <summary>
		/// Attachments.
		/// </summary>
		public MantisItemAttachmentColl Attachments
		{
			get { return _attachments; }
			set { _attachments = value; }
		}

		/// <summary>
		/// Linked Vault change set.
		/// </summary>
		public VaultChangeSet VaultChangeSet
		{
			get { return _vaultChangeSet; }
			set { _vaultChangeSet = value; }
		}
	}
}
