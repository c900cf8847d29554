using System;
using System.Text;

namespace VaultClientUILib
{
	#region Event Args

	/// <summary>
	/// Contains arguments for FolderSelChanged Events.
	/// </summary>
	public class FolderSelChangedEventArgs : EventArgs, IDisposable
	{		
		/// <summary>
		/// Shell item ID list owned by these args; Dispose frees it, so the pointer must not be
		/// used afterwards.
		/// </summary>
		IntPtr pidlNewSelect = IntPtr.Zero;

		internal FolderSelChangedEventArgs(IntPtr pidlNewSelect) 
		{ 
			this.pidlNewSelect = pidlNewSelect; 
		}
		/// <summary>A Category property containing a pidl.</summary>	
		public IntPtr CurSelFolderPidl     
		{ 
			get { return pidlNewSelect; } 
		}
		/// <summary>
		/// A Category property containing a string path.
		/// </summary>
		public string CurSelFolderPath 
		{ 
			get 
			{ 
				
				// 260 is MAX_PATH, the buffer size SHGetPathFromIDList expects.
				StringBuilder path = new StringBuilder(260); 
				UnManagedMethods.SHGetPathFromIDList(pidlNewSelect, path); 
				return path.ToString(); 
			} 
		}

		#region IDisposable Members
		/// <summary>
		/// Method for freeing resources used by the object.
		/// </summary>
		public void Dispose() 
		{ 
			// Frees the pidl with the shell allocator; a second Dispose finds it cleared and
			// does nothing.
			if (pidlNewSelect != IntPtr.Zero)
			{
				UnManagedMethods.SHMemFree(pidlNewSelect); 
				pidlNewSelect = IntPtr.Zero;
			}
			GC.SuppressFinalize(this); 
		}
		#endregion
	}

	/// <summary>
	/// Provides arguments for the event used when the shell has returned an IUnknown to the dialog.
	/// </summary>
	public class IUnknownObtainedEventArgs : EventArgs
	{
		object siteUnknown = null;
		internal IUnknownObtainedEventArgs(object siteUnknown) { this.siteUnknown = siteUnknown; }
		/// <summary>
		/// Gets the object stored within the event.
		/// </summary>
		public object SiteUnknown { get { return siteUnknown; } }
	}
	/// <summary>
	/// Contains arguments for the event that is used when validation failed.
	/// </summary>
	public class ValidateFailedEventArgs
	{
		private string invalidText;
		/// <summary>
		/// Starts false, so the dialog stays open unless a handler sets it.
		/// </summary>
		private bool dismissDialog;
		internal ValidateFailedEventArgs(string invalidText)
		{
			this.invalidText = invalidText;
		}
		/// <summary>
		/// Gets the text in the dialog's edit control when the validation failed event occurred.
		/// </summary>
		public string InvalidText { get { return invalidText; } }
		/// <summary>
		/// Gets/Sets whether the dialog should be dismissed or not.
		/// </summary>
		public bool DismissDialog { get { return dismissDialog; } set { dismissDialog = value; } }
	}
	#endregion
}
