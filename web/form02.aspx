<%@ Page Language="C#" Inherits="Bet.JpTest.Form02Page" %>
<JPC:Master runat="server" href="/masters/main.ascx" />
<JPC:Content runat="server" forRegion="content">
<form runat="server" id="form">
<f:EmailForm runat="server" id="partnerForm" mode="SendEmail" emailTemplate="Forms/Contact" afterMethod="SendPartner">
  <Form>
    <f:ErrMsgs runat="server" tag="ul" class="errs" itemFormat="<li>{msg}</li>" />
    <label><JPC:Text runat="server" textNode="Contact/Name" /> <f:Input runat="server" id="name" validateAs="NotEmpty" errText="Contact/Errors/Name" /></label>
    <label>E-mail <f:Input runat="server" id="email" validateAs="Email" errText="Contact/Errors/Email" /></label>
    <f:TextArea runat="server" id="message" validateAs="NotEmpty" errText="Contact/Errors/Message" />
    <f:SendButton runat="server" textNode="Forms/Send" />
  </Form>
  <Sent><p class="sent"><JPC:Text runat="server" textNode="Contact/Sent" /></p></Sent>
</f:EmailForm>
</form>
</JPC:Content>
