/*
 * Shows a block of text inside a conditional UpdatePanel, turns notations found in it into links
 * with hover popups, and optionally adds a hidden multi-line textbox with an inline edit extender
 * so the text can be edited in place. Settings live in ViewState. OnLoad clears the content
 * container, registers the hover-timer script once per page and rebuilds all child controls
 * through LoadControls on every request; UpdateText does the same rebuild for new text.
 * LoadControls escapes the text, converts line breaks, hands the text to
 * AlleNo.Helpers.ParseNotation and lays the pieces out in one table cell. Each match gets a label,
 * an icon label, a hyperlink and a PopupControlExtender whose content comes from a web service.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using InlineEditExtender;
using AjaxControlToolkit;

namespace GarroLix
{
	[ToolboxData("<{0}:LinkNotationViewer runat=server></{0}:LinkNotationViewer>")]
    [DefaultProperty("Text")]
    public class LinkNotationViewer : UpdatePanel
    {
       /// <summary>
       /// Conditional mode means the panel re-renders only when it is triggered or updated
       /// explicitly, not on every asynchronous postback of the page.
       /// </summary>
       public LinkNotationViewer()
        { 
            UpdateMode = UpdatePanelUpdateMode.Conditional; 
        }

        /// <summary>
        /// Filled by ParseNotation in LoadControls with one entry per notation found; it drives
        /// both the per-match controls and the trailing text.
        /// </summary>
        List<AlleNo.Helpers.NotationMatches> notationIds;
        [Category("Appearance"), DefaultValue(false), Bindable(true),  Localizable(true)]
        public bool LinksOnly
        {
            get
            {
                // Unset means false; the value is passed straight to ParseNotation.
                Object o =  ViewState["LinksOnly"];
                if (o != null)
                {
                    return (bool)o;
                }
                return false;
            }
            set
            {
                ViewState["LinksOnly"] = value;
            }
        }
               
        [DefaultValue(false), Category("Appearance"), Bindable(true), Localizable(true)]
        public bool Escape
        {
            get
            {
                Object o = ViewState["Escape"];
                if (o != null)
                {
                    return (bool)o;
                }
                // Returns true when never set, so text is HTML-encoded unless Escape is explicitly
                // turned off.
                return true;
            }
            set
            {
                ViewState["Escape"] = value;
            }
        }

        [Bindable(true),Category("Appearance"), DefaultValue(""), Localizable(true)]
        public string TextBoxText
        {
            get
            {
                // Reads the textbox directly; LoadControls copies Text into tb.Text on every
                // rebuild, so a value set here lasts only until the next rebuild.
                return tb.Text;
            }
            set
            {
                ViewState["TextBoxText"] = value;
                tb.Text = value;
            }
        }
        [Bindable(true), Category("Appearance"), DefaultValue(""), Localizable(true)]
        public int TextboxTabIndex
        {
            get
            {
                // Stored as an int but cast to short when applied in LoadControls, so values
                // outside the short range wrap around.
                Object o = ViewState["TBTabIndex"];
                if (o != null)
                {
                    return (int)o;
                }
                return 0;
            }
            set
            {
                ViewState["TBTabIndex"]  = value;
            }
        }
        [Bindable(true),Category("Appearance"),DefaultValue(""),Localizable(true) ]
        public string PopUpControlID
        {
            get
            {
                // Empty when unset; names the panel that each popup extender shows.
                String s = (String)ViewState["PopUpControlID"];
                return s == null ? string.Empty : s;
            }

            set
            {
                ViewState["PopUpControlID"] = value;
            }
        }


        [Bindable(true),Category("Appearance"),DefaultValue(""),Localizable(true)]
        public string CommentDiv
        {
            get
            {
                String s = (String)ViewState["CommentDiv"];
                return s == null ? string.Empty : s;
            }

            set
            {
                ViewState["CommentDiv"] = value;
            }
        }

        [Bindable(true),Category("Appearance"),DefaultValue(""),Localizable(true)]
        public string ExtraTargets
        {
            get
            {
                String s = (String)ViewState["ExtraTargets"];
                return s == null ? string.Empty : s;
            }

            set
            {
                ViewState["ExtraTargets"] = value;
            }
        }

        [Bindable(true),Category("Appearance"),DefaultValue(""),Localizable(true)]
        public string ModifyControlIdValue
        {
            get
            {
                String s = (String)ViewState["ModifyControlIdValue"];
                return s == null ? string.Empty : s;
            }

            set
            {
                ViewState["ModifyControlIdValue"] = value;
            }
        }
        [Bindable(true),Category("Appearance"),DefaultValue(""),Localizable(true)]
        public string CancelControlIdValue
        {
            get
            {
                String s = (String)ViewState["CancelControlIdValue"];
                return s == null ? string.Empty : s;
            }

            set
            {
                ViewState["CancelControlIdValue"] = value;
            }
        }
        private string _text = string.Empty;
        [Bindable(true), Category("Appearance"), DefaultValue(""), Localizable(true)]
        public string Text
        {
            get
            {
                // Returns an empty string rather than null when unset, so LoadControls can call
                // Replace without a null check.
                String s = (String)ViewState["Text"];
                return s == null ? string.Empty : s;
            }
            set
            {
                _text = value;
                ViewState["Text"] = value;
            }
        }
        [Bindable(true), Category("Appearance"), DefaultValue(""), Localizable(true)]
        public String DyanamicControlID
        {
            get
            {
                String s = (String)ViewState["DyanamicControlID"];
                return s == null ? string.Empty : s;
            }

            set
            {
                ViewState["DyanamicControlID"] = value;
            }
        }

        [Bindable(true), Category("Appearance"), DefaultValue(""), Localizable(true)]
        public bool ModifyMode
        {
            get
            {
                Object o =  ViewState["ModifyMode"];
                if (o != null)
                {
                    return (bool)o;
                }
                return false ;
            }

            set
            {
                ViewState["ModifyMode"] = value;
            }
        }
        /// <summary>
        /// Created once per control instance and reused across rebuilds; it is added to the
        /// container only in ModifyMode.
        /// </summary>
        protected TextBox tb = new TextBox();
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        public void UpdateText(string text, bool escape)
        {
            // Clears the rendered content first so the rebuild does not append a second copy. The
            // new text goes into ViewState through Text, so OnLoad rebuilds from it on later
            // postbacks.
            ContentTemplateContainer.Controls.Clear();
            this.Text = text;
            LoadControls(escape);
        }

        private void LoadControls(bool escape)
        {
            // Keeps the edit textbox in step with the raw text before that text is transformed for
            // display.
            tb.Text = this.Text;
            string s = this.Text;
            // Encoding runs before the <br> substitution so the inserted line breaks stay as
            // markup: for example, "a<b\r\nc" becomes "a&lt;b<br>c".
            if (escape)
                s = HttpUtility.HtmlEncode(s);
            // "\r\n" is replaced first; doing "\n" first would leave a stray "\r" before each
            // <br>. Bare "\n" line breaks are then caught by the next line.
            s = s.Replace("\r\n", "<br>");
            s = s.Replace("\n", "<br>");
            // ParseNotation returns the rewritten string and fills notationIds with the matches it
            // found; LinksOnly and the inverse of escape are passed through unchanged.
            s = AlleNo.Helpers.ParseNotation(s, out notationIds, LinksOnly, !escape);
            // Layout is a Label wrapping a one-row, one-cell table. All text pieces go into cell
            // c, and ModifyMode adds a second cell for the Edit button.
            Label l = new Label();
            HtmlTable t = new HtmlTable();
            HtmlTableRow r = new HtmlTableRow();
            HtmlTableCell c = new HtmlTableCell();
            r.Controls.Add(c);
            t.Controls.Add(r);
            l.Controls.Add(t);

            
                // With matches, each match contributes its Substring, an icon and a link, followed
                // by the tail after the last match; without matches, the whole string goes into
                // the cell.
                if (notationIds != null && notationIds.Count > 0)
                {
                    foreach (AlleNo.Helpers.NotationMatches notationMatch in notationIds)
                    {
                        Label mylb = new Label();
                        // Each ID combines the match Index and ItemID, and the same pair ties the
                        // icon to its popup extender below.
                        mylb.ID = "label" + notationMatch.Index + notationMatch.ItemID;
                        HyperLink myHpLnk = new HyperLink();
                        Label imgLbl = new Label();
                        mylb.Text = notationMatch.Substring;
                        myHpLnk.Text = notationMatch.LinkText;
                        myHpLnk.NavigateUrl = notationMatch.URL;
                        myHpLnk.ID = "hl" + notationMatch.Index + notationMatch.ItemID;
                        imgLbl.CssClass = "ImageViewDetails";
                        imgLbl.ID = "img" + notationMatch.Index + notationMatch.ItemID;
                        imgLbl.Height = 20;
                        imgLbl.Width = 16;
                        imgLbl.Text = "&nbsp;";
                        c.Controls.Add(mylb);
                        c.Controls.Add(imgLbl);
                        c.Controls.Add(myHpLnk);
                        this.ContentTemplateContainer.Controls.Add(l);

                        #region--Displaying PopUp Panel
                        // Popup content is fetched on demand from the GetItemDetails method of
                        // ScriptingWebServices.asmx, with the match's ItemID as context key, and
                        // is shown in the PopUpControlID panel below the icon.
                        PopupControlExtender pce = new PopupControlExtender();
                        pce.DynamicServicePath = "ScriptingWebServices.asmx";
                        pce.DynamicControlID = DyanamicControlID;
                        pce.DynamicContextKey = notationMatch.ItemID.ToString();
                        pce.DynamicServiceMethod = "GetItemDetails";
                        pce.PopupControlID = this.PopUpControlID;
                        pce.ID = "pce" + imgLbl.ID;
                        // Builds the same string as imgLbl.ID, so the popup is attached to the
                        // icon label.
                        pce.TargetControlID = "img"+notationMatch.Index.ToString()  +notationMatch.ItemID;
                        // BehaviorID is the client-side name that ShowWithDelay and HideWithDelay
                        // pass to $find to open and close this popup.
                        pce.BehaviorID = notationMatch.Index.ToString() + notationMatch.ItemID;
                        pce.Position = PopupControlPopupPosition.Bottom;

                        #region--My Timer script
                        this.ContentTemplateContainer.Controls.Add(pce);
                        // Hovering opens the popup after 1 second and leaving closes it after 3
                        // seconds, using the functions registered in OnLoad.
                        imgLbl.Attributes["onmouseover"] = "ShowWithDelay('" + pce.BehaviorID + "');";
                        imgLbl.Attributes["onmouseout"] = "HideWithDelay('" + pce.BehaviorID + "');";
                        #endregion
                        #endregion
                    }
                    // Appends the text after the last match, starting at that match's Index plus
                    // the length of its LinkText. For example, with Index 10 and a LinkText of
                    // length 5 in a 30-character s, this takes s.Substring(15), prefixed with a
                    // space.
                    if (notationIds[notationIds.Count - 1].Index < s.Length)
                    {
                        string matchstr = notationIds[notationIds.Count - 1].LinkText;
                        Label sr = new Label();
                        sr.Text = " " + s.Substring(notationIds[notationIds.Count - 1].Index + matchstr.Length);
                        c.Controls.Add(sr);                        
                    }
                }
                else
                {
                    // With no matches, the whole processed string, already escaped and with <br>
                    // tags, is shown in one label.
                    Label l1 = new Label();
                    l1.Text = s;
                    c.Controls.Add(l1);
                    l.Controls.Add(t);
                    this.ContentTemplateContainer.Controls.Add(l);
                    
                }

                // ModifyMode adds a hidden multi-line textbox and an Edit cell; the inline edit
                // extender ties them to the display label l.
                if (ModifyMode)
                {
                    tb.Rows = 8;
                    tb.Width = new Unit("100%");
                    tb.TextMode = TextBoxMode.MultiLine;
                    tb.TabIndex = (short)TextboxTabIndex;
                    tb.Attributes.Add("style", "display:none");
                    tb.ID = "textBoxDetails1";
                    this.ContentTemplateContainer.Controls.Add(tb);
                    
                    HtmlTableCell tc = new HtmlTableCell();
                    HtmlGenericControl div = new HtmlGenericControl("div");
                    div.Attributes.Add("class", "showtagcloudbutton");
                    div.InnerText = "Edit";
                    tc.Controls.Add(div);
                    tc.VAlign = "top";
                    tc.Align  = "right";
                    // The text cell takes 98% of the width, which leaves the Edit cell narrow at
                    // the right edge.
                    c.Width = "98%";
                    r.Cells.Add(tc);

                    InlineEditExtenderForModifyExtender iee = new InlineEditExtenderForModifyExtender(); // create our inline edit extender
                    
                    iee.ID = "iee1";
                    // tb and l are already in the control tree here, so UniqueID and ClientID
                    // include the naming container prefix.
                    iee.TargetControlID = tb.UniqueID;					// target textbox 
                    iee.LabelControlID = l.ClientID;
                    iee.SetTextBoxValue = false;
                    iee.ExtraTargets = ExtraTargets;
                    iee.CommentDiv = CommentDiv;
                    iee.OriginalValue = this.Text;
                    // Takes the inverse of the Escape property, not of the escape argument used
                    // for this particular rebuild.
                    iee.DetailsHTMLCheckboxValue = !Escape;
                    iee.ModifyControlIdValue = ModifyControlIdValue;
                    iee.CancelControlIdValue = CancelControlIdValue;
                    this.ContentTemplateContainer.Controls.Add(iee);
                    
                }
        }
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Child controls are created in code and must be rebuilt on each request; clearing
            // first keeps them from being added twice.
            ContentTemplateContainer.Controls.Clear();
            // Timer holds the pending show and Timer2 the pending hide. Show waits 1000 ms and the
            // hide waits 3000 ms, and Hide clears both timers, so closing a popup also cancels a
            // show that is still pending.
            string jscr = @"<script>

                                var Timer;
                                var Timer2;
                                
                                
                                function MouseOutFunction(comp1) 
                                {
                                    clearTimeout(Timer);    
                                    $find(comp1).hidePopup();                                    
                                }

                                function ShowWithDelay(comp1)
                                {
                                    Timer = setTimeout(function(){Show(comp1);},1000);  
                                }
                                function Show(comp1)
                                {            
                                    $find(comp1).showPopup();        
                                }
                               
                                function HideWithDelay(comp1)
                                {        
                                    Timer2 = setTimeout(function(){Hide(comp1);},3000);  

                                }
                            
                            function Hide(comp1)
                            {
                                $find(comp1).hidePopup();
                                clearTimeout(Timer2);
                                clearTimeout(Timer);
                                
                            }

                           
                            </script>";
            // Registering under this control's type and the "MouseOver" key lets several viewers
            // on one page share a single copy of the script.
            if(!Page.ClientScript.IsClientScriptBlockRegistered("MouseOver"))
            { 
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "MouseOver", jscr); 
            }
            // Rebuilds using the Escape property; UpdateText can rebuild again later in the same
            // request with a different escape flag.
            LoadControls(Escape);
        }
   }
}
