using System;
using System.Collections.Generic;
using System.IO;
using System.Web;

using Bet.JellyPot.CmsFieldTypes;

using Glob = Bet.JellyPot.Glob;
using GalviRen;


namespace Bet.JellyPot
{
	public class Field: IField
	{
		protected LangValues _value;
		protected CmsFieldType _type;

		public CmsFieldType Type { get { return _type; }}

		public Language[] GetLangs() { return _value.GetLangs(); }
		
		/* \brief Vrati hodnotu pole.
		 * \param lang Jaka jazykova verze je pozadovana.
		 * \return Hodnota pole v pozadovane jazykove verzi. Pokud je typ nezavisly na jazyku, pak je pozadavek na jazykovou verzi ignorovan.
		 */
		public string Value(Language lang) {
			if(_type.typeName == CmsFieldTypeName.Const)
				return ((ConstType)_type).constValue;
			return _value.GetValue(lang);
		}
		
		/* \brief Vrati hodnotu pole jako libovolny typ - retezcova reprezentace bude upravena dle typu, napr. bool, int, decimal a datum dostanou svoji spravnou hodnotu. U ostatnich se da ocekavat nula, pokud je typ cislo (napr. URL) nebo null pokud je libovolny typ. Nevraci tedy puvodni vlozenou hodnotu.*/
		public object RealValue(Language lang)
		{
			return _type.RealValue(_value.GetValue(lang));	
		}
		
		/* \brief Vrati hodnotu pole naformatovanou dle instrukci obsazenych v referovanem typu a dle pozadovaneho formatu.
		 * \param lang Jazykova verze pozadovane hodnoty. Je ignorovana v pripade neteroprodukujiciho typu.
		 * \param formatName Jmeno formatu, ktery ma byt pouzit (viz atribut format v XML nastaveni typu). Pokud zde je <emp>null</emp> nebo <emp>""</emp>, pak je pouzit format <emp>default</emp>. Pokud format obsahuje vice alternativ, pak je pouzita vzdy prvni.
		 * 
		 * Formatovani je v podstate jen substituce podretezcu. Predpokladam zde tedy, ze format obsahuje nejakou cast z tabulky nasledujicich substituci:
		 * 
		 * <b>Pole je bool</b>
		 * <list type="table">
		 * <listheader>
		 *   <term>Pattern</term><description>Popis</description>
		 * </listheader>
		 * <item><term>{Bool}</term><description>'yes' (je li hodnota true), 'no' (je li hodnota 'false')</description></item>
		 * </list>
		 * 
		 * <b>Pole je text, tinytext nebo simpletext</b>
		 * <list type="table">
		 * <listheader>
		 *   <term>Pattern</term><description>Popis</description>
		 * </listheader>
		 * <item><term>{Value}</term><description>Do/From CmsText/CmsTinyText: Nezmenena hodnosta pole.<br/>Do/From CmsSimpleText: Escapovane entity, nl2br, znacky p pro kazdy odstavec, zvyraznene hromadne akce atd...</description></item>
		 * <item><term>{HtmlAttr}</term><description>Zpetne-dopredna transformace predchoziho formatu s kompletnim vstupem do atributu (na obsah hodnoty musi byt aplikovano Strings.HtmlEncode(value).</description></item>
		 * <item><term>{Trim}</term>
		 *  <description>
		 *    Typ s textem je mozne omezit na pozadovanou delku do CmsTinyText a ukoncit tri teckami. Priklad: <c>&lt;input class="std" name="{NameAttr}" value="{HtmlAttr}" size="100" maxlength="{TrimAttr}" /&gt;</c>. Trimovani textu je provedeno na serveru. Vstupni parametr v souboru je prave maximalni delka retezce, kterou lze nacitat rovnou do tabulky, ve ktere je pouzit zmineny CmsTinyText - tj. 255 znaku.
		 *  </description>
		 * </item>
		 * </list>
		 * 
		 * <b>Pole je File</b>
		 * <list type="table">
		 * <listheader>
		 *   <term>Pattern</term><description>Popis</description>
		 * </listheader>
		 * <item><term>{Url}</term><description>Emituje URL adresu souboru</description></item>
		 * <item><term>{Value}</term><description>Nazev souboru v jeho druhovem podadresari s nazvem puvodniho souboru. V pripade prazdneho souboru: "".</description></item>
		 * </list>
		 * 
		 * <b>Pole je Img</b>
		 * <list type="table">
		 * <listheader>
		 *   <term>Pattern</term><description>Popis</description>
		 * </listheader>
		 * <item><term>{Url}</term><description>Emituje URL adresu rozmeru {Width}x{Height} s orezem {Crop}.</description></item>
		 * <item><term>{Value}</term><description>Emituje URL adresu zdrojovou obrazku.</description></item>
		 * <item><term>{DimensionsAttr}</term><description>Dva atributy width="{Width}" height="{Height}".</description></item>
		 * </list>
		 * 
		 * <b>Pole je FileCollection</b>
		 * <list type="table">
		 * <listheader>
		 *   <term>Pattern</term><description>Popis</description>
		 * </listheader>
		 * <item><term>{Count}</term><description>Vrati pocet souboru v kolekci.</description></item>
		 * </list>
		 * 
		 * <b>Pole je ImgCollection</b>
		 * <list type="table">
		 * <listheader>
		 *   <term>Pattern</term><description>Popis</description>
		 * </listheader>
		 * <item><term>{Count}</term><description>Vrati pocet obrazku v kolekci.</description></item>
		 * </list>
		 * 
		 * <b>Pole je ReferenceCollection</b>
		 * <list type="table">
		 * <listheader>
		 *   <term>Pattern</term><description>Popis</description>
		 * </listheader>
		 * <item><term>{Count}</term><description>Vrati pocet referovanych kolekci.</description></item>
		 * </list>
		 */
		public string FormatedValue(Language lang, string formatName) {
			if (_type == null) return "";
			return _type.Format(lang, Value(lang), formatName);
		}
		
		/* Totez jako FormatedValue, ale formatovana hodnota je napr. a) emailova adresa je prelozena do HTML-encode entit, 
		 * b) url adresa je prelozena do HTML-encode entit. */
		public string FormatedAdminValue(Language lang, string formatName) {
			if (_type == null) return "";
			return _type.FormatAdmin(lang, Value(lang), formatName);
		}

		/* Vraci 1, -1, 0 podle toho jestli tento prvek pole je vetsi, mensi nebo stejny nez dany prvek.
		 * Vyjimky pri ruznych typech poli.
		 * T1 */
		public int CompareWith(Language lang, IField f) {
			if(_type.typeName != f.Type.typeName)
				throw new CmsException("Nelze porovnavat hodnoty poli ruznych typu.");
			string thisValue = Value(lang);
			string fValue = f.Value(lang);
			return _type.CompareWith(thisValue, fValue);
		}
		#region Static
		
		internal static Field GetNew(CmsFieldType type, LangValues values)
		{		
			return new Field(type, values);
		}
		
		protected Field(CmsFieldType type, LangValues values)
		{
			if(type == null ) throw new ArgumentNullException("type");
			_value = values;
			_type = type;
		}

		public static Field EmptyField { get {
				return new Field(EmptyType.Get(), LangValues.FromString(LangDepend.None, ""));
			}
		}

		/*  Odpovidajici metody pro neformatovane ziskani hodnot z typu s vlastnostmi podporujicu interni a zobrazovane hodnoty. */
		/* Prevezme rozhrani IField a detekuje se, zda je typ jazykove zavisly. Pokud ano, pak vyhodi vyjimku.
		 * \return Vrati to same co <c>f.Value(Language.Empty)</c>.
		 */
		internal static string InnerValueOf(IField f) {
			if(f.Type.langDepend != LangDepend.None && f.Type.langDepend != LangDepend.Items)
				throw new CmsException("Nelze zjistovat interni hodnotu jazykově závislého typu (pole {0}).", f.Type.fieldName);
			return f.Value(Language.Empty);
		}
		/* Prevezme rozhrani IField a zabali vsechny hodnoty pole do pole. Pokud je pole 
		 * zavisle na jazyce, pak pres vsechny, jinak jen jeden prvek.*/
		internal static string[] InnerValuesOf(IField f) { // Pouze v RefTables
			List<string> res = new List<string>();
			if(f.Type.langDepend == LangDepend.None || f.Type.langDepend == LangDepend.Items)
				res.Add(f.Value(Language.Empty));
			else
				foreach(LangDefinition ld in LangUtils.GetLangDefinitions())
					res.Add(f.Value(ld.lang));
			return res.ToArray();
		}
		#endregion
	}
}
