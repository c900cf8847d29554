using System;
using System.Collections;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using VaultWebLib;
using VaultServiceAPILib;
using VaultLib;
using VaultServiceBase;

namespace VaultService
{
	/// <summary>
	/// User control that shows which repositories differ from a proposed setting value and applies
	/// that value to the ones the administrator ticks, then raises Finished.
	/// </summary>
	public class BatchApplyRepositorySetting : System.Web.UI.UserControl
	{
		protected Label LabelSettingName;
		protected Label LabelNewValue;
		protected HtmlGenericControl divRepositories;
		protected CustomCaption cc1;
		protected GridView GridViewRepositories;
		protected Button ButtonOK;
		protected Button ButtonCancel;
		protected HtmlGenericControl divNoRepositories;
		protected Label LabelOther;
		protected Button ButtonNoRepositories;
		protected ObjectDataSource ObjectDataSourceRepositories;

		// Where the current value for this repository is fetched from
		public delegate string GetCurrentValueDelegate(VaultRepositoryOptions vro);
		
		// Where the new value will be applied
		public delegate void SetNewValueDelegate(VaultRepositoryOptions vro, object newValueObject);
		

		public enum ResultType {Canceled, Success, Error};

		public delegate void OnFinishedDelegate(ResultType resultType, string errorMessage);

		// If you wish to be notified when the user is finished, and
		// has chosen to either cancel, or to Apply Now
		public event OnFinishedDelegate Finished;


	
		// A page that wants to call this can call BatchApplyRepositorySetting.Present(...), providing
		// a settingName and newValue, which will be displayed as part of the administrator's confirmation.
		//
		// If a batch apply is requested, a delegate will be called to apply the new value to each repository.
	
		public void Present(string settingName, GetCurrentValueDelegate getter, SetNewValueDelegate setter, object newValueObject)
		{
			// Uses the object's ToString() as the displayed and compared value, so newValueObject
			// must not be null here.
			Present(settingName, newValueObject.ToString(), getter, setter, newValueObject);
		}
	
		public void Present(string settingName, string newValue, GetCurrentValueDelegate getter, SetNewValueDelegate setter, object newValueObject)
		{
			LabelSettingName.Text = settingName;
			LabelNewValue.Text = Helpers.HtmlEscape(newValue);
	
			// PopulateGrid stays inactive until this is set, so a control that was never presented
			// shows nothing.
			ViewState["NewValue"] = newValue;
	
			// We have to support either values or objects, because not all
			// repository settings are based on strings.
			//
			// The getter must be able to return the object or the string. The setter
			// uses the object first - use null if you care only about strings.
		
			ViewState["NewValueObject"] = newValueObject;
	
			// The delegates are kept in ViewState so they survive postbacks; their targets must
			// therefore be serializable.
			ViewState["ValueGetter"] = getter;
			ViewState["ValueSetter"] = setter;
	
			// And get out the list of repositories, and whether this value needs to change, and
			// how many would be affected.
	
			PopulateGrid();
		}
	
	      //////////////////////////////////////////////////////////////////////////
	      // Repositories Grid
	      protected void Page_Load(object sender, EventArgs e)
	      {
	          // Runs on every load so the grid rows exist again before the checkbox and OK click
	          // handlers read them.
	          PopulateGrid();
	      }
	
	      private void PopulateGrid()
	      {
	          if (ViewState["NewValue"] == null) return;
	
	          // Loop through every repository. If the setting on that repository is already the newValue,
	          // don't bother showing the repository (well, at least not unnecessary changes).
	
	          string newValue = (string) ViewState["NewValue"];

			  // The getter returns null for a repository where the setting does not apply; such
			  // repositories are left out of the grid.
			  GetCurrentValueDelegate getter = (GetCurrentValueDelegate) ViewState["ValueGetter"];
	
	          bool otherOptions = false;
	
	          Hashtable hash = ((VaultRepositoryInfoCache) ApplicationState.Instance["RepositoryInfoCache"]).Hash;
	
	          ArrayList arr = new ArrayList();
	
	          foreach (DictionaryEntry entry in hash)
	          {
	              int repID = (int) entry.Key;
	              string repName = ((VaultRepositoryInfo) entry.Value).RepName;
	
	              VaultRepositoryOptions vro = new VaultRepositoryOptions();
	              vro.RepID = repID;
	              // Any failure aborts the whole listing; no partial grid is shown.
	              int error = VaultServiceAPILib.VaultAdminServiceAPI.ListRepositoryOptions(vro);
	              if (error != 0)
		              throw new Exception("An error getting Repository Options: " + Helpers.ErrorMessage(error));
	
	              // Compared as strings, so the getter must format its value the same way as
	              // newValue for unchanged repositories to be hidden.
	              string val = getter(vro);
	              if (val == null)
	              {
	                  otherOptions = true;
	              }
	              else if (val != newValue)
	              {
	                  arr.Add(new RepositorySettingData(repID, repName, val));
	              }
	          }
	
	          if (arr.Count == 0)
	          {
	              // Changes the "no repositories" wording when at least one repository was skipped
	              // because the setting did not apply to it.
	              if (otherOptions)
	                  LabelOther.Text = "applicable";
	
	              divRepositories.Visible = false;
	              divNoRepositories.Visible = true;
	              return;
	          }
	
	          arr.Sort(new RepositorySettingData.Comparer());
	
	          // Live databinding is causing some issues with sorting - see the comments above RepositorySettingData.Bind().
	          Session[Request.FilePath + "/repsetting"] = arr;
	
	          // The bind reads the list from the session key set just above, so the key must be
	          // set before this call and cleared after it.
	          GridViewRepositories.DataBind();
	
	          // Return the session to normal, because we don't want to use this object when live databinding
	          Session[Request.FilePath + "/repsetting"] = null;
	
	          // OK is only made visible when at least one repository differs.
	          ButtonOK.Visible = true;
	      }
	
	      protected void LinkButtonAll_Click(object sender, EventArgs e)
	      {
	          foreach (GridViewRow row in GridViewRepositories.Rows)
	          {
	              if (row.RowType == DataControlRowType.DataRow)
	              {
	                  CheckBox c = (CheckBox) row.FindControl("CheckBoxRowSelected");
	                  c.Checked = true;
	              }
	          }
	      }
	
	      protected void LinkButtonNone_Click(object sender, EventArgs e)
	      {
	          foreach (GridViewRow row in GridViewRepositories.Rows)
	          {
	              if (row.RowType == DataControlRowType.DataRow)
	              {
	                  CheckBox c = (CheckBox) row.FindControl("CheckBoxRowSelected");
	                  c.Checked = false;
	              }
	          }
	      }
	
	      //////////////////////////////////////////////////////////////////////////
	
	      protected void ButtonOK_Click(object sender, EventArgs e)
	      {
	          try
	          {
		          // Stays Canceled when no row is ticked, so clicking OK with nothing selected
		          // reports a cancel rather than success.
		          ResultType result = ResultType.Canceled;
		          
		          object newValueObject = ViewState["NewValueObject"];
		          
				  SetNewValueDelegate setter = (SetNewValueDelegate) ViewState["ValueSetter"];
	
			          foreach (GridViewRow row in GridViewRepositories.Rows)
			          {
			              if (row.RowType == DataControlRowType.DataRow)
			              {
			                  CheckBox c = (CheckBox) row.FindControl("CheckBoxRowSelected");
			                  if (c.Checked)
			                  {
			                      // This repository needs to be changed
	
			                      VaultRepositoryOptions vro = new VaultRepositoryOptions();
			                      HiddenField hf = (HiddenField) row.FindControl("HiddenFieldRepID");
			                      vro.RepID = int.Parse(hf.Value);
	
	                          
			                      // Options are reloaded fresh for each repository so the setter
			                      // changes only the one setting and the rest are written back as
			                      // they are now.
			                      int error = VaultAdminServiceAPI.ListRepositoryOptions(vro);
			                      if (error != 0)
			                          throw new Exception(Helpers.ErrorMessage(error));
	
	                      // Set the option using a callback to the original calling page, so they
	                      // can changed it as they wish
						  setter(vro, newValueObject);
	                      // A failure here stops the loop, leaving repositories already processed
	                      // with the new value while the rest are untouched.
	                      error = VaultAdminServiceAPI.SetRepositoryOptions(vro);
			                      if (error != 0)
			                          throw new Exception(Helpers.ErrorMessage(error));
	
			                      result = ResultType.Success;
			                  }
			              }
			          }
			          
			          Finish(result, null);
	          }
	          catch (Exception exc)
	          {
		          Finish(ResultType.Error, exc.Message);
	          }
	      }
	
	      protected void ButtonCancel_Click(object sender, EventArgs e)
	      {
			  Finish(ResultType.Canceled, null);
	      }
	      
	      /// <summary>
	      /// Clears the stored state first so a later postback does not rebuild the grid for a
	      /// finished request.
	      /// </summary>
	      private void Finish(ResultType resultType, string errorMessage)
	      {
	          ViewState["NewValue"] = null;
	          ViewState["NewValueObject"] = null;
	          ViewState["ValueGetter"] = null;
	          ViewState["ValueSetter"] = null;
	          
	          if (Finished != null)
		          Finished(resultType, errorMessage);
	      }
	}
}
