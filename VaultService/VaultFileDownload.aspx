<%@ Page Language="C#" AutoEventWireup="false" Inherits="VaultService.VaultFileDownload" EnableSessionState="True" EnableViewState="false" %>
