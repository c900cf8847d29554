<%@ WebService Language="C#" Class="VaultShadowFolder.VaultShadowFolderService" %>
