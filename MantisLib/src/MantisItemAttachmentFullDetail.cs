using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// An attachment with its contents.
	/// </summary>
	[Serializable]
	public class MantisItemAttachmentFullDetail : MantisItemAttachment
	{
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
			MsgID = nMsgID;
			FileName = strFileName;
			_localPath = strLocalPath;
			Description = strDescription;
		}

		/// <summary>
		/// MIME type.
		/// </summary>
		// its own members are not browsable: a grid of MantisItemAttachment rows (AttachmentControl)
		// shows a new one by the base's columns (Mono's binding takes the first row's properties)
		[System.ComponentModel.Browsable(false)]
		public string ContentType
		{
			get { return _contentType; }
			set { _contentType = value; }
		}

		/// <summary>
		/// CRC32 of the contents.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public int FileCRC
		{
			get { return _fileCRC; }
			set { _fileCRC = value; }
		}

		/// <summary>
		/// Length in bytes.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public long FileLength
		{
			get { return _fileLength; }
			set { _fileLength = value; }
		}

		/// <summary>
		/// Local file holding the contents, if any.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public string LocalPath
		{
			get { return _localPath; }
			set { _localPath = value; }
		}

		/// <summary>
		/// Stream with the contents.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public System.IO.Stream AttStream
		{
			get { return _attStream; }
			set { _attStream = value; }
		}
	}
}
