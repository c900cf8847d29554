using System;
using System.Collections;
using VaultLib;
using VaultServiceSQL;

namespace VaultServiceAPILib
{
    public partial class VaultServiceAPI
    {
        /// <summary>
        /// The line history (as Blame gives it from the first version to nVersion) of the lines
        /// nStartLine to nEndLine (inclusive, 0-based like VaultBlameNode.FirstLine) of version
        /// nVersion of the file at strPath: the runs of Blame cut to that range, in line order.
        /// </summary>
        public static int BlameRegion(int nUserID, int nRepID, string strPath, long nVersion, int nStartLine, int nEndLine, ref VaultBlameRegionResponse response)
        {
            long nStartVersion = 1;
            long nEndVersion = nVersion;
            ArrayList alBlame = new ArrayList();
            int ret = Blame(nRepID, nUserID, strPath, ref nStartVersion, ref nEndVersion, ref alBlame);
            if (ret != VaultError.Success)
                return ret;

            ArrayList alNodes = new ArrayList();
            foreach (VaultBlameNode node in alBlame)
            {
                int nFirst = Math.Max(node.FirstLine, nStartLine);
                int nLast = Math.Min(node.FirstLine + node.CountLines - 1, nEndLine);
                if (nFirst > nLast)
                    continue;
                VaultBlameNode part = new VaultBlameNode();
                part.FirstLine = nFirst;
                part.CountLines = nLast - nFirst + 1;
                part.OriginatingVersion = node.OriginatingVersion;
                part.UserName = node.UserName;
                alNodes.Add(part);
            }
            response = new VaultBlameRegionResponse();
            response.Nodes = (VaultBlameNode[])alNodes.ToArray(typeof(VaultBlameNode));
            return ret;
        }
    }
}
