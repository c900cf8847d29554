/*
 * Covers the merge-branch wizard's static helpers and its first page. MapToTarget rewrites an
 * origin path into the target folder, and PageOf places a request type on a wizard page.
 * ExpandTemplate fills a comment template from the list of changes and, when one is given, from a
 * single change. The last test drives the wizard's own buttons on a shown form.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using VaultClientNetLib;
using VaultClientPresentationLib;
using VaultLib;
using Xunit;

namespace VaultClientPresentationLib.Tests
{
	public class MergeBranchWizardTests
	{
		[Fact]
		public void OriginItemsMapIntoTheTargetAndOthersDoNot()
		{
			// The match ignores case and a trailing slash on the origin. The origin itself maps to
			// the target. A path that only begins with the same letters, such as "$/mainline",
			// gives null.
			Assert.Equal("$/dev/src/a.cs", MergeBranchChange.MapToTarget("$/main/", "$/dev", "$/Main/src/a.cs"));
			Assert.Equal("$/dev", MergeBranchChange.MapToTarget("$/main", "$/dev", "$/main"));
			Assert.Null(MergeBranchChange.MapToTarget("$/main", "$/dev", "$/mainline/a.cs"));
			Assert.Equal(MergeBranchChange.PageKind.Renames, MergeBranchChange.PageOf(VaultRequestType.Rename));
			// Pin belongs on no page.
			Assert.Equal(MergeBranchChange.PageKind.None, MergeBranchChange.PageOf(VaultRequestType.Pin));
		}

		[Fact]
		public void CommentTemplateFillsGeneralAndItemFields()
		{
			MergeBranchChange a = new MergeBranchChange();
			a.Version = 12; a.User = "ann"; a.Date = new DateTime(2013, 2, 1); a.OriginPath = "$/main/a.cs";
			a.RequestType = VaultRequestType.CheckIn; a.ItemComment = ""; a.ChangeSetComment = "fix";
			MergeBranchChange b = new MergeBranchChange();
			b.Version = 15; b.User = "bob"; b.Date = new DateTime(2013, 2, 3); b.ItemComment = "item";
			MergeBranchChange c = new MergeBranchChange();
			c.Version = 14; c.User = "cy"; c.Date = new DateTime(2013, 2, 2);
			List<MergeBranchChange> all = new List<MergeBranchChange>(new MergeBranchChange[] { a, b, c });

			// VERSIONS spans the lowest to the highest version, 12 to 15, whatever order the list
			// is in. USERS joins the users with a serial "and". The outer brackets in the template
			// stay as literal text.
			Assert.Equal("$/main>$/dev [12 - 15] ann, bob, and cy",
				FormMergeBranchWizard.ExpandTemplate("[ORIGIN_FOLDER]>[TARGET_FOLDER] [[VERSIONS]] [USERS]", "$/main", "$/dev", all, null));
			// An item without its own comment takes the change set's.
			Assert.Equal("12 $/main/a.cs fix / item",
				FormMergeBranchWizard.ExpandTemplate("[ITEM_VERSION] [ITEM_PATH] [ITEM_OR_CS_COMMENT]", "$/main", "$/dev", all, a)
				+ " / " + FormMergeBranchWizard.ExpandTemplate("[ITEM_OR_CS_COMMENT]", "$/main", "$/dev", all, b));
		}

		[Fact]
		public void NextLeavesTheWelcomePageAndCancelClosesTheWizard()
		{
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init(null, VaultConnection.AccessLevelType.Normal);
			using (FormMergeBranchWizard form = new FormMergeBranchWizard(gci, null))
			{
				form.Show();
				// The wizard is the form's first control. Its buttons are found by their text,
				// with the accelerator ampersand included.
				ActiproSoftware.Wizard.Wizard wizard = (ActiproSoftware.Wizard.Wizard)form.Controls[0];
				Assert.Equal(0, wizard.SelectedIndex);
				WizardButton(wizard, "&Next >").PerformClick();
				Assert.Equal("Specify Origin Folder", wizard.SelectedPage.PageCaption);
				WizardButton(wizard, "Cancel").PerformClick();
				Assert.Equal(DialogResult.Cancel, form.DialogResult);
				Assert.False(form.Visible);
			}
		}

		/// <summary>
		/// Looks only at the wizard's direct children. It throws, with the text as the message,
		/// when no button matches.
		/// </summary>
		static Button WizardButton(Control wizard, string strText)
		{
			foreach (Control c in wizard.Controls)
			{
				if (c is Button && c.Text == strText)
					return (Button)c;
			}
			throw new InvalidOperationException(strText);
		}
	}
}
