/*
 * Names three browse targets; Users and Groups take values 1 and 2.
 */
namespace CustomActionExe
{
	public enum BrowseMode
	{
		Domains = 0,
		Users,
		Groups,
	}
}
