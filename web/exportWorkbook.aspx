<%@ Page Language="C#" %><%@ Register TagPrefix="ex" Namespace="Bet.JellyPot.ExcelUI" Assembly="Bet.JellyPot" %><ex:ExcelExport runat="server" fileName="news.xml">
<ex:Style runat="server" />
<ex:Worksheet runat="server" name="Zprávy"><ex:Table runat="server">
  <ex:Row runat="server"><ex:Text runat="server" text="Titulek" /><ex:Text runat="server" text="Datum" /><ex:Text runat="server" text="Zobrazení" /></ex:Row>
  <JPC:Repeater runat="server" source="news">
    <Item><ex:Row runat="server"><ex:Item runat="server" field=".title" /><ex:Item runat="server" field=".date" /><ex:Item runat="server" field=".views" /></ex:Row></Item>
  </JPC:Repeater>
</ex:Table></ex:Worksheet>
</ex:ExcelExport>
