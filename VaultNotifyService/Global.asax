<%@ Application Language="C#" %>
<script runat="server">
	// The notify service keeps its manager (event queue, worker pool, digest thread, session tickets) for the life of
	// the application; the web methods find it in the cache (or in application state) under "VaultNotifyManager".
	void Application_Start(object sender, EventArgs e)
	{
		VaultNotifyService.VaultNotifyManager manager = VaultNotifyService.VaultNotifyManager.GetVaultNotifyManager();
		Application["VaultNotifyManager"] = manager;
		Context.Cache.Insert("VaultNotifyManager", manager, null, System.Web.Caching.Cache.NoAbsoluteExpiration,
			System.Web.Caching.Cache.NoSlidingExpiration, System.Web.Caching.CacheItemPriority.NotRemovable, null);
	}

	void Application_End(object sender, EventArgs e)
	{
		VaultNotifyService.VaultNotifyManager manager = (VaultNotifyService.VaultNotifyManager)Application["VaultNotifyManager"];
		if (manager != null)
		{
			manager.ShutdownManager();
		}
	}
</script>
