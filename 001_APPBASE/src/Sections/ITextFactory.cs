namespace Bet.AppBase
{
    public interface ITextsFactory
    {
        /// <summary>
        /// Vracilka textu z textFactory. Najde soubor prirazeny k zadane casti aplikace a z nej vrati
        /// hledany text, do hledaneho textu jsou dosazeny vsechny user fields.
        /// </summary>
        /// <param name="xPath">plna cesta od kazdeho dokumentu musi by zadana, nemuze se spolehat na kontext nodu dokumentu, krome root elementu</param>
        /// <returns>najde soubor, najde node nebo cast textu v nodu ve winem poradi, po nalezeni prevede macra, doplni user fields , html traslitera a vrati
        /// vysledny text</returns>
        string Get(string xPath);

        /// <summary>		
        /// Vracilka textu z textFactory. Najde soubor prirazeny k zadane casti aplikace a z nej vrati
        /// hledany text, do hledaneho textu jsou dosazeny vsechny user fields.
        /// </summary>
        /// <param name="xPath">plna cesta od kazdeho dokumentu musi by zadana, nemuze se spolehat na kontext nodu dokumentu, krome root elementu</param>		/// <param name="count">integer parametr</param>
        /// <returns>najde soubor, najde node nebo cast textu v nodu ve winem poradi, po nalezeni prevede macra, doplni user fields , html traslitera a vrati
        /// vysledny text</returns>
        string Get(string xPath, int count);

        /// <summary>
        /// Vracilka textu z textFactory. Najde soubor prirazeny k zadane casti aplikace a z nej vrati
        /// hledany text, do hledaneho textu jsou dosazeny vsechny user fields. Volani teto metody nezajisti, ze je na vystup volan TransferTypedText, ev.
        /// je treba voat metodu spravneho profilu PublicTransferText apod.
        /// </summary>
        /// <param name="xPath">plna cesta od kazdeho dokumentu musi by zadana, nemuze se spolehat na kontext nodu dokumentu, krome root elementu</param>
        /// <returns>najde soubor, najde node nebo cast textu v nodu ve winem poradi, po nalezeni prevede macra, doplni user fields , html traslitera a vrati
        /// vysledny text</returns>
        string GetOpt(string xPath);
        /// <summary>		
        /// Vracilka textu z textFactory. Najde soubor prirazeny k zadane casti aplikace a z nej vrati
        /// hledany text, do hledaneho textu jsou dosazeny vsechny user fields. Volani teto metody nezajisti, ze je na vystup volan TransferTypedText, ev.
        /// je treba voat metodu spravneho profilu PublicTransferText apod.
        /// </summary>
        /// <param name="xPath">plna cesta od kazdeho dokumentu musi by zadana, nemuze se spolehat na kontext nodu dokumentu, krome root elementu</param>		/// <param name="count">integer parametr</param>
        /// <returns>najde soubor, najde node nebo cast textu v nodu ve winem poradi, po nalezeni prevede macra, doplni user fields , html traslitera a vrati
        /// vysledny text</returns>
        string GetOpt(string xPath, int count);
    }
}
