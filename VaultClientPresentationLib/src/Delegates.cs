/*
 * Defines a callback that delivers version-history rows from a starting row index.
 */
using VaultLib;
using VaultClientOperationsLib;

namespace VaultClientPresentationLib
{
public delegate void VersionHistoryUpdateRows(int nStartRow, VaultTxHistoryItem[] Items);


}
