<%@ Page Language="C#" ContentType="text/xml" %><?xml version="1.0" encoding="UTF-8"?>
<map:UrlSet runat="server" writeLastmod="true">
  <map:A runat="server" href="/home.aspx" lastmodVars="home" />
  <map:A runat="server" href="/news.aspx" writeLastmod="false" />
  <JPC:Repeater runat="server" source="news">
    <Item><map:AVar runat="server" href="/article.aspx" /></Item>
  </JPC:Repeater>
</map:UrlSet>
