/*
 * Renders text inside a Div-based element, taken either straight from the text property or looked
 * up by key through Texts, and declares a set of display formats. When a lookup fails, the error
 * is rethrown with the ASP container named, so the failing control can be found.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using GalviRen;

namespace Bet.AppBase.UI
{
    public enum Formats
    {
        Default = 0,
        None,
        DatumCasDlouhy,
        DatumCas,
        DatumCasKratky,
        DatumDlouhy,
        Datum,
        DatumKratky,
        DatumKratkyBubble,
        DatumCasM,
        DatumM,
        Cas,
        CasDo,
        Doba,
        DobaDec1,
        DobaDec2,
        PocetDni,
        Cena,
        CenaKc,
        Cena3,
        Cena0,
        Cena1,
        Cena4,
        Cena5,
        CenaMinus,
        Cislo,
        CeleCislo,
        Procento,
        Procento0,
        Procento2,
        AnoNe,
        /// <summary>
        /// Auto is an alias, so it and Default both equal 0.
        /// </summary>
        Auto = Default,
    } //Formats

    /// <summary>Ovládací prvek container pro zobrazení formátu textu.</summary>
    public class Txt : Div
    {
        /// <summary>Definice textu pro zobrazení.</summary>
        public string text { get; set; }

        /// <summary>Definice textu z objektu Intro pro zobrazení.</summary>
        public string textSrc { get; set; }

        /// <summary>True - definuje text z Texts.GetOpt, false - z Texts.Get...</summary>
        public bool isOpt { get; set; }
       
        protected override void RenderContents(HtmlTextWriter w)
        {
            string s;
            // A non-empty textSrc takes precedence, and text is then ignored.
            if (Strings.IsNullOrEmpty(textSrc))
            {
                s = text;
            }
            else
            {
                try
                {
                    // isOpt picks Texts.GetOpt instead of Texts.Get.
                    s = isOpt ? Texts.GetOpt(textSrc) : Texts.Get(textSrc);
                }
                catch (TextException ex)
                {
                    throw new TestException(ex.Message +  " (control Txt in {0})", ControlUtils.AspContainer(this));
                }
            }

            // A null s writes nothing.
            w.Write(s);
        } //RenderContents

    } //Txt
}
