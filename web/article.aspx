<%@ Page Language="C#" %>
<JPC:Master runat="server" href="/masters/main.ascx" />
<JPC:Content runat="server" forRegion="content">
<JPC:Container runat="server" expect="news" bindTo="firstVar">
  <h1><JPC:Item runat="server" field=".title" /></h1>
  <p class="date"><JPC:Item runat="server" field=".date" /></p>
  <JPC:Item runat="server" field=".perex" tag="div" />
  <JPC:If runat="server" condition=".author">
    <Then><p class="author"><JPC:Item runat="server" field=".author.name" /></p></Then>
  </JPC:If>
</JPC:Container>
</JPC:Content>
