<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>JellyPot</title></head>
<body>
  <h1>JellyPot</h1>
</body>
</html>
