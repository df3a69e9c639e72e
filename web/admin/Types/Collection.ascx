<%@ Control Language="C#" Inherits="Bet.JellyPot.Admin.CollectionField" %>
<h2><ab:Span id="lbFieldTitle" runat="server" /></h2> <ab:Span id="lbFieldDesc" runat="server" />
<ab:Div id="divFilter" runat="server"><ab:Input id="txFilter" runat="server" /><ab:Div id="divFilterErr" runat="server" /></ab:Div>
<ab:SimpleRepeater id="rpCol" runat="server">
  <Header><table></Header>
  <Item><ab:RpRow runat="server" tag="tr" ManipulateMethod="PisAtts"><ab:RpItem runat="server" Method="CalcText" /></ab:RpRow></Item>
  <Footer></table></Footer>
</ab:SimpleRepeater>
<ab:Span id="lbAdd" runat="server">Přidat</ab:Span>
