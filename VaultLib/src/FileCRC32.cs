using System.IO;

namespace VaultLib
{
   /// <summary>
   /// The CRC-32 (IEEE 802.3, the one zip uses) of a file's content, as the server keeps it
   /// for each file version.
   /// </summary>
   public class FileCRC32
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
      /// The CRC-32 of the file at strPath.
      /// </summary>
      public uint GetCRC(string strPath)
      {
         using (FileStream fs = new FileStream(strPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
         {
            return GetCRC(fs);
         }
      }

      /// <summary>
      /// The CRC-32 of what is left in the stream.
      /// </summary>
      public uint GetCRC(Stream s)
      {
         uint crc = 0xFFFFFFFFu;
         byte[] buf = new byte[64 * 1024];
         int nRead;
         while ((nRead = s.Read(buf, 0, buf.Length)) > 0)
         {
            crc = Update(crc, buf, nRead);
         }
         return crc ^ 0xFFFFFFFFu;
      }

      /// <summary>
      /// Runs the first nCount bytes of buf through a CRC kept open: start with 0xFFFFFFFF and
      /// XOR the end result with 0xFFFFFFFF.
      /// </summary>
      public static uint Update(uint crc, byte[] buf, int nCount)
      {
         for (int i = 0; i < nCount; i++)
         {
            crc = _table[(crc ^ buf[i]) & 0xFF] ^ (crc >> 8);
         }
         return crc;
      }
   }
}
