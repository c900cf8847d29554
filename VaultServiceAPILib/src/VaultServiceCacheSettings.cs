namespace VaultServiceAPILib
{
	/// <summary>
	/// A collection of constant values that determine cache behavior.
	/// The cache settings are completely independent from the
	/// settings that determine what the service will report in the web.config file.
	/// Clients get reports based on the web.config settings - and get all
	/// services that support the cache level.
	/// 
	/// The ordinal nFeature values mean that each cache *must* be able to 
	/// support the 'next cache' if yeah supported *your* cache.
	/// </summary>
	public class VaultServiceCacheSettings
	{
		/// <summary>
		/// Caching modes passed as nMode. Separate from the feature numbers below.
		/// </summary>
		public const int none			= 0;
		public const int minimal		= 1;
		public const int performance	= 10;

		public const int cache_repositories	= 1;

		/// <param name="nMode">this is one of the VaultServiceCacheSettings constants</param>
		public static bool EnabledFeature(int nFeature, int nMode)
		{
			bool bEnabledFeature = false;
			switch(nMode)
			{
				// minimal has the same value as cache_repositories, so this case serves minimal
				// mode and enables only that feature. Modes that are not listed enable nothing.
				case cache_repositories:
					bEnabledFeature = (nFeature == cache_repositories);
					break;
				case performance:
					bEnabledFeature = true;
					break;
				case none:
					bEnabledFeature = false;
					break;
				default:
					break;
			}
			return bEnabledFeature;
		}
	}
}
