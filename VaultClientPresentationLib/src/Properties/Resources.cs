namespace VaultClientPresentationLib.Properties
{
	/// <summary>
	/// The images of the work item panes (Properties/Resources.resx), looked up by name.
	/// </summary>
	internal class Resources
	{
		private static global::System.Resources.ResourceManager resourceMan;
		private static global::System.Globalization.CultureInfo resourceCulture;

		/// <summary>The resource manager of Properties/Resources.resx.</summary>
		internal static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
				{
					resourceMan = new global::System.Resources.ResourceManager("VaultClientPresentationLib.Properties.Resources", typeof(Resources).Assembly);
				}
				return resourceMan;
			}
		}

		/// <summary>The culture used for the lookups (null: the current UI culture).</summary>
		internal static global::System.Globalization.CultureInfo Culture
		{
			get { return resourceCulture; }
			set { resourceCulture = value; }
		}

		/// <summary>The Defect Add toolbar and menu image.</summary>
		internal static System.Drawing.Bitmap Defect_Add
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Defect_Add", resourceCulture); }
		}

		/// <summary>The Defect Delete toolbar and menu image.</summary>
		internal static System.Drawing.Bitmap Defect_Delete
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Defect_Delete", resourceCulture); }
		}

		/// <summary>The Defect Edit toolbar and menu image.</summary>
		internal static System.Drawing.Bitmap Defect_Edit
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Defect_Edit", resourceCulture); }
		}

		/// <summary>The Defect Refresh toolbar and menu image.</summary>
		internal static System.Drawing.Bitmap Defect_Refresh
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Defect_Refresh", resourceCulture); }
		}

		/// <summary>The Defect View toolbar and menu image.</summary>
		internal static System.Drawing.Bitmap Defect_View
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Defect_View", resourceCulture); }
		}

		/// <summary>The Project Add toolbar and menu image.</summary>
		internal static System.Drawing.Bitmap Project_Add
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Project_Add", resourceCulture); }
		}

		/// <summary>The Project Delete toolbar and menu image.</summary>
		internal static System.Drawing.Bitmap Project_Delete
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Project_Delete", resourceCulture); }
		}

		/// <summary>The Project Edit toolbar and menu image.</summary>
		internal static System.Drawing.Bitmap Project_Edit
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Project_Edit", resourceCulture); }
		}

		/// <summary>The Project Refresh toolbar and menu image.</summary>
		internal static System.Drawing.Bitmap Project_Refresh
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Project_Refresh", resourceCulture); }
		}
	}
}
