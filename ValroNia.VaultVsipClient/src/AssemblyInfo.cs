using System.Runtime.CompilerServices;

// The tests reach the client's internal classes (tree, settings files).
[assembly: InternalsVisibleTo("VaultVsipClient.Tests")]
