<%@ Page Language="C#" Inherits="VaultService.Help" %>
