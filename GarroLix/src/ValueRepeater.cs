/*
 * Binds a Repeater to one lookup list picked by Type, fetching the list from Helpers and
 * data-binding it inside OnInit on every request. Its settings live in ViewState, but OnInit reads
 * them before view state is restored, so the values that decide the list are the ones set in
 * markup or before Init. Users, categories and milestones receive an extra "(None)" entry with ID
 * 0, and users and milestones are limited to active ones unless ShowInactive is set. ValueCheckBox
 * is a check box that writes Value as a value attribute and RealName as a name attribute when
 * rendering.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

using MantisLib;
using AlleNo;


namespace GarroLix
{
  [DefaultProperty("Text"), ToolboxData("<{0}:ValueRepeater runat=server></{0}:ValueRepeater>")]
  public class ValueRepeater : Repeater
  {
    /// <summary>
    /// Text, Value and SelectedValues are only stored in ViewState here; nothing in this class
    /// reads them.
    /// </summary>
    [
    Category("Appearance"),
    DefaultValue(""),
    Localizable(true),
    Bindable(true), 
    Browsable(true)
    ]
    public string Text
    {
      get
      {
        String s = (String)ViewState["Text"];
        return ((s == null) ? String.Empty : s);
      }

      set
      {
        ViewState["Text"] = value;
      }
    }

    [
    Category("Appearance"),
    DefaultValue("false"),
    Localizable(true),
    Bindable(true),
    Browsable(true)
    ]
    public bool AllProjects
    {
      get
      {
        object o = this.ViewState["AllProjects"];
        return ((o == null) ? false : (bool)o);
      }

      set
      {
        ViewState["AllProjects"] = value;
      }
    }

    [
    Category("Appearance"),
    DefaultValue("false"),
    Localizable(true),
    Bindable(true),
    Browsable(true)
    ]
    public bool ShowInactive
    {
      get
      {
        object o = this.ViewState["ShowInactive"];
        return ((o == null) ? false : (bool)o);
      }

      set
      {
        ViewState["ShowInactive"] = value;
      }
    }

    [
    Category("Appearance"),
    DefaultValue("false"),
    Localizable(true),
    Bindable(true),
    Browsable(true)
    ]
    public bool External
    {
      get
      {
        object o = this.ViewState["External"];
        return ((o == null) ? false : (bool)o);
      }

      set
      {
        ViewState["External"] = value;
      }
    }

    [
    Category("Appearance"),
    DefaultValue(""),
    Localizable(true),
    Bindable(true),
    Browsable(true)
    ]
    public RepeaterType Type
    {
      get
      {
        Object o = this.ViewState["rType"];
        // With no stored type the default is TimeLogEntryTypes, which no case in OnInit handles,
        // so DataSource is left as it was before binding.
        return (o == null) ? RepeaterType.TimeLogEntryTypes : (RepeaterType)o;
      }

      set
      {
        ViewState["rType"] = value;
      }
    }


    [
    Category("Appearance"),
    DefaultValue(""),
    Localizable(true),
    Bindable(true),
    Browsable(true)
    ]
    public int[] SelectedValues
    {
      get
      {
        Object o = this.ViewState["selectedVals"];
        return (o == null) ? null : (int[])o;
      }

      set
      {
        ViewState["selectedVals"] = value;
      }
    }


    [
    Category("Appearance"),
    DefaultValue(""),
    Localizable(true),
    Bindable(true),
    Browsable(true)
    ]
    public string Value
    {
      get
      {
        String s = (String)ViewState["Value"];
        return ((s == null) ? String.Empty : s);
      }

      set
      {
        ViewState["Value"] = value;
      }
    }


    public ValueRepeater()
      : base()
    {
      // View state is switched on so that the ViewState-backed properties keep their values across
      // postbacks.
      EnableViewState = true;
    }


    protected override void OnInit(EventArgs e)
    {
      base.OnInit(e);

      // Platforms, projects, item types, priorities and severities are bound as the helpers return
      // them, with no filter or extra entry.
      switch (Type)
      {
        case RepeaterType.Platforms:
          MantisPlatformColl pc = new MantisPlatformColl();
          Helpers.ListPlatforms(this.Page, out pc);
          this.DataSource = pc;
          break;
        case RepeaterType.Projects:
          MantisProjectColl pColl = new MantisProjectColl();
          Helpers.ListProjects(this.Page, out pColl);
          this.DataSource = pColl;
          break;
        case RepeaterType.ItemTypes:
          MantisItemTypeColl tColl = new MantisItemTypeColl();
          Helpers.ListTypes(this.Page, out tColl);
          this.DataSource = tColl;
          break;
        case RepeaterType.Users:
        case RepeaterType.Reporters:
        case RepeaterType.Assignees:
          MantisUserColl uColl = new MantisUserColl();
          // AllProjects switches to the admin user listing; with ShowInactive false, only active
          // users are kept.
          if (AllProjects == true)
          {
            Helpers.AdminListUsers(this.Page, out uColl);
          }
          else
          {
            Helpers.ListUsers(this.Page, out uColl);
          }
          MantisUserColl suColl = new MantisUserColl();          
          if (ShowInactive == false)
          {
            foreach (MantisUser user in uColl)
            {
              if (user.Active)
              {
                suColl.Add(user);
              }
            }
          }
          else 
          {
            // Here suColl is the fetched collection itself, so the "(None)" user is added to it;
            // users are not sorted, and "(None)" ends up last.
            suColl = uColl;
          }
          suColl.Add(new MantisUser(0, "(None)"));
          this.DataSource = suColl;
          break;
        case RepeaterType.Categories:
          MantisCategoryColl cColl = new MantisCategoryColl();
          if (External == true)
          {
            // External lists categories for the ID from Helpers.GetExternalUserID instead of using
            // the default listing.
            Helpers.ListCategories(this.Page, Helpers.GetExternalUserID(), out cColl);
          }
          else
          {
            Helpers.ListCategories(this.Page, out cColl);
          }

          // "(None)" is added only when Find(0) returns null, and a null result from the helper is
          // replaced by a list holding just "(None)".
          if (cColl != null)
          {
            if (cColl.Find(0) == null)
            {
              cColl.Add(new MantisCategory(0, "(None)"));
            }
          }
          else {
            cColl = new MantisCategoryColl();
            cColl.Add(new MantisCategory(0,"(None)"));
          }
          this.DataSource = cColl;
          break;
        case RepeaterType.Milestones:
          MantisMilestoneColl msColl = new MantisMilestoneColl();
          MantisMilestoneColl afColl = new MantisMilestoneColl();
          Helpers.ListMilestones(this.Page,out msColl);
          if (msColl != null)
          {
            if (ShowInactive == false)
            {
              foreach (MantisMilestone ms in msColl)
              {
                if (ms.Active)
                {
                  afColl.Add(ms);
                }
              }
            }
            else
            {
              afColl = msColl;
            }
            // Sorting happens before the add, so "(None)" is appended after the sorted milestones
            // rather than sorted in among them.
            afColl.Sort();
            afColl.Add(new MantisMilestone(0,"(None)"));
          }
          else {
            afColl = new MantisMilestoneColl();
            afColl.Add(new MantisMilestone(0,"(None)"));
          }
          this.DataSource = afColl;
          break;
        case RepeaterType.Priorities:
          MantisPriorityColl mpColl = new MantisPriorityColl();
          Helpers.ListItemPriorities(this.Page,out mpColl);
          this.DataSource = mpColl;
          break;
        case RepeaterType.Severities:
          MantisStatusColl msColl2 = new MantisStatusColl();
          Helpers.ListItemStatusValues(this.Page,out msColl2);
          this.DataSource = msColl2;
          break;
      }
      // Any exception thrown while binding is caught and ignored, and initialisation carries on.
      try
      {
        this.DataBind();
      }
      catch{}
    }


    /// <summary>
    /// Adds nothing to the base load; the list was already bound in OnInit.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      
    }
  }


  [DefaultProperty("Text"), ToolboxData("<{0}:ValueCheckBox runat=server></{0}:ValueCheckBox>")]
  public class ValueCheckBox : CheckBox
  {
    [
    Category("Appearance"),
    DefaultValue(""),
    Localizable(true),
    Bindable(true)
    ]
    public string Value
    {
      get
      {
        // ValueCheckBox keeps Value under key "value" and RealName under key "name" in its own
        // ViewState, returning an empty string when unset.
        String s = (String)ViewState["value"];
        return ((s == null) ? String.Empty : s);
      }

      set
      {
        ViewState["value"] = value;
      }
    }

    [
    Category("Appearance"),
    DefaultValue(""),
    Localizable(true),
    Bindable(true)
    ]
    public string RealName
    {
      get
      {
        String s = (String)ViewState["name"];
        return ((s == null) ? String.Empty : s);
      }

      set
      {
        ViewState["name"] = value;
      }
    }


    public override void RenderBeginTag(HtmlTextWriter writer)
    {
      base.RenderBeginTag(writer);
    }


    /// <summary>
    /// The value attribute is queued on the writer and RealName is put into Attributes before the
    /// base adds its own attributes, so both end up in the rendered output.
    /// </summary>
    protected override void AddAttributesToRender(HtmlTextWriter writer)
    {
      writer.AddAttribute(HtmlTextWriterAttribute.Value, Value); 
      this.Attributes["name"] = RealName;
      base.AddAttributesToRender(writer);
    }
  }
}
