namespace ValroNia.VaultVsipClient
{
	/// <summary>
	/// base class for commands handled by VSIP
	/// </summary>
	internal abstract class VaultCommand
	{
		/// <summary>
		/// Null until GetSelection builds one, unless a selection was passed to the constructor.
		/// Once set it is never refreshed by this class.
		/// </summary>
		protected SolutionNodeSelection _selection = null;

		protected abstract Microsoft.VisualStudio.OLE.Interop.OLECMDF IsAvailable
		{
			get;
		}

		/// <remarks>
		/// Inheritors implement this method to perform the action when the
		/// command is chosen by the user.
		/// </remarks>
		protected abstract void DoPerform();

		/// <summary>
		/// GetSelection() must be called first from DoPerform() by
		/// inheritors that must perform an explicit node selection.
		/// </summary>
		protected VaultCommand() { }

		protected VaultCommand( SolutionNodeSelection selection )
			: this()
		{
			this._selection = selection;
		}



		/// <summary>
		/// Queried by packages to determine availability of the command for a selection.
		/// </summary>
		/// <remarks>
		/// Inheritors must not perform any dangerous actions in the IsAvailable
		/// accessor of the comand type because it will be called multiple times
		/// from within the VS IDE set filter state logic to enable the command
		/// controls and then dispaly them to the user.
		/// 
		/// If a command must perform a dangerous action when IsAvailable is called,
		/// it should cache the node(s) selection in the constructor with GetSelection()
		/// and check to see if the current selection is the same so it doesn't process
		/// the dangerous action in IsAvailable unnecessarily.
		/// 
		/// It is the repsonsibility of the inheritor to make sure the selection passed to the
		/// constructor is still valid when the command is performed by the user with Perform().
		/// Perform() will always get a fresh explicit node
		/// selection if it is null when Perform is called so if
		/// the user messes with the currently seleted node(s) after IsAvailable
		/// is called but before the Perform command executes,
		/// the selection behavior will not work."
		/// </remarks>
		public Microsoft.VisualStudio.OLE.Interop.OLECMDF Availability
		{
			get
			{
				Logger.Log.WriteLine( "VSIP IDE", "Checking availability of {0}", this );
				// The selection must exist before IsAvailable runs, because inheritors read
				// _selection there.
				GetSelection();
				Microsoft.VisualStudio.OLE.Interop.OLECMDF availability = this.IsAvailable;
				// While the client is busy, an enabled command is downgraded to supported-only, so
				// it shows but cannot be chosen. Any other state is returned unchanged.
				if( (availability == Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_ENABLED)
					&& VaultVsipClient.Instance.Busy )
				{
					return Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED; // disables command if busy.
				}
				else
				{
					return availability;
				}
			}
		}

		/// <summary>
		/// perform the user action.
		/// </summary>
		public void Perform()
		{
			// Busy is checked again here because it can change between the availability query and
			// the user's choice. A busy client makes this call do nothing, with no message.
			if( !VaultVsipClient.Instance.Busy )
			{
				this.DoPerform();
			}
		}



		/// <summary>
		/// Gets node selection when necessary
		/// DoPerform() is always called with an explicit node selection.<br/>
		/// IsAvailable is always called with the RTS selection so subsequent calls
		/// to the methods in the SolutionNodeSelection class will succeed.<br/>
		/// The RTS and explicit selections may not be equal.
		/// </summary>
		protected void GetSelection()
		{
			if( null == this._selection )
			{
				this._selection = new SolutionNodeSelection();
			}
		}


		/// <summary>
		/// get a disk file path from the current file document or from the solution selection
		/// </summary>
		/// <returns></returns>
		protected string GetFirstSelectedFile()
		{
			EnvDTE.DTE dte = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof( Microsoft.VisualStudio.Shell.Interop.SDTE )) as EnvDTE.DTE;
			if( null != dte )
			{
				// An open document wins over the solution selection. This reads ActiveWindow and
				// then ActiveDocument, which are separate DTE lookups.
				if( null != dte.ActiveWindow.Document
					&& null != dte.ActiveDocument.FullName
				  )
				{
					return dte.ActiveDocument.FullName;
				}
			}
			else
			{
				Logger.Log.WriteLine_Urgent( "Failed to obtain DTE service reference.");
			}

			GetSelection();
			string filePath = null;

			// When the whole solution is selected, the solution file is used ahead of any node
			// selection.
			if( _selection.SolutionIsSelected )
			{
				filePath = Solution.Instance.FilePath;
			}
			else if( null != _selection.ExplicitNodeSelection && _selection.ExplicitNodeSelection.Count > 0 )
			{
				ControlledProject proj = ControlledProject.Manager.Get( _selection.ExplicitNodeSelection[0].pHier );
				if( null != proj )
				{
					// uint.MaxValue - 1 is the item id compared here; it maps to the project's own
					// file only when the project has one, and otherwise goes to GetNodeFile.
					if( uint.MaxValue - 1 == _selection.ExplicitNodeSelection[0].itemid && proj.Project.HasProjectFile )
					{
						filePath = proj.Project.FilePath;
					}
					else
					{
						filePath = proj.Project.GetNodeFile( _selection.ExplicitNodeSelection[0].itemid );
					}
				}
			}

			// Null when there is no document, no solution selection, no explicit node, or the
			// first node's hierarchy is not a controlled project.
			return filePath;
		}

	}// end class VaultCommand



	/// <summary>
	/// Used by commands associated with controlled nodes or solutions
	/// </summary>
	internal abstract class VaultCommandControlled : VaultCommand
	{
		protected VaultCommandControlled() : base()
		{
		}

		protected VaultCommandControlled( SolutionNodeSelection selection )
			: base( selection )
		{
		}

		protected override Microsoft.VisualStudio.OLE.Interop.OLECMDF IsAvailable
		{
			get
			{
				int ctrlCount;
				// Only the count is used, not the call's return value. With nothing under source
				// control, the command is hidden rather than disabled.
				SccProviderService.Instance.AnyItemsUnderSourceControl( out ctrlCount );
				if( 0 == ctrlCount )
				{
					return Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_INVISIBLE;
				}
				return Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_ENABLED;
			}

		}

	}// end class VaultCommandControlled

}
