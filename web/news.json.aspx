<%@ Page Language="C#" %>
<JPC:AjaxContent runat="server" action="news" key="news" expect="home">
  <JPC:JsonItem runat="server" field="home.title" key="title" />
  <JPC:JsonRepeater runat="server" source="news" count="3">
    <Item>
      <JPC:JsonItem runat="server" field=".title" />
      <JPC:JsonItem runat="server" field=".date" />
    </Item>
  </JPC:JsonRepeater>
  <JPC:JsonSingleRepeater runat="server" source="authors" key="authors">
    <Item><JPC:JsonItem runat="server" field=".name" /></Item>
  </JPC:JsonSingleRepeater>
  <JPC:JsonSecureRegion runat="server" visibleFor="members"><JPC:JsonItem runat="server" field="contacts.email" key="email" /></JPC:JsonSecureRegion>
  <JPC:JsonGroup runat="server" key="site"><JPC:JsonDiv runat="server" key="menu"><JPC:A runat="server" href="/news.aspx">news</JPC:A></JPC:JsonDiv></JPC:JsonGroup>
</JPC:AjaxContent>
