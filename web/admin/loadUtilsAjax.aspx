<%@ Page Language="C#" Inherits="Bet.JellyPot.Admin.LoadUtilsAjax" %>
