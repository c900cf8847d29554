// Stands in for the VCDiff library: the default instruction code table of RFC 3284 section 5.6.
using System;
using System.Collections.Generic;

namespace VCDiff.Includes
{
	/// <summary>
	/// The 256 entries of the default code table. Each entry holds up to two instructions
	/// (type, size, mode); a size of 0 means the size follows in the instruction section.
	/// </summary>
	internal sealed class CodeTable
	{
		/// <summary>No instruction.</summary>
		public const byte NOOP = 0;
		/// <summary>Append the following data bytes.</summary>
		public const byte ADD = 1;
		/// <summary>Repeat one data byte.</summary>
		public const byte RUN = 2;
		/// <summary>Copy from the source segment or the target window.</summary>
		public const byte COPY = 3;

		/// <summary>Number of near-cache slots of the default table.</summary>
		public const int NearSize = 4;
		/// <summary>Number of same-cache blocks (of 256) of the default table.</summary>
		public const int SameSize = 3;

		/// <summary>The shared default table.</summary>
		public static readonly CodeTable Default = new CodeTable();

		public readonly byte[] Type1 = new byte[256];
		public readonly byte[] Size1 = new byte[256];
		public readonly byte[] Mode1 = new byte[256];
		public readonly byte[] Type2 = new byte[256];
		public readonly byte[] Size2 = new byte[256];
		public readonly byte[] Mode2 = new byte[256];

		// opcode of each single instruction / instruction pair with fixed sizes, keyed by Key()
		private readonly Dictionary<int, int> _dictSingle = new Dictionary<int, int>();
		private readonly Dictionary<long, int> _dictPair = new Dictionary<long, int>();

		private CodeTable()
		{
			int nOp = 0;
			Set(nOp++, RUN, 0, 0, NOOP, 0, 0);
			for (int nSize = 0; nSize <= 17; nSize++)
				Set(nOp++, ADD, nSize, 0, NOOP, 0, 0);
			for (int nMode = 0; nMode < 2 + NearSize + SameSize; nMode++)
			{
				Set(nOp++, COPY, 0, nMode, NOOP, 0, 0);
				for (int nSize = 4; nSize <= 18; nSize++)
					Set(nOp++, COPY, nSize, nMode, NOOP, 0, 0);
			}
			for (int nMode = 0; nMode < 2 + NearSize; nMode++)
				for (int nAdd = 1; nAdd <= 4; nAdd++)
					for (int nCopy = 4; nCopy <= 6; nCopy++)
						Set(nOp++, ADD, nAdd, 0, COPY, nCopy, nMode);
			for (int nMode = 2 + NearSize; nMode < 2 + NearSize + SameSize; nMode++)
				for (int nAdd = 1; nAdd <= 4; nAdd++)
					Set(nOp++, ADD, nAdd, 0, COPY, 4, nMode);
			for (int nMode = 0; nMode < 2 + NearSize + SameSize; nMode++)
				Set(nOp++, COPY, 4, nMode, ADD, 1, 0);

			for (int i = 255; i >= 0; i--)
			{
				if (Type2[i] == NOOP)
					_dictSingle[Key(Type1[i], Size1[i], Mode1[i])] = i;
				else
					_dictPair[((long)Key(Type1[i], Size1[i], Mode1[i]) << 32) | (uint)Key(Type2[i], Size2[i], Mode2[i])] = i;
			}
		}

		private void Set(int nOp, byte nType1, int nSize1, int nMode1, byte nType2, int nSize2, int nMode2)
		{
			Type1[nOp] = nType1;
			Size1[nOp] = (byte)nSize1;
			Mode1[nOp] = (byte)nMode1;
			Type2[nOp] = nType2;
			Size2[nOp] = (byte)nSize2;
			Mode2[nOp] = (byte)nMode2;
		}

		private static int Key(int nType, int nSize, int nMode)
		{
			return (nType << 16) | (nSize << 8) | nMode;
		}

		/// <summary>
		/// The opcode for one instruction. bSizeInline tells whether the size is part of the opcode
		/// (otherwise it must follow in the instruction section).
		/// </summary>
		public int Single(byte nType, int nSize, int nMode, out bool bSizeInline)
		{
			int nOp;
			if (nSize <= 255 && _dictSingle.TryGetValue(Key(nType, nSize, nMode), out nOp))
			{
				bSizeInline = true;
				return nOp;
			}
			bSizeInline = false;
			return _dictSingle[Key(nType, 0, nMode)];
		}

		/// <summary>
		/// The opcode holding both instructions with their sizes, or -1 if the table has none.
		/// </summary>
		public int Pair(byte nType1, int nSize1, int nMode1, byte nType2, int nSize2, int nMode2)
		{
			int nOp;
			if (nSize1 > 255 || nSize2 > 255)
				return -1;
			long nKey = ((long)Key(nType1, nSize1, nMode1) << 32) | (uint)Key(nType2, nSize2, nMode2);
			return _dictPair.TryGetValue(nKey, out nOp) ? nOp : -1;
		}
	}
}
