<%@ Page Language="C#" Inherits="VaultService.Help" AutoEventWireup="false" %>
