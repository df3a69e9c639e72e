namespace Bet.AppBase.UI
{
    /// <summary>
    /// Objekt pro uchovávání a přímé placení do JSON souboru.
    /// Umožňuje přímo vytvářet jsonní data pro konzumaci v javascriptu.
    /// Je to typová obdoda objektu JsObject.
    /// </summary>
    public class Json : JsObject
    {


        /// <summary>
        /// Zakóduje objekt a všechny jeho vnitřní položky do bezpečného jsonního textu.
        /// </summary>
        /// <returns>Kód objektu v syntaxi JSON serializovaný do textu.</returns>
        public override string ToString()
        {
            return ToString(true, false, 0);
        }


        /// <summary>
        /// Zakóduje objekt a všechny jeho vnitřní položky do bezpečného jsonního textu.
        /// </summary>
        /// <param name="compress">Zda výstup komprimovat.</param>
        /// <returns>Kód objektu v syntaxi JSON serializovaný do textu.</returns>
        public string ToString(bool compress) // protože nemůžu předefinovat override podle počtu argumentů.
        {
            return ToString(compress, false, 0);
        }


        private string ToString(bool compress, bool sortKeys, int level)
        {
            return CodeJson(compress, sortKeys, level);
        }


    }


}
