<%@ Control Language="C#" Inherits="Bet.JellyPot.UI.LoginForm" %>
<JPC:Elem runat="server" id="divLoginForm" tag="div" class="login">
  <label><JPC:Text runat="server" textNode="Login/Name" /> <ab:Input runat="server" id="txLogin" /></label>
  <label><JPC:Text runat="server" textNode="Login/Password" /> <ab:Input runat="server" id="txPwd" /></label>
  <label><ab:Check runat="server" id="chPermanentLogin" /> <JPC:Text runat="server" textNode="Login/Permanent" /></label>
  <JPC:BtInput runat="server" id="btLogin" textNode="Login/LogIn" />
  <JPC:Elem runat="server" id="errBadLogin" tag="p" class="err"><JPC:Text runat="server" textNode="Login/BadLogin" /></JPC:Elem>
</JPC:Elem>
<JPC:Elem runat="server" id="divLogoffForm" tag="div" class="logoff">
  <JPC:User runat="server" field="loginName" /> <JPC:BtInput runat="server" id="btLogoff" textNode="Login/LogOff" />
  <JPC:BtInput runat="server" id="btToChPwd" textNode="Login/ChangePwd" />
  <JPC:Elem runat="server" id="errPwdOk" tag="p"><JPC:Text runat="server" textNode="Login/PwdChanged" /></JPC:Elem>
</JPC:Elem>
<JPC:Elem runat="server" id="divChPwdForm" tag="div" class="chpwd">
  <ab:Input runat="server" id="txPwdOld" /> <ab:Input runat="server" id="txPwdNew1" /> <ab:Input runat="server" id="txPwdNew2" />
  <JPC:BtInput runat="server" id="btChPwd" textNode="Login/ChangePwd" />
  <JPC:Elem runat="server" id="errBadOldPwd" tag="p" class="err"><JPC:Text runat="server" textNode="Login/BadOldPwd" /></JPC:Elem>
  <JPC:Elem runat="server" id="errBadNewPwd" tag="p" class="err"><JPC:Text runat="server" textNode="Login/BadNewPwd" /></JPC:Elem>
  <JPC:Elem runat="server" id="errBadPwdMatch" tag="p" class="err"><JPC:Text runat="server" textNode="Login/BadPwdMatch" /></JPC:Elem>
</JPC:Elem>
