<%@ Page Language="C#" Inherits="VaultService.VaultFileDownload" EnableSessionState="True" EnableViewState="false" %>
