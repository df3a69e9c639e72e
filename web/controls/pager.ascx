<%@ Control Language="C#" %>
<JPC:Pager runat="server">
  <prev><JPC:PagerLink runat="server" type="prev" class="prev">&lt;</JPC:PagerLink></prev>
  <prevDisabled><span class="prev">&lt;</span></prevDisabled>
  <item><JPC:PagerLink runat="server" type="item"><JPC:PagerItem runat="server" /></JPC:PagerLink></item>
  <itemSelected><JPC:PagerItem runat="server" class="selected" /></itemSelected>
  <separator> | </separator>
  <next><JPC:PagerLink runat="server" type="next" class="next">&gt;</JPC:PagerLink></next>
  <nextDisabled><span class="next">&gt;</span></nextDisabled>
</JPC:Pager>
