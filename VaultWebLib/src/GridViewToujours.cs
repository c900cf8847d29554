/*
 * Renders a GridView with a fixed set of CSS classes that still shows its header and footer when
 * it is bound to no data. CreateChildControls applies the styles on each build. When the base
 * creates zero data rows, it reorders the child table so the header comes first, then any
 * empty-data row the base made, then the footer. Render writes that table itself when there are no
 * data rows, and FooterRow falls back to the table's last row. All three rely on the child table
 * being Controls[0].
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections;
namespace VaultWebLib
{
    [ToolboxData("<{0}:GridViewToujours runat=\"server\"></{0}:GridViewToujours>")]
    public class GridViewToujours : GridView 
    {
        protected override int CreateChildControls(IEnumerable dataSource, bool dataBinding)
        {
            // These styles are set on every child-control build, so any value given for these
            // properties in markup or earlier code is overwritten.
            HeaderStyle.CssClass = "tableheader";
            RowStyle.CssClass = "listeven";
            AlternatingRowStyle.CssClass = "listodd";
            FooterStyle.CssClass = "listeven";

            GridLines = GridLines.None;
            CssClass = "listing";

            EmptyDataRowStyle.CssClass = "listeven";


            // The base returns the number of data rows it created, and only a count of zero
            // triggers the rebuild below.
            int rows = base.CreateChildControls(dataSource, dataBinding);
            if (rows == 0)
            {
                // With no data the base may not have built a child table at all, so one is added
                // to make the cast of Controls[0] below valid.
                if (Controls.Count == 0)
                {
                    Controls.Add(new Table());
                }
                Table t = (Table)Controls[0];
                TableRow templateRow = null;
                // An empty-data row made by the base is the table's first row; it is set aside and
                // the table cleared so rows can be re-added in header, empty row, footer order.
                if (t.Rows.Count > 0)
                {
                    templateRow = t.Rows[0];
                    t.Rows.Clear();
                }

                // create header row if header is enabled in gridview
                if (ShowHeader)
                {
                    // Row and data-source indexes of -1 are passed because this row stands for no
                    // data item.
                    GridViewRow header = CreateRow(
                        -1, -1, DataControlRowType.Header, DataControlRowState.Normal);
                    // Each column fills its own header cell from the field array.
                    InitializeRow(header, ToArray(Columns));
                    t.Rows.Add(header);
                }
                if (templateRow != null)
                {
                    t.Rows.Add(templateRow);
                }
                if (ShowFooter)
                {
                    GridViewRow footer = CreateRow(
                        -1, -1, DataControlRowType.Footer, DataControlRowState.Normal);
                    InitializeRow(footer, ToArray(Columns));
                    t.Rows.Add(footer);
                }
            }
            return rows;
        }

        /// <summary>
        /// Mono's GridView renders only a table it made itself, so with no rows the table built
        /// above (header and footer) is rendered here.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            // Rows counts only data rows, so this branch runs after the empty layout was built;
            // PrepareControlHierarchy applies the row styles before the table is written.
            if (Rows.Count == 0 && Controls.Count > 0)
            {
                PrepareControlHierarchy();
                Controls[0].RenderControl(writer);
                return;
            }
            base.Render(writer);
        }

        /// <summary>
        /// InitializeRow takes the fields as an array, so the column collection is copied in order.
        /// </summary>
        private static DataControlField[] ToArray(DataControlFieldCollection col)
        {
            DataControlField[] arr = new DataControlField[col.Count];
            col.CopyTo(arr, 0);
            return arr;
        }

        public override GridViewRow FooterRow
        {
            // call the base GridView method, but when ShowFooter, call the
            // table directly to cover a bug in GridView that has side
            // effects that expose the bug after a call to DataBind, which
            // is used by our application

            get
            {
                GridViewRow row;
                GridViewRow baseRow = base.FooterRow;

                // When ShowFooter is set and the base reports no footer, the last table row is
                // used, which the empty-data build above leaves as the footer.
                if (ShowFooter && baseRow == null)
                {
                    Table t = (Table)Controls[0];
                    row = (GridViewRow)
                        t.Rows[t.Rows.Count - 1];
                }
                else
                {
                    row = baseRow;
                }
                return row;
            }
        }
    }
}
