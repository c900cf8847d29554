/*
 * Orders ListViewItems by the text of one subitem column, interpreted through a per-column
 * SortType that defaults to Text. Descending order comes from swapping the two texts before
 * comparing. Any exception, such as an unparsable value or a missing subitem, makes the pair
 * compare equal rather than stopping the sort.
 */
using System;
using System.Windows.Forms;
using System.Collections;

namespace VaultClientUILib
{
   public class SortedListViewComparer : IComparer
   {
      protected SortOrder _sortOrder = SortOrder.Ascending;
      protected int _sortColumn;
      /// <summary>
      /// Maps a boxed column index to its SortType; a column without an entry compares as Text.
      /// </summary>
      protected Hashtable _sortTypes = new Hashtable();

      protected CaseInsensitiveComparer _caseInsensitiveComparer = new CaseInsensitiveComparer();

      /// <summary>
      /// A later call for the same column replaces the earlier type.
      /// </summary>
      public void SetSortType(int column, SortedListView.SortType type)
      {
         _sortTypes[column] = type;
      }


      public virtual int Compare(Object x, Object y)
      {
         int r;


         try
         {
            // A negative column makes every pair compare equal.
            if (_sortColumn < 0)
            {
               return 0;
            }

            string tx = ((ListViewItem)x).SubItems[_sortColumn].Text;
            string ty = ((ListViewItem)y).SubItems[_sortColumn].Text;

            // Swapping here reverses each case below, including where empty cells fall: first when
            // ascending, last when descending.
            if (_sortOrder == SortOrder.Descending)
            {
               string temp = tx;
               tx = ty;
               ty = temp;
            }
            SortedListView.SortType t = SortedListView.SortType.Text;
            if (_sortTypes.Contains(_sortColumn))
            {
               t = (SortedListView.SortType)_sortTypes[_sortColumn];
            }
 

            switch (t)
            {
               case SortedListView.SortType.Text:
                  r = _caseInsensitiveComparer.Compare(tx, ty);
                  break;
               case SortedListView.SortType.Numeric:
               {
                  // Empty cells count as 0. "12" against "9" gives a positive result, where the
                  // text comparison would put "12" first.
                  if (tx == string.Empty) tx = "0";
                  if (ty == string.Empty) ty ="0";
                  r = long.Parse(tx).CompareTo(long.Parse(ty));
                  break;
               }
               case SortedListView.SortType.Date:
               case SortedListView.SortType.DateTimeString:
               {
                  // Empty cells become DateTime.MinValue, so they sort before every date;
                  // DateTime.Parse uses the current culture.
                  DateTime dtX;
                  if (tx == string.Empty)
                     dtX = DateTime.MinValue;
                  else
                     dtX = DateTime.Parse(tx); 
                 
                  DateTime dtY;
                  if (ty == string.Empty)
                     dtY = DateTime.MinValue;
                  else
                     dtY = DateTime.Parse(ty);

                  r = dtX.CompareTo(dtY);
                  break;
               }
               case SortedListView.SortType.FileSize:
               case SortedListView.SortType.Bytes:
               {
                  long lx = VaultLib.Misc.GetSizeFromPretty(tx);
                  long ly = VaultLib.Misc.GetSizeFromPretty(ty);

                  // Empty text sorts before any non-empty text, whatever the parsed sizes; two
                  // empty cells are equal.
                  if (tx == ""){
                     r = (ty == "") ? 0 : -1;
                  }
                  else if (ty == ""){
                     r = 1;
                  }
                  else
                  {
                     r = lx.CompareTo(ly);
                  }
                  break;
               }
               case SortedListView.SortType.Details:
               {
                  // Details sort will return numbered like file size or by using 
                  // If no numbered, it will fall back and use string comparer
                  long lx = VaultLib.Misc.GetSizeFromPretty(tx);
                  long ly = VaultLib.Misc.GetSizeFromPretty(ty);
                  if (lx == 0 || ly == 0)   // one of the items is not a file size - they both use the same format
                  {
                     r = _caseInsensitiveComparer.Compare(tx, ty);
                  }
                  else if (tx == ""){
                     r = -1;
                  }
                  else if (ty == ""){
                     r = 1;
                  }
                  else
                  {
                     r = lx.CompareTo(ly);
                  }

                  break;
               }
               case SortedListView.SortType.UseItemComparison:
               {
                  // The items' tags compare themselves when they are comparable objects of one
                  // type; otherwise the cell texts are compared.
                  object ox = ((ListViewItem)x).Tag;
                  object oy = ((ListViewItem)y).Tag;
                  // The tags are swapped again because the earlier swap covered only the texts.
                  // With different tag types, a null tag, or a tag that isn't IComparable, the
                  // already swapped texts are compared instead.
                  if (_sortOrder == SortOrder.Descending)
                  {
                     object temp = ox;
                     ox = oy;
                     oy = temp;
                  }
                  if (ox is IComparable && oy != null && ox.GetType() == oy.GetType())
                  {
                     r = ((IComparable)ox).CompareTo(oy);
                  }
                  else
                  {
                     r = _caseInsensitiveComparer.Compare(tx, ty);
                  }
                  break;
               }
               // Reached only by a SortType value outside the named members.
               default:
               {
                  return 0;
               }
            }
            return r;
         }
         catch
         {
            return 0;
         }
      }
 

      public int SortColumn
      {
         set { _sortColumn = value; }
         get { return _sortColumn; }
      }

      public SortOrder Order
      {
         set {_sortOrder = value;}
         get {return _sortOrder;}
      }
   }
}
