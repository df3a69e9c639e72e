<%@ Control Language="C#" Inherits="Bet.JellyPot.Admin.FileField" %>
<%@ Register TagPrefix="adm" Namespace="Bet.JellyPot.Admin" Assembly="Bet.JellyPot" %>
<ab:Div id="divItem" runat="server">
  <label><ab:Span id="lbFieldTitle" runat="server" /></label> <ab:Span id="lbFieldDesc" runat="server" />
  <ab:Span id="lbFileTag" runat="server" />
  <adm:AdminSpan id="mAdd" runat="server" Text="Vložit" /> <adm:AdminSpan id="mEdit" runat="server" Text="Upravit" /> <adm:AdminSpan id="mDelete" runat="server" Text="Smazat" />
  <ab:HiddenInt id="hImg" runat="server" />
  <ab:Div id="divErr" runat="server"><ab:Span id="lbErr" runat="server" /></ab:Div>
</ab:Div>
