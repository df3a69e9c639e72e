namespace Bet.AppBase.UI
{
    /// <summary>Určuje režim expandování prvku.</summary>
    public enum ExpandType
    {
        /// <summary>Režim expandování je nastavován uživatelem...</summary>
        User,

        /// <summary>Režim expandování nebude nikdy zobrazen.</summary>
        Never,

        /// <summary>Režim expandování bude vždy zobrazen.</summary>
        Allways,

        /// <summary>Režim expandování je servenarem pevně nastaven na defaultní.</summary>
        Fixed,

        /// <summary>Výchozí režim: expandování nastavuje uživatel.</summary>
        Normal = User,

        /// <summary>Expandování nastavuje uživatel na klientovi.</summary>
        ClientSide = User
    } //ExpandType
}
