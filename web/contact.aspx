<%@ Page Language="C#" %>
<JPC:Master runat="server" href="/masters/main.ascx" />
<JPC:Content runat="server" forRegion="content">
<form runat="server" id="form">
<f:EmailForm runat="server" id="contactForm" mode="SendEmail" emailTemplate="Forms/Contact" targetCollection="messages">
  <Form>
    <f:ErrMsgs runat="server" tag="ul" class="errs" itemFormat="<li>{msg}</li>" />
    <label><JPC:Text runat="server" textNode="Contact/Name" /> <f:Input runat="server" id="name" targetField="name" validateAs="NotEmpty" errText="Contact/Errors/Name" /></label>
    <label>E-mail <f:Input runat="server" id="email" targetField="email" validateAs="Email" errText="Contact/Errors/Email" /></label>
    <f:TextArea runat="server" id="message" targetField="message" validateAs="NotEmpty" errText="Contact/Errors/Message" />
    <f:GReCaptcha runat="server" id="captcha" errText="Contact/Errors/Captcha" />
    <f:SendButton runat="server" textNode="Forms/Send" />
  </Form>
  <Sent><p class="sent"><JPC:Text runat="server" textNode="Contact/Sent" /></p></Sent>
</f:EmailForm>
</form>
</JPC:Content>
