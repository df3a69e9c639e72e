<%@ Page Language="C#" Inherits="Bet.JellyPot.Frontend.FileJQLoadAjax" %>
