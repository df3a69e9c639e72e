<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>JellyPot – formátování textu</title></head>
<body>
<h1>Formátování textu</h1>
<table>
<tr><th>Zápis</th><th>Výsledek</th></tr>
<tr><td>prázdný řádek</td><td>nový odstavec</td></tr>
<tr><td><code>a|b</code></td><td>zalomení řádku (svislítko zapíšete jako <code>||</code>)</td></tr>
<tr><td>text, pod ním řádek <code>===</code></td><td>nadpis 2. úrovně</td></tr>
<tr><td>text, pod ním řádek <code>---</code></td><td>nadpis 3. úrovně</td></tr>
<tr><td>text, pod ním řádek <code>...</code></td><td>nadpis 4. úrovně</td></tr>
<tr><td><code>- položka</code> (odsazená <code>&nbsp;&nbsp;- položka</code>)</td><td>odrážka (vnořená odrážka)</td></tr>
<tr><td><code>**tučně**</code></td><td><strong>tučně</strong></td></tr>
<tr><td><code>*kurzíva*</code></td><td><em>kurzíva</em></td></tr>
<tr><td><code>__podtržení__</code></td><td>podtržené písmo</td></tr>
<tr><td><code>m^2</code></td><td>m<sup>2</sup></td></tr>
<tr><td><code>a -- b</code></td><td>a&nbsp;&ndash;&nbsp;b</td></tr>
<tr><td><code>a_b</code></td><td>nezlomitelná mezera</td></tr>
<tr><td><code>[http://www.example.cz]</code>, <code>[http://www.example.cz|text odkazu]</code></td><td>odkaz</td></tr>
<tr><td><code>[soubor:jméno]</code>, <code>[soubor:jméno|text odkazu]</code></td><td>odkaz na připojený soubor</td></tr>
<tr><td><code>[code]…[/code]</code></td><td>text bez formátování</td></tr>
<tr><td><code>[html]…[/html]</code>, <code>[html:…]</code></td><td>vložený kód HTML</td></tr>
<tr><td><code>\*</code>, <code>\_</code>, <code>\^</code>, <code>\[</code>, <code>\]</code>, <code>\|</code>, <code>\--</code></td><td>znak bez významu pro formátování</td></tr>
</table>
</body>
</html>
