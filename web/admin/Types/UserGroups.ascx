<%@ Control Language="C#" Inherits="Bet.JellyPot.Admin.UserGroupsField" %>
<%@ Register TagPrefix="adm" Namespace="Bet.JellyPot.Admin" Assembly="Bet.JellyPot" %>
<ab:Div id="divItem" runat="server">
  <label><ab:Span id="lbFieldTitle" runat="server" /></label> <ab:Span id="lbFieldDesc" runat="server" />
  <adm:DragRefColPicker id="selMain" runat="server" />
</ab:Div>
