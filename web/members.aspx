<%@ Page Language="C#" %>
<JPC:Master runat="server" href="/masters/main.ascx" />
<JPC:Content runat="server" forRegion="content">
<JPC:SecurePage runat="server" visibleFor="members" />
<h1><JPC:Text runat="server" textNode="Members/Welcome" /> <JPC:User runat="server" field="loginName" /></h1>
<JPC:Container runat="server" source="contacts"><JPC:EmailLink runat="server" Field=".email" /></JPC:Container>
</JPC:Content>
