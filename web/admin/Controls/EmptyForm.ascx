<%@ Control Language="C#" Inherits="Bet.JellyPot.Admin.EmptyForm" %>
<p>Vyberte vlevo proměnnou nebo kolekci, kterou chcete upravit.</p>
