using System.Runtime.CompilerServices;

// The tests reach the solution and project rewriting classes, which are internal.
[assembly: InternalsVisibleTo("VaultServiceAPILib.Tests")]
