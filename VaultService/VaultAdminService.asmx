<%@ WebService Language="C#" Class="VaultService.VaultAdminService" %>
