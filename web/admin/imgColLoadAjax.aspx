<%@ Page Language="C#" Inherits="Bet.JellyPot.Admin.ImgColLoadAjax" %>
