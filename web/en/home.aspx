<%@ Page Language="C#" %>
<JPC:Master runat="server" href="/masters/main.ascx" />
<JPC:Content runat="server" forRegion="content">
<JPC:Container runat="server" source="home">
  <h1><JPC:Item runat="server" field=".title" /></h1>
  <JPC:Img runat="server" Field=".photo" Size="thumb" />
  <JPC:Item runat="server" field=".body" tag="div" class="body" />
</JPC:Container>
<JPC:LangContainer runat="server" lang="cs" class="other">
  <JPC:LangTitle runat="server" />: <JPC:Container runat="server" source="home"><JPC:Item runat="server" field=".title" /></JPC:Container>
</JPC:LangContainer>
</JPC:Content>
