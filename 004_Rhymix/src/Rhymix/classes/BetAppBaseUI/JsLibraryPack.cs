namespace Bet.AppBase.UI
{
    /// <summary>
    /// Umožňuje definici javascriptové knihovny ze setu javascriptových knihoven.
    /// Nemusí obsahovat žádný vlastní kód kromě toho, že definuje kolekci závislých 
    /// javascriptových knihoven.
    /// </summary>
    public class JsLibraryPack : IJsLibrary
    {


        public string path { get { return null; } }


        public IJsLibrary[] depends { get; protected set; }


        public bool alterVerse { get { return false; } }


        public ICssFile[] cssFiles { get { return null; } }


        public void Register()
        {
            JsUtils.RegisterJsLib(this);
        }


        public JsLibraryPack(params IJsLibrary[] depends)
        {
            this.depends = depends;
        }


    }


}
