namespace Bet.AppBase.UI
{
    /// <summary>Definuje prioritu registrace knihovny na stránku.</summary>
    public enum JsPriority
    {
        /// <summary>Registruje se na začátek ClientScript + všechny ostatní first.</summary>
        First,

        /// <summary>Registruje se normálně do konce ClientScript.</summary>
        Normal,

        /// <summary>Registruje se na konec ClientScriptu - tady by neměl nic záviset a neměly by tu hledat ostatní soubory, které chtějí knihovnu načíst.</summary>
        Last
    } //JsPriority
}
