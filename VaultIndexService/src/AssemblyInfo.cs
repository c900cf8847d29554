using System.Runtime.CompilerServices;

// The tests reach the service's internal classes (manager, workers, data store contract).
[assembly: InternalsVisibleTo("VaultIndexService.Tests")]
