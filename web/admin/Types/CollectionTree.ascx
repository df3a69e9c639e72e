<%@ Control Language="C#" Inherits="Bet.JellyPot.Admin.CollectionTreeField" %>
<h2><ab:Span id="lbFieldTitle" runat="server" /></h2> <ab:Span id="lbFieldDesc" runat="server" />
<ab:Div id="divFilter" runat="server"><ab:Input id="txFilter" runat="server" /><ab:Div id="divFilterErr" runat="server" /></ab:Div>
<ab:Div id="divTreeControls" runat="server"><ab:Span id="lbDoleva" runat="server">&larr;</ab:Span> <ab:Span id="lbDoprava" runat="server">&rarr;</ab:Span></ab:Div>
<ab:TreeRepeater id="rpMain" runat="server">
  <Header><table></Header>
  <Item><ab:RpItem runat="server" tag="tr" ManipulateMethod="PisPrvni" /><ab:RpRow runat="server" tag="tr" ManipulateMethod="PisAtts"><td><ab:RpItem runat="server" Method="CalcText" /></td></ab:RpRow></Item>
  <Footer></table></Footer>
</ab:TreeRepeater>
<ab:Span id="lbAdd" runat="server">Přidat</ab:Span>
<ab:HiddenInt id="akce" runat="server" /><ab:HiddenInt id="target" runat="server" /><ab:HiddenInt id="parent" runat="server" /><ab:Hidden id="selected" runat="server" />
