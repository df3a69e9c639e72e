<%@ Page Language="C#" %>
<JPC:Master runat="server" href="/masters/main.ascx" />
<JPC:Content runat="server" forRegion="content">
<JPC:Container runat="server" expect="pages" bindTo="firstVar">
  <h1><JPC:Item runat="server" field=".title" /></h1>
  <JPC:Item runat="server" field=".body" tag="div" />
</JPC:Container>
</JPC:Content>
