using System.Runtime.CompilerServices;

// The tests build query nodes through the tree's internal methods.
[assembly: InternalsVisibleTo("DragnetVsipClient.Tests")]
