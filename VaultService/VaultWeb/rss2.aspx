<%@ Page Language="C#" Inherits="VaultService.VaultWeb.rss2" AutoEventWireup="false" %>
