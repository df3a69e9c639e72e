<%@ Control Language="C#" Inherits="Bet.JellyPot.Admin.CollectionNullField" %>
<h2><ab:Span id="lbFieldTitle" runat="server" /></h2> <ab:Span id="lbFieldDesc" runat="server" />
<p>Položky lze přidávat po uložení.</p>
