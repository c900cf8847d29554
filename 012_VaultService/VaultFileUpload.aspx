<%@ Page Language="C#" Inherits="VaultService.VaultFileUpload" EnableSessionState="True" EnableViewState="false" %>
