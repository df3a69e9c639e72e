<%@ Page Language="C#" %>
<JPC:ExcelExport runat="server" fileName="news.xls">
<ab:ExcelStyle runat="server" />
<body>
<table>
  <tr><th>Title</th><th>Date</th><th>Views</th></tr>
  <JPC:Repeater runat="server" source="news">
    <Item><tr><JPC:ExcelItem runat="server" Tag="td" Field=".title" /><JPC:ExcelItem runat="server" Tag="td" Field=".date" /><JPC:ExcelItem runat="server" Tag="td" Field=".views" /></tr></Item>
  </JPC:Repeater>
</table>
</body>
</JPC:ExcelExport>
