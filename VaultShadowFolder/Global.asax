<%@ Application Language="C#" Inherits="VaultShadowFolder.Global" %>
