<%@ Page Language="C#" Inherits="VaultService.VaultWeb.GetFile" AutoEventWireup="false" %>
