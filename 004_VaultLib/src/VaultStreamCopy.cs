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
   }
}
