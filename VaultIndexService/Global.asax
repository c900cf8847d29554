<%@ Application Language="C#" %>
<script runat="server">
	// The index service keeps its manager (queue, dispatcher and workers) for the life of the application;
	// the web service finds it in the cache (or in application state) under VaultIndexDefines.VaultIndexManager.
	void Application_Start(object sender, EventArgs e)
	{
		VaultIndexService.VaultIndexManager vim = VaultIndexService.VaultIndexManager.CreateVaultIndexManager();
		Application[VaultIndexService.VaultIndexDefines.VaultIndexManager] = vim;
		Context.Cache.Insert(VaultIndexService.VaultIndexDefines.VaultIndexManager, vim, null, System.Web.Caching.Cache.NoAbsoluteExpiration,
			System.Web.Caching.Cache.NoSlidingExpiration, System.Web.Caching.CacheItemPriority.NotRemovable, null);
	}

	void Application_End(object sender, EventArgs e)
	{
		VaultIndexService.VaultIndexManager vim = (VaultIndexService.VaultIndexManager)Application[VaultIndexService.VaultIndexDefines.VaultIndexManager];
		if (vim != null)
		{
			vim.ShutdownManager();
		}
	}
</script>
