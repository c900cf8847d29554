using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// An attachment with its contents.
	/// </summary>
	[Serializable]
	public class MantisItemAttachmentFullDetail
	{
		private int _attID;
		private int _msgID;
		private string _fileName;
		private string _description;
		private string _contentType;
		private int _fileCRC;
		private long _fileLength;
		private string _localPath;
		private System.IO.Stream _attStream;

		/// <summary>
		/// Creates an empty MantisItemAttachmentFullDetail (XML serialization needs it).
		/// </summary>
		public MantisItemAttachmentFullDetail()
		{
		}

		/// <summary>
		/// A new attachment of the message nMsgID: the file strLocalPath, named strFileName, with
		/// strDescription.
		/// </summary>
		public MantisItemAttachmentFullDetail(int nMsgID, string strFileName, string strLocalPath, string strDescription)
		{
			_msgID = nMsgID;
			_fileName = strFileName;
			_localPath = strLocalPath;
			_description = strDescription;
		}

		/// <summary>
		/// Attachment ID.
		/// </summary>
		public int AttID
		{
			get { return _attID; }
			set { _attID = value; }
		}

		/// <summary>
		/// Comment (message) it belongs to.
		/// </summary>
		public int MsgID
		{
			get { return _msgID; }
			set { _msgID = value; }
		}

		/// <summary>
		/// File name.
		/// </summary>
		public string FileName
		{
			get { return _fileName; }
			set { _fileName = value; }
		}

		/// <summary>
		/// Description.
		/// </summary>
		public string Description
		{
			get { return _description; }
			set { _description = value; }
		}

		/// <summary>
		/// MIME type.
		/// </summary>
		public string ContentType
		{
			get { return _contentType; }
			set { _contentType = value; }
		}

		/// <summary>
		/// CRC32 of the contents.
		/// </summary>
		public int FileCRC
		{
			get { return _fileCRC; }
			set { _fileCRC = value; }
		}

		/// <summary>
		/// Length in bytes.
		/// </summary>
		public long FileLength
		{
			get { return _fileLength; }
			set { _fileLength = value; }
		}

		/// <summary>
		/// Local file holding the contents, if any.
		/// </summary>
		public string LocalPath
		{
			get { return _localPath; }
			set { _localPath = value; }
		}

		/// <summary>
		/// Stream with the contents.
		/// </summary>
		public System.IO.Stream AttStream
		{
			get { return _attStream; }
			set { _attStream = value; }
		}
	}
}
