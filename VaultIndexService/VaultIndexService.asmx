<%@ WebService Language="C#" Class="VaultIndexService.VaultIndexService" %>
