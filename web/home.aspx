<%@ Page Language="C#" %>
<%@ Register TagPrefix="s" Namespace="Bet.JellyPot.UI.Search" Assembly="Bet.JellyPot" %>
<JPC:Master runat="server" href="/masters/main.ascx" />
<JPC:Content runat="server" forRegion="content">
<JPC:JsText runat="server" name="newsLabel" textNode="Site/News" />
<JPC:Container runat="server" source="home">
  <h1><JPC:Item runat="server" field=".title" /></h1>
  <JPC:FancyBox runat="server" />
  <JPC:ImgLink runat="server" Field=".photo" Size="big" class="fancybox"><JPC:Img runat="server" Field=".photo" Size="thumb" /></JPC:ImgLink>
  <JPC:Item runat="server" field=".body" tag="div" class="body" />
</JPC:Container>
<JPC:LangContainer runat="server" lang="cs" forLang="en" class="other">
  <JPC:LangTitle runat="server" />: <JPC:Container runat="server" source="home"><JPC:Item runat="server" field=".title" /></JPC:Container>
</JPC:LangContainer>
<JPC:Container runat="server" source="contacts" tag="div" class="contacts">
  <JPC:WebLink runat="server" field=".web" target="_blank" />
  <JPC:EmailLink runat="server" Field=".email" />
  <JPC:FileLink runat="server" field=".leaflet"><JPC:FileIcon runat="server" Field=".leaflet" /><JPC:Text runat="server" textNode="Site/Leaflet" /></JPC:FileLink>
  <JPC:SimpleTable runat="server" Field=".hours" class="hours" />
  <JPC:DateInterval runat="server" dateFrom=".openFrom" dateTo=".openTo">
    <Day><JPC:Item runat="server" field=".openFrom" /></Day>
    <Interval><JPC:Item runat="server" field=".openFrom" /> – <JPC:Item runat="server" field=".openTo" /></Interval>
  </JPC:DateInterval>
</JPC:Container>
<form runat="server" id="form"><s:SimpleSearchForm runat="server" resultPage="/search.aspx" /></form>
<JPC:Form runat="server" action="/search.aspx"><input type="text" name="sq" /></JPC:Form>
<JPC:IFrame runat="server" src="/news.aspx" width="300" height="200" />
</JPC:Content>
