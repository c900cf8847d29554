<%@ WebService Language="C#" Class="DragnetWebService.DragnetWebService" %>
