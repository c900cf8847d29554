using System;
using System.IO;

namespace VaultLib
{
   /// <summary>
   /// Copies the rest of one stream into another through a buffer of a chosen size.
   /// </summary>
   public sealed class VaultStreamCopy
   {
      private VaultStreamCopy() {}

      /// <summary>
      /// Reads sSource from its current position to its end and writes everything to sDest,
      /// nBufferSize bytes at a time. Returns the number of bytes copied.
      /// </summary>
      public static long CopyStream(Stream sSource, Stream sDest, int nBufferSize)
      {
         if (sSource == null)
         {
            throw new ArgumentNullException("sSource");
         }
         if (sDest == null)
         {
            throw new ArgumentNullException("sDest");
         }
         byte[] buf = new byte[(nBufferSize > 0) ? nBufferSize : 4096];
         long nTotal = 0;
         int nRead;
         while ((nRead = sSource.Read(buf, 0, buf.Length)) > 0)
         {
            sDest.Write(buf, 0, nRead);
            nTotal += nRead;
         }
         return nTotal;
      }

      /// <summary>
      /// As CopyStream, and runs every byte copied through crc (between its Begin and End, which
      /// the caller makes), so nCRC follows the data sent.
      /// </summary>
      public static long CopyStream(Stream sSource, Stream sDest, int nBufferSize, RunningCRC32 crc, ref uint nCRC)
      {
         if (sSource == null)
         {
            throw new ArgumentNullException("sSource");
         }
         if (sDest == null)
         {
            throw new ArgumentNullException("sDest");
         }
         byte[] buf = new byte[(nBufferSize > 0) ? nBufferSize : 4096];
         long nTotal = 0;
         int nRead;
         while ((nRead = sSource.Read(buf, 0, buf.Length)) > 0)
         {
            sDest.Write(buf, 0, nRead);
            if (crc != null)
            {
               crc.Compute(buf, 0, (ulong)nRead, ref nCRC);
            }
            nTotal += nRead;
         }
         return nTotal;
      }
   }
}
