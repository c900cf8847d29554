/*
 * Builds one readable sentence describing a history query, appending localized phrases from the
 * HistoryExplorerStrings resources to a StringBuilder. Clauses always follow the same order: the
 * kind of change, the actions in parentheses, the target, who made the changes, the label or date
 * window, name and comment filters, then the sort order. Each list (actions, users, name patterns,
 * sorts) gives every item a leading separator, then strips the first one. Favorites take their
 * folder flag from the caller, trim the opening phrase and omit the target, while other queries
 * take the folder flag from the request.
 */
using System;
using System.Resources;
using System.Text;
using System.Reflection;

using VaultLib;

namespace VaultClientPresentationLib
{
    [Serializable]
    public class HistoryQueryProseBuilder
    {
		/// <summary>
		/// Passes false for bIsFolder, which is only read when bIsFavorite is true.
		/// </summary>
		public static string MakeProse(VaultHistoryQueryRequest hqr, bool bIsFavorite)
		{
			return MakeProse(hqr, bIsFavorite, false);
		}

        /// <summary>
        /// All state is local to the call, so calls do not affect each other.
        /// </summary>
        public static string MakeProse(VaultHistoryQueryRequest hqr, bool bIsFavorite, bool bIsFolder)
        {

            StringBuilder sbProse = new StringBuilder();
            // A new ResourceManager is made on each call, and every phrase below, including
            // separators and parentheses, is looked up through it, so the text follows the current
            // UI culture.
            System.Resources.ResourceManager resmgr = new System.Resources.ResourceManager("VaultClientPresentationLib.Resources.HistoryExplorerStrings", Assembly.GetExecutingAssembly());

            // Separator prefixes every clause and list item, and the list code strips it by its
            // length, so those removal counts depend on this exact string.
            string sSeparator = resmgr.GetString("Separator");

            // For favorites the recursive/non-recursive choice depends on bIsFolder rather than
            // hqr.IsFolder, and the phrase is trimmed.
            if (bIsFavorite)
            {
				if ( bIsFolder )
				{
					if ( hqr.Recursive )
						sbProse.Append(resmgr.GetString("RecursiveChanges").Trim());
					else
						sbProse.Append(resmgr.GetString("NonRecursiveChanges").Trim());

				}
				else
				{
					sbProse.Append(resmgr.GetString("Changes").Trim());
				}

                
            }
            else if ( hqr.IsFolder )
            {
                // Non-favorite phrases are appended untrimmed, so any spacing in the resource text
                // is kept.
                if (hqr.Recursive)
                    sbProse.Append(resmgr.GetString("RecursiveChanges"));
                else
                    sbProse.Append(resmgr.GetString("NonRecursiveChanges"));
            }
            else
            {
                sbProse.Append(resmgr.GetString("Changes"));
                
            }

            // Now add all the actions
            if (hqr.Actions != null && hqr.Actions.Length > 0)
            {
                int iNumActions = 0;
                StringBuilder sbActions = new StringBuilder();

				// Each value is cast to a working-folder event; values matching no case add no
				// text and are not counted in iNumActions.
				foreach (long l in hqr.Actions)
				{
					switch ((VltProtocols.VaultWorkingFolderEvent) l)
					{
						case VltProtocols.VaultWorkingFolderEvent.wfeAdd:
							sbActions.AppendFormat("{0} {1}", sSeparator, resmgr.GetString("Add"));
							iNumActions++;
							break;

						case VltProtocols.VaultWorkingFolderEvent.wfeBranchFile:
							sbActions.AppendFormat("{0} {1}", sSeparator, resmgr.GetString("Branch"));
							iNumActions++;
							break;

                        case VltProtocols.VaultWorkingFolderEvent.wfeCheckIn:
							sbActions.AppendFormat("{0} {1}", sSeparator, resmgr.GetString("CheckIn"));
							iNumActions++;
							break;

						case VltProtocols.VaultWorkingFolderEvent.wfeDelete:
							sbActions.AppendFormat("{0} {1}", sSeparator, resmgr.GetString("Delete"));
							iNumActions++;
							break;

						case VltProtocols.VaultWorkingFolderEvent.wfeMove:
							sbActions.AppendFormat("{0} {1}", sSeparator, resmgr.GetString("Move"));
							iNumActions++;
							break;

                        case VltProtocols.VaultWorkingFolderEvent.wfeObliterate:
							sbActions.AppendFormat("{0} {1}", sSeparator, resmgr.GetString("Obliterate"));
							iNumActions++;
							break;

                        case VltProtocols.VaultWorkingFolderEvent.wfePinUnpin:
							sbActions.AppendFormat("{0} {1}", sSeparator, resmgr.GetString("PinUnPin"));
							iNumActions++;
							break;

                        case VltProtocols.VaultWorkingFolderEvent.wfePropertyChange:
                            sbActions.AppendFormat("{0} {1}", sSeparator, resmgr.GetString("PropertyChanged"));
                            iNumActions++;
                            break;

						case VltProtocols.VaultWorkingFolderEvent.wfeRename:
							sbActions.AppendFormat("{0} {1}", sSeparator, resmgr.GetString("Rename"));
							iNumActions++;
							break;

                        case VltProtocols.VaultWorkingFolderEvent.wfeShareFile:
							sbActions.AppendFormat("{0} {1}", sSeparator, resmgr.GetString("Share"));
							iNumActions++;
							break;

						case VltProtocols.VaultWorkingFolderEvent.wfeUndelete:
							sbActions.AppendFormat("{0} {1}", sSeparator, resmgr.GetString("Undelete"));
							iNumActions++;
							break;

						case VltProtocols.VaultWorkingFolderEvent.wfeLabel:
							sbActions.AppendFormat("{0} {1}", sSeparator, resmgr.GetString("Label"));
							iNumActions++;
							break;

                        case VltProtocols.VaultWorkingFolderEvent.wfeRollback:
							sbActions.AppendFormat("{0} {1}", sSeparator, resmgr.GetString("Rollback"));
							iNumActions++;
							break;
					}
				}

                // Thirteen event kinds are recognized, so a request selecting all of them (13 or
                // more counted) gets no parenthetical at all; if none were recognized, ActionNone
                // is shown instead.
                if (iNumActions < 13)
                    if (sbActions.Length > 2)
                    {
                        // Drops the first separator and its space, so the list reads "Add<sep>
                        // Delete" rather than starting with a separator.
                        sbActions = sbActions.Remove(0, sSeparator.Length+1);
                        sbProse.AppendFormat("{0}{1}{2} ", 
                            resmgr.GetString("OpenParen"), 
                            sbActions.ToString(), 
                            resmgr.GetString("CloseParen"));
                    }
                    else
                    {
                        sbProse.AppendFormat("{0}{1}{2} ", 
                            resmgr.GetString("OpenParen"), 
                            resmgr.GetString("ActionNone"), 
                            resmgr.GetString("CloseParen"));
					}
            }
            

            // Now for the target
            if (!bIsFavorite)
            {
                // Only non-favorites name the target (hqr.TopName); folders also get the
                // AndContents phrase.
                sbProse.Append(resmgr.GetString("To") + " ");
                sbProse.Append(hqr.TopName);

            
                if ( !bIsFavorite && hqr.IsFolder )
                {
                    sbProse.AppendFormat(" {0}", resmgr.GetString("AndContents"));
                }
            }

            // MadeBy is appended for every query, followed by Anyone or the user list.
            sbProse.AppendFormat("{0} {1} ", sSeparator, resmgr.GetString("MadeBy"));

            // Now for the filter involved
            if (hqr.Users == null || hqr.Users.Length == 0)
            {
                sbProse.Append(resmgr.GetString("Anyone"));
            }
            else
            {
                // Logins are joined with the separator, then the last separator is replaced by the
                // Or phrase.
                StringBuilder sbUsers = new StringBuilder();

                foreach (VaultLib.VaultUser user in hqr.Users)
                {
                    sbUsers.AppendFormat("{0} {1}", sSeparator, user.Login);
                }

                if (sbUsers.Length > 2)
                {
                    string sTmp = sbUsers.Remove(0, sSeparator.Length+1).ToString();
                    // If Separator were "," and the logins were a, b and c, sTmp is "a, b, c"; the
                    // prefix before the last "," is "a, b" and Substring(iPos+1) is " c", giving
                    // "a, b or c". Only one character after iPos is skipped.
                    int iPos = sTmp.LastIndexOf(sSeparator);

                    if (iPos >= 0)
                    {
                        sbProse.AppendFormat("{0} {1}{2}",
                            sTmp.Substring(0, iPos),
                            resmgr.GetString("Or"),
                            sTmp.Substring(iPos+1));
                    }
                    else
                    {
                        // A single user leaves no separator after stripping, so the login is
                        // printed alone.
                        sbProse.Append(sTmp);
                    }
                }
            }
            
            // Timespan restrictions
            switch (hqr.LabelFilterType)
            {
                // Dates are described only when no label filter is set; a label filter replaces
                // the date clause, and unlisted values add nothing.
                case VaultEnums.HQRLabelFilters.NONE:
                    switch (hqr.DateFilterType)
                    {
                        case VaultEnums.HQRDateRestrictions.AnyTime:
                            sbProse.AppendFormat("{0} {1}", sSeparator, resmgr.GetString("AtAnyTime"));
                            break;
                        // Before prints BeginDate minus 30 ms in short-date form ("d"), so a
                        // boundary at exactly midnight is shown as the previous day.
                        case VaultEnums.HQRDateRestrictions.Before:
                            sbProse.AppendFormat("{0} {1} {2}",
                                sSeparator, resmgr.GetString("Before"), hqr.BeginDate.Subtract(new TimeSpan(0, 0, 0, 0, 30)).ToString("d"));
                            break;
                        case VaultEnums.HQRDateRestrictions.After:
                            // After prints EndDate, unadjusted.
                            sbProse.AppendFormat("{0} {1} {2}", sSeparator, resmgr.GetString("After"), hqr.EndDate.ToString("d"));
                            break;
                        // BeginDate is printed as is, but EndDate is reduced by 30 ms, so an end
                        // at midnight prints as the day before it.
                        case VaultEnums.HQRDateRestrictions.Between:
                            sbProse.AppendFormat("{0} {1} {2} {3} {4}", 
                                sSeparator, 
                                resmgr.GetString("Between"),
                                hqr.BeginDate.ToString("d"), 
                                resmgr.GetString("And"),
                                hqr.EndDate.Subtract(new TimeSpan(0, 0, 0, 0, 30)).ToString("d"));
                            break;
                        // IncludePastDays is printed as a number between the InThePast and Days
                        // phrases.
                        case VaultEnums.HQRDateRestrictions.InThePast:
							sbProse.AppendFormat("{0} {1} {2} {3}",
								sSeparator,
								resmgr.GetString("InThePast"),
								hqr.IncludePastDays,
								resmgr.GetString("Days"));
                            break;
                    }
                	break;
                // SINCE names only the end label and BEFORE only the begin label, while FROM names
                // both.
                case VaultEnums.HQRLabelFilters.SINCE:
                    sbProse.AppendFormat("{0} {1} {2}",
                        sSeparator, resmgr.GetString("sinceLabel"), hqr.LabelEndName);
                    break;
                case VaultEnums.HQRLabelFilters.BEFORE:
                    sbProse.AppendFormat("{0} {1} {2}",
                        sSeparator, resmgr.GetString("beforeLabel"), hqr.LabelBeginName);
                    break;
                case VaultEnums.HQRLabelFilters.FROM:
                    sbProse.AppendFormat("{0} {1} {2} {3} {4}",
                        sSeparator, resmgr.GetString("fromLabel"), hqr.LabelBeginName,
                        resmgr.GetString("toLabel"), hqr.LabelEndName);
                    break;
            }

            // Substring filter
            if (hqr.IsFolder)
            {
                // Name patterns are described only for folder queries; a null or empty list, or
                // the ANY restriction, reads as IncAnyName.
                if (hqr.Substrings == null || hqr.Substrings.Length == 0 || hqr.SubstringType == VaultEnums.FilterRestrictions.ANY)
                {
                    sbProse.AppendFormat("{0} {1}", sSeparator, resmgr.GetString("IncAnyName"));
                }
                else
                {
                    StringBuilder sbSubstring = new StringBuilder();

                    foreach (string sPattern in hqr.Substrings)
                    {
                        sbSubstring.AppendFormat("{0} {1}", sSeparator, sPattern);
                    }

                    // The list is non-empty in this branch, so a leading separator and space are
                    // always there to remove.
                    sbSubstring = sbSubstring.Remove(0, sSeparator.Length + 1);
                    // INCONTAIN quotes the patterns and adds Files; any other non-ANY restriction
                    // uses IncOnlyName.
                    if (hqr.SubstringType == VaultEnums.FilterRestrictions.INCONTAIN)
                    {
                        // Include files with the text in their name
                        sbProse.AppendFormat("{0} {1} '{2}' {3}", sSeparator, resmgr.GetString("Including"), sbSubstring.ToString(), resmgr.GetString("Files"));
                    }
                    else
                    {
                        // Include any items with their name beginning
                        sbProse.AppendFormat("{0} {1} '{2}'", sSeparator, resmgr.GetString("IncOnlyName"), sbSubstring.ToString());
                    }
                }
            }

            //Comment restrictions
            switch (hqr.CommentFilter)
            {
                // A CommentFilter of 1 prints AnyComment and INCONTAIN quotes CommentSubstring;
                // any other value adds no comment clause.
                case 1:
                    sbProse.AppendFormat("{0} {1}", sSeparator, resmgr.GetString("AnyComment"));
                    break;
                case VaultEnums.FilterRestrictions.INCONTAIN:
                    sbProse.AppendFormat("{0} {1} '{2}'", sSeparator, resmgr.GetString("FilterComment"), hqr.CommentSubstring);
                    break;
            }
            
            // Now for the sorting
            sbProse.AppendFormat("{0} {1} ", sSeparator, resmgr.GetString("SortedBy"));

            // SortedBy has already been appended; when Sorts is null or empty nothing follows it,
            // not even NoSorts.
            if (hqr.Sorts != null && hqr.Sorts.Length > 0)
            {
                StringBuilder sbSorts = new StringBuilder();

                foreach (long lSort in hqr.Sorts)
                {
                    bool bAdded = false;
                    // EVENTMASK selects the sort field while the DESCENDING bit, tested below,
                    // selects the direction; an unrecognized field adds nothing and gets no
                    // direction word.
                    switch ((VltProtocols.VaultHistoryQuerySortEvent) (lSort & (uint) VaultEnums.ValueRestrictions.EVENTMASK))
                    {
                        case VltProtocols.VaultHistoryQuerySortEvent.hqsNameAscending:
                            sbSorts.AppendFormat("{0} {1} {2}", sSeparator, resmgr.GetString("ThenBy"), resmgr.GetString("SortName"));
                            bAdded = true;
                            break;
                        case VltProtocols.VaultHistoryQuerySortEvent.hqsUserAscending:
                            sbSorts.AppendFormat("{0} {1} {2}", sSeparator, resmgr.GetString("ThenBy"), resmgr.GetString("SortUser"));
                            bAdded = true;
                            break;
                        case VltProtocols.VaultHistoryQuerySortEvent.hqsDateAscending:
                            sbSorts.AppendFormat("{0} {1} {2}", sSeparator, resmgr.GetString("ThenBy"), resmgr.GetString("SortDate"));
                            bAdded = true;
                            break;
                        case VltProtocols.VaultHistoryQuerySortEvent.hqsVersionAscending:
                            sbSorts.AppendFormat("{0} {1} {2}", sSeparator, resmgr.GetString("ThenBy"), resmgr.GetString("SortVersion"));
                            bAdded = true;
                            break;
                        case VltProtocols.VaultHistoryQuerySortEvent.hqsActionAscending:
                            sbSorts.AppendFormat("{0} {1} {2}", sSeparator, resmgr.GetString("ThenBy"), resmgr.GetString("SortAction"));
                            bAdded = true;
                            break;
                        case VltProtocols.VaultHistoryQuerySortEvent.hqsCommentAscending:
                            sbSorts.AppendFormat("{0} {1} {2}", sSeparator, resmgr.GetString("ThenBy"), resmgr.GetString("SortComment"));
                            bAdded = true;
                            break;
                    }

                    // Add the ascending or descending word to the list.
                    if (bAdded)
                    {
                        if ( (lSort & (uint) VaultEnums.ValueRestrictions.DESCENDING) == (uint) VaultEnums.ValueRestrictions.DESCENDING )
                        {
                            // Add descending
                            sbSorts.AppendFormat(" {0}", resmgr.GetString("Descending"));
                        }
                        else
                        {
                            // Add ascending
                            sbSorts.AppendFormat(" {0}", resmgr.GetString("Ascending"));
                        }
                    }

                }

                // Strips the first entry's separator, ThenBy and two spaces, so "<sep> ThenBy Name
                // Ascending<sep> ThenBy Date Descending" becomes "Name Ascending<sep> ThenBy Date
                // Descending"; NoSorts appears only when no sort value was recognized.
                if (sbSorts.Length > 0)
                    sbSorts = sbSorts.Remove(0, sSeparator.Length + resmgr.GetString("ThenBy").Length + 2);
                else
                    sbSorts.Append(resmgr.GetString("NoSorts"));

                sbProse.Append(sbSorts);
            }
            // Nothing is trimmed, so the text ends with whatever the last clause appended,
            // possibly a trailing space.
            return sbProse.ToString();
        }
    }
}
