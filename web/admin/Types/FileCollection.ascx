<%@ Control Language="C#" Inherits="Bet.JellyPot.Admin.FileCollectionField" %>
<ab:Div id="divItem" runat="server">
  <label><ab:Span id="lbFieldTitle" runat="server" /></label> <ab:Span id="lbFieldDesc" runat="server" />
  <ab:SimpleRepeater id="rpCol" runat="server"><Item><ab:RpRow runat="server" tag="div" ManipulateMethod="WriteAtts" /></Item></ab:SimpleRepeater>
  <ab:Span id="lbImgTag" runat="server" />
  <ab:Span id="lbAdd" runat="server">Přidat soubor</ab:Span>
  <ab:HiddenInt id="hAkce" runat="server" /><ab:Hidden id="hAkceParams" runat="server" /><ab:Hidden id="hSelected" runat="server" />
  <ab:Div id="divErr" runat="server"><ab:Span id="lbErr" runat="server" /></ab:Div>
</ab:Div>
