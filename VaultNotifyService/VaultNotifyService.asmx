<%@ WebService Language="C#" Class="VaultNotifyService.VaultNotifyService" %>
