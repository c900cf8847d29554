<%@ Page Language="C#" AutoEventWireup="false" Inherits="VaultService.VaultFileUpload" EnableSessionState="True" EnableViewState="false" %>
