<%@ Control Language="C#" Inherits="Bet.JellyPot.Admin.ImgCollectionField" %>
<%@ Register TagPrefix="adm" Namespace="Bet.JellyPot.Admin" Assembly="Bet.JellyPot" %>
<ab:Div id="divItem" runat="server">
  <label><ab:Span id="lbFieldTitle" runat="server" /></label> <ab:Span id="lbFieldDesc" runat="server" />
  <ab:SimpleRepeater id="rpCol" runat="server"><Item><ab:RpItem runat="server" Method="ImgLink" /></Item></ab:SimpleRepeater>
  <ab:Span id="lbImgTag" runat="server" />
  <adm:AdminSpan id="mBulkAdd" runat="server" Text="Přidat obrázky" /> <adm:AdminSpan id="mBulkDelete" runat="server" Text="Smazat vybrané" />
  <ab:HiddenInt id="hAkce" runat="server" /><ab:Hidden id="hAkceParams" runat="server" />
  <ab:Div id="divErr" runat="server"><ab:Span id="lbErr" runat="server" /></ab:Div>
</ab:Div>
