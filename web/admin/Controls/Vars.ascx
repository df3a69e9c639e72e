<%@ Control Language="C#" Inherits="Bet.JellyPot.Admin.Vars" %>
<%@ Register TagPrefix="adm" Namespace="Bet.JellyPot.Admin" Assembly="Bet.JellyPot" %>
<ab:Div id="divLangs" runat="server"><ab:StringSelect id="selJazyky" runat="server" /></ab:Div>
<adm:VarRepeater id="rpVars" runat="server">
  <Variable><a href="#" onclick="<%# Eval("onclick") %>"><%# Eval("text") %></a></Variable>
  <Custom><a href="#" onclick="<%# Eval("onclick") %>"><%# Eval("text") %></a></Custom>
  <Group><strong><%# Eval("text") %></strong></Group>
</adm:VarRepeater>
<adm:VarRepeater id="rpAdmin" runat="server">
  <Variable><a href="#" onclick="<%# Eval("onclick") %>"><%# Eval("text") %></a></Variable>
  <Group><strong><%# Eval("text") %></strong></Group>
</adm:VarRepeater>
