<%@ Page Language="C#" Inherits="Bet.JellyPot.Admin.MainAjax" %>
