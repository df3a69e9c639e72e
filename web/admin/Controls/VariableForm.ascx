<%@ Control Language="C#" Inherits="Bet.JellyPot.Admin.VariableForm" %>
<%@ Register TagPrefix="adm" Namespace="Bet.JellyPot.Admin" Assembly="Bet.JellyPot" %>
<h1><ab:Span id="lbVarTitle" runat="server" /></h1>
<p><ab:Span id="lbVarDesc" runat="server" /></p>
<ab:DivN id="divPlace" runat="server" />
<div class="buttons">
  <adm:AdminSpanButton id="btAdd" runat="server" action="1">Přidat</adm:AdminSpanButton>
  <adm:AdminSpanButton id="btSaveStay" runat="server" action="2">Uložit</adm:AdminSpanButton>
  <adm:AdminSpanButton id="btSave" runat="server" action="3">Uložit a zpět</adm:AdminSpanButton>
  <adm:AdminSpanButton id="btSaveAdd" runat="server" action="4">Uložit a přidat</adm:AdminSpanButton>
  <adm:AdminSpanButton id="btSavePrev" runat="server" action="5">Uložit a předchozí</adm:AdminSpanButton>
  <adm:AdminSpanButton id="btSaveNext" runat="server" action="6">Uložit a další</adm:AdminSpanButton>
  <adm:AdminSpanButton id="btCancel" runat="server" action="7">Zpět</adm:AdminSpanButton>
  <adm:AdminSpanButton id="btDelete" runat="server" action="9">Smazat</adm:AdminSpanButton>
</div>
<ab:HiddenInt id="hButtonAction" runat="server" />
