<%@ Page Language="C#" %>
<%@ Register TagPrefix="s" Namespace="Bet.JellyPot.UI.Search" Assembly="Bet.JellyPot" %>
<JPC:Master runat="server" href="/masters/main.ascx" />
<JPC:Content runat="server" forRegion="content">
<form runat="server" id="form"><s:ResultPageSearchForm runat="server" /></form>
<s:SimpleSearchRepeater runat="server" id="results" fields="Article.title, Article.perex">
  <Header><p><s:Count runat="server" textNode="Search/Count" /></p><ol></Header>
  <Item><li><s:RpLink runat="server"><s:Item runat="server" fields=".title" /></s:RpLink></li></Item>
  <Footer></ol></Footer>
  <NoContent><p><s:Count runat="server" /></p></NoContent>
</s:SimpleSearchRepeater>
<JPC:Pager runat="server" forRepeater="results" itemsCount="5" template="~/controls/pager.ascx" />
</JPC:Content>
