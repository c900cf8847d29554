<%@ Application Inherits="VaultService.Global" Language="C#" %>
