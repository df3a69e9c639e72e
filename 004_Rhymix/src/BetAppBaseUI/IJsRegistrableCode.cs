namespace Bet.AppBase.UI
{
    /// <summary>
    /// Internal, so only types in this assembly can implement it.
    /// </summary>
    internal interface IJsRegistrableCode
    {
        /// <summary>Získající daný kód, který má být vyhodnocen javascriptem během načtení stránky.</summary>
        /// <returns>Javascriptový kód.</returns>
        string GetDeclaration();
    } //IJsRegistrableCode
}
