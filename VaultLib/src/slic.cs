using System;
using System.Collections;
using System.Text;

namespace vs
{
   /// <summary>
   /// Serial numbers: cleaning, decoding and counting the licences they grant. This build has no
   /// serial-number scheme, so d refuses every serial and no serial adds a licence; the callers
   /// then allow only what they allow without serials.
   /// </summary>
   public class slic
   {
      /// <summary>
      /// Error code of d for a serial that cannot be decoded ("Bad"); -2 would be a void serial.
      /// </summary>
      private const int ERR_BAD_SERIAL = -1;

      /// <summary>
      /// The serial as entered, without spaces, tabs, line breaks and dashes, in upper case, so
      /// that two spellings of one serial compare equal. null gives "".
      /// </summary>
      public static string clean(string strSerial)
      {
         if (strSerial == null)
         {
            return string.Empty;
         }
         StringBuilder sb = new StringBuilder(strSerial.Length);
         foreach (char c in strSerial)
         {
            if (!char.IsWhiteSpace(c) && c != '-')
            {
               sb.Append(char.ToUpperInvariant(c));
            }
         }
         return sb.ToString();
      }

      /// <summary>
      /// Decodes a serial. No serial is accepted: the result is always null with nError set to
      /// the "bad serial" code.
      /// </summary>
      public static ssd d(string strSerial, ref int nError)
      {
         nError = ERR_BAD_SERIAL;
         return null;
      }

      /// <summary>
      /// Number of licences that the serials grant for product type nProduct at version
      /// nVersion or later; expired serials count nothing. dtExpires is set to the earliest expiry
      /// among the counted serials that expire, and is left alone when none does.
      /// </summary>
      public static int c(IList listSerials, int nProduct, int nVersion, ref DateTime dtExpires)
      {
         int nCount = 0;
         if (listSerials == null)
         {
            return nCount;
         }
         DateTime dtBase = new DateTime(2004, 1, 1);
         bool bExpiryFound = false;
         foreach (object o in listSerials)
         {
            int nError = 0;
            ssd lic = d(clean(o as string), ref nError);
            if (lic == null || lic.t != nProduct || lic.v < nVersion)
            {
               continue;
            }
            if (lic.e != 0)
            {
               DateTime dtSerialExpires = dtBase.AddDays(lic.e);
               if (dtSerialExpires < DateTime.Today)
               {
                  continue;
               }
               if (!bExpiryFound || dtSerialExpires < dtExpires)
               {
                  dtExpires = dtSerialExpires;
                  bExpiryFound = true;
               }
            }
            nCount += lic.n;
         }
         return nCount;
      }

      /// <summary>
      /// c without the expiry date.
      /// </summary>
      public static int c(IList listSerials, int nProduct, int nVersion)
      {
         DateTime dtExpires = DateTime.MaxValue;
         return c(listSerials, nProduct, nVersion, ref dtExpires);
      }
   }
}
