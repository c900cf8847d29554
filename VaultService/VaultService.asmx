<%@ WebService Language="C#" Class="VaultService.VaultService" %>
