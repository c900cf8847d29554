using System;
using System.IO;
using System.Text;

namespace VaultLib
{
   /// <summary>
   /// The header written before each piece of a download stream that holds several pieces (e.g.
   /// the full file and the deltas of a delta chain): the piece's length, the download's file
   /// token and two numbers (the piece's index and kind, or its stream and storage type).
   /// Layout, little-endian: length (8 bytes), token length in bytes (4), token (UTF-8), first
   /// number (8), second number (8).
   /// </summary>
   public class VaultStreamHeader
   {
      /// <summary>The piece's length in bytes.</summary>
      public long Length;
      /// <summary>The download's file token.</summary>
      public string FileToken;
      /// <summary>The piece's index (or stream type).</summary>
      public long Index;
      /// <summary>The piece's kind (or storage type).</summary>
      public long Kind;

      /// <summary>
      /// A header for a piece of nLength bytes.
      /// </summary>
      public VaultStreamHeader(long nLength, string strFileToken, long nIndex, long nKind)
      {
         Length = nLength;
         FileToken = strFileToken;
         Index = nIndex;
         Kind = nKind;
      }

      /// <summary>
      /// Writes the header to s.
      /// </summary>
      /// <summary>
      /// Reads a header written by WriteToStream; null when the stream ends before the header
      /// starts.
      /// </summary>
      public static VaultStreamHeader ReadFromStream(Stream s)
      {
         byte[] first = new byte[8];
         int nRead = 0;
         while (nRead < first.Length)
         {
            int n = s.Read(first, nRead, first.Length - nRead);
            if (n <= 0)
            {
               if (nRead == 0)
               {
                  return null;
               }
               throw new EndOfStreamException("The stream ended inside a stream header.");
            }
            nRead += n;
         }
         BinaryReader br = new BinaryReader(s);
         long nLength = BitConverter.ToInt64(first, 0);
         string strToken = Encoding.UTF8.GetString(br.ReadBytes(br.ReadInt32()));
         long nIndex = br.ReadInt64();
         long nKind = br.ReadInt64();
         return new VaultStreamHeader(nLength, strToken, nIndex, nKind);
      }

      public void WriteToStream(Stream s)
      {
         byte[] token = Encoding.UTF8.GetBytes(FileToken ?? string.Empty);
         BinaryWriter bw = new BinaryWriter(s);
         bw.Write(Length);
         bw.Write(token.Length);
         bw.Write(token);
         bw.Write(Index);
         bw.Write(Kind);
         bw.Flush();
      }
   }
}
