using System;

namespace VaultLib
{
   /// <summary>
   /// A CRC-32 (the one FileCRC32 computes) kept up to date over data that arrives in pieces:
   /// Begin starts it, Compute adds each piece, End gives the final value.
   /// </summary>
   public class RunningCRC32
   {
      private static readonly uint[] _table = MakeTable();

      private static uint[] MakeTable()
      {
         uint[] table = new uint[256];
         for (uint n = 0; n < 256; n++)
         {
            uint c = n;
            for (int k = 0; k < 8; k++)
            {
               c = ((c & 1) != 0) ? (0xEDB88320u ^ (c >> 1)) : (c >> 1);
            }
            table[n] = c;
         }
         return table;
      }

      /// <summary>
      /// Starts a CRC in nCRC.
      /// </summary>
      public void Begin(ref uint nCRC)
      {
         nCRC = 0xFFFFFFFFu;
      }

      /// <summary>
      /// Adds nLen bytes of buf from nOffset to the running CRC in nCRC.
      /// </summary>
      public void Compute(byte[] buf, int nOffset, ulong nLen, ref uint nCRC)
      {
         uint crc = nCRC;
         long nEnd = nOffset + (long)nLen;
         for (long i = nOffset; i < nEnd; i++)
         {
            crc = _table[(crc ^ buf[i]) & 0xFF] ^ (crc >> 8);
         }
         nCRC = crc;
      }

      /// <summary>
      /// Turns the running CRC in nCRC into the final CRC-32.
      /// </summary>
      public void End(ref uint nCRC)
      {
         nCRC ^= 0xFFFFFFFFu;
      }
   }
}
