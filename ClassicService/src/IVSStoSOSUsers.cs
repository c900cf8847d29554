using System.Collections;

namespace ClassicService
{
	/// <summary>
	/// The users of a SourceSafe database, enumerated as IVSStoSOSUser.
	/// </summary>
	public interface IVSStoSOSUsers : IEnumerable
	{
	}
}
