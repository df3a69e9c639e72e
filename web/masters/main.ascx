<%@ Control Language="C#" %>
<!DOCTYPE html>
<html>
<head>
  <JPC:Title runat="server"><JPC:Text runat="server" textNode="Site/Title" /></JPC:Title>
  <JPC:JQuery runat="server" />
  <JPC:JsTag runat="server" writeSiteVars="true" />
</head>
<body>
  <div class="langs"><JPC:LangSelector runat="server" separator=" | " writeCurrentLang="true" /></div>
  <ul class="nav">
    <JPC:Elem runat="server" tag="li" mark="active by page"><JPC:A runat="server" href="/home.aspx"><JPC:ProjectTitle runat="server" /></JPC:A></JPC:Elem>
    <JPC:Elem runat="server" tag="li" mark="active by page"><JPC:A runat="server" href="/news.aspx"><JPC:Text runat="server" textNode="Site/News" /></JPC:A></JPC:Elem>
    <JPC:Elem runat="server" tag="li" mark="active by page"><JPC:A runat="server" href="/contact.aspx"><JPC:Text runat="server" textNode="Site/Contact" /></JPC:A></JPC:Elem>
  </ul>
  <p class="user">
    <JPC:SecureRegion runat="server" visibleFor="members"><JPC:A runat="server" href="/members.aspx"><JPC:User runat="server" field="loginName" /></JPC:A> <JPC:UserLogOut runat="server" logoutPath="/home.aspx"><JPC:Text runat="server" textNode="Login/LogOff" /></JPC:UserLogOut></JPC:SecureRegion>
    <JPC:SecureRegion runat="server" hiddenFor="members"><JPC:A runat="server" href="/login.aspx"><JPC:Text runat="server" textNode="Login/LogIn" /></JPC:A></JPC:SecureRegion>
  </p>
  <JPC:TreeULLIRepeater runat="server" id="menu" source="pages">
    <Item><JPC:AVar runat="server" href="/page.aspx"><JPC:Item runat="server" field=".title" /></JPC:AVar></Item>
  </JPC:TreeULLIRepeater>
  <JPC:Region runat="server" id="content" />
</body>
</html>
