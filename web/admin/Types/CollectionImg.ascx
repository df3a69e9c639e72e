<%@ Control Language="C#" Inherits="Bet.JellyPot.Admin.CollectionImgField" %>
<%@ Register TagPrefix="adm" Namespace="Bet.JellyPot.Admin" Assembly="Bet.JellyPot" %>
<h2><ab:Span id="lbFieldTitle" runat="server" /></h2> <ab:Span id="lbFieldDesc" runat="server" />
<ab:Div id="divContent" runat="server">
  <ab:SimpleRepeater id="rpCol" runat="server"><Item><ab:RpItem runat="server" Method="ImgLink" /></Item></ab:SimpleRepeater>
</ab:Div>
<ab:Div id="divNoContent" runat="server">Kolekce je prázdná.</ab:Div>
<ab:Span id="lbImgTag" runat="server" />
<adm:AdminSpan id="mAdd" runat="server" Text="Přidat" /> <adm:AdminSpan id="mBulkAdd" runat="server" Text="Přidat obrázky" />
<ab:HiddenInt id="hAkce" runat="server" /><ab:Hidden id="hAkceParams" runat="server" />
