/*
 * Extends GridView so that a templated caption shows as an extra row at the top of the grid's
 * table. OnInit builds that row: it instantiates CaptionTemplate into a CaptionContainer, puts the
 * container in a single header cell and data-binds the cell. OnPreRender then inserts the row at
 * index 0 of the child table and spans it across the columns. The fields cc, tr and cell carry the
 * row between those two events. The template is used only while the Caption property is empty, and
 * the designer adds a caption template group for design-time editing.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;


namespace GarroLix
{
  [ToolboxData("<{0}:CustomCaptionGridView runat=server></{0}:CustomCaptionGridView>")]
  [Designer(typeof(CaptionTemplateDesigner))]
  [ParseChildren(true)]
  public class CustomCaptionGridView : GridView, IPostBackEventHandler
  {
    #region Fields
    private int _totalColumns;
    /// <summary>
    /// Set only in OnInit when the caption template is used; OnPreRender reads tr and cell, so
    /// otherwise they stay null.
    /// </summary>
    protected CaptionContainer cc;
    protected GridViewRow tr;
    protected TableCell cell;
    #endregion


    #region Properties
    [
    TemplateInstance(TemplateInstance.Single),
    PersistenceMode(PersistenceMode.InnerProperty),
    TemplateContainer(typeof(CaptionContainer))
    ]
    public ITemplate CaptionTemplate
    {
      // The template lives in ViewState; with nothing stored, the cast gives null and no caption
      // row is built.
      get { return (ViewState["captionTemplate"] as ITemplate); }
      set { ViewState["captionTemplate"] = value; }
    }
    #endregion


    #region Events
    #region EventHandling
    protected override void OnInit(EventArgs e)
    {
      if ((CaptionTemplate != null) && (String.IsNullOrEmpty(Caption)))
      {
        cc = new CaptionContainer(this);
        CaptionTemplate.InstantiateIn(cc);
        // Made as a header row with row index and data-item index -1, so it sits outside the bound
        // data rows.
        tr = CreateRow(-1, -1, DataControlRowType.Header, DataControlRowState.Normal);
        tr.CssClass = "";
        cell = new TableCell();
        tr.Cells.Add(cell);
        cell.Controls.Add(cc);
        // Binding the cell now evaluates the data-binding expressions inside the template before
        // the grid itself is bound.
        cell.DataBind();
      }
      base.OnInit(e);
    }


    protected override void OnPreRender(EventArgs e)
    {
      // The grid's child table exists at Controls[0] only once rows have been created.
      // Same test as in OnInit, so cell and tr are set whenever this branch runs.
      if ((CaptionTemplate != null) && (String.IsNullOrEmpty(Caption)) && (Controls.Count > 0))
      {
        Table table = (Table)Controls[0];
        cell.ColumnSpan = Columns.Count;
        table.Rows.AddAt(0, tr);
      }
      base.OnPreRender(e);
    }


    protected override ICollection CreateColumns(PagedDataSource dataSource, bool useDataSource)
    {
      ICollection ic = base.CreateColumns(dataSource, useDataSource);
      _totalColumns = ic.Count;
      return ic;
    }


    void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
    {
    }
    #endregion
    #endregion
  }


  public class CaptionTemplate : ITemplate
  {
    #region ITemplate Members
    public void InstantiateIn(Control container)
    {
    }
    #endregion
  }


  [Serializable]
  public class CaptionContainer : TemplateControl, INamingContainer
  {
    private CustomCaptionGridView _grid;


    public CaptionContainer(CustomCaptionGridView g)
    {
      _grid = g;
    }


    public CustomCaptionGridView GridViewWithCaption
    {
      get { return (_grid); }
    }


    public override Control FindControl(String id)
    {
      return (base.FindControl(id));
    }
  }


  public class CaptionTemplateDesigner : System.Web.UI.Design.WebControls.GridViewDesigner
  {
    #region Fields
    private System.Web.UI.Design.TemplateGroupCollection _templateGroups;
    #endregion


    #region Properties
    public override System.Web.UI.Design.TemplateGroupCollection TemplateGroups
    {
      get
      {
        if (_templateGroups == null)
        {
          _templateGroups = new System.Web.UI.Design.TemplateGroupCollection();
          _templateGroups.AddRange(base.TemplateGroups);
          System.Web.UI.Design.TemplateGroup gvTmplGrp = new System.Web.UI.Design.TemplateGroup("Caption Template");
          CustomCaptionGridView gvData = Component as CustomCaptionGridView;
          // Exposes the grid's CaptionTemplate property under this name; false lets the template
          // hold plain markup as well as server controls.
          System.Web.UI.Design.TemplateDefinition tmpldef = new System.Web.UI.Design.TemplateDefinition(this, "Caption Template", gvData, "CaptionTemplate", false);
          gvTmplGrp.AddTemplateDefinition(tmpldef);
          _templateGroups.Add(gvTmplGrp);
        }
        return _templateGroups;
      }
    }
    #endregion


    #region Methods
    public override void Initialize(System.ComponentModel.IComponent component)
    {
      base.Initialize(component);
      // Turns on template editing so the caption group can be edited on the design surface.
      SetViewFlags(System.Web.UI.Design.ViewFlags.TemplateEditing, true);
    }
    #endregion
  }
}
