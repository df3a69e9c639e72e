<%@ Page Language="C#" %>
<%@ Register TagPrefix="site" TagName="LoginForm" Src="~/controls/loginForm.ascx" %>
<JPC:Master runat="server" href="/masters/main.ascx" />
<JPC:Content runat="server" forRegion="content">
<form runat="server" id="form">
  <site:LoginForm runat="server" id="login" defaultLoginPath="/members.aspx" />
</form>
</JPC:Content>
