<%@ Control Language="C#" Inherits="Bet.JellyPot.Admin.CollectionForm" %>
<h1><ab:Span id="lbVarTitle" runat="server" /></h1>
<p><ab:Span id="lbVarDesc" runat="server" /></p>
<ab:Div id="divCategory" runat="server"><ab:Span id="lbCategory" runat="server" /> <ab:Select id="selCategory" runat="server" /></ab:Div>
<ab:DivN id="divPlace" runat="server" />
