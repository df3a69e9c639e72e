<%@ Page Language="C#" %>
<JPC:Master runat="server" href="/masters/main.ascx" />
<JPC:Content runat="server" forRegion="content">
<JPC:Count runat="server" collection="news">
  <Count0><p class="count">-</p></Count0>
  <Count1><p class="count">1</p></Count1>
  <Count2><p class="count">2–4</p></Count2>
  <Count5><p class="count">5+</p></Count5>
</JPC:Count>
<JPC:Repeater runat="server" id="news" source="news">
  <Header><ul class="news"></Header>
  <Item><li><JPC:RpLink runat="server" href="/article.aspx"><JPC:Item runat="server" field=".title" /></JPC:RpLink> <JPC:Item runat="server" field=".date" class="date" /> <JPC:RpItem runat="server" Field="sid" class="ref" /></li></Item>
  <Footer></ul></Footer>
  <NoContent><p class="empty">-</p></NoContent>
</JPC:Repeater>
<JPC:Pager runat="server" forRepeater="news" itemsCount="5">
  <prev><JPC:PagerLink runat="server" type="prev">&lt;</JPC:PagerLink></prev>
  <prevDisabled><span>&lt;</span></prevDisabled>
  <item><JPC:PagerLink runat="server" type="item"><JPC:PagerItem runat="server" /></JPC:PagerLink></item>
  <itemSelected><b><JPC:PagerItem runat="server" /></b></itemSelected>
  <separator> </separator>
  <next><JPC:PagerLink runat="server" type="next">&gt;</JPC:PagerLink></next>
  <nextDisabled><span>&gt;</span></nextDisabled>
</JPC:Pager>
<JPC:GroupDateRepeater runat="server" source="news" groupBy="date">
  <MonthHeader><h3><JPC:Item runat="server" field=".date" format="MMMM yyyy" /></h3><ul></MonthHeader>
  <Item><li><JPC:Item runat="server" field=".title" /></li></Item>
  <MonthFooter></ul></MonthFooter>
</JPC:GroupDateRepeater>
</JPC:Content>
