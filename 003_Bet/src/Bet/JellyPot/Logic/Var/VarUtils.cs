using System;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;

using GalviRen;


namespace Bet.JellyPot
{
	/// <summary>
	/// Pomocná třída, metody se používají v admin a frontend
	/// </summary>
	public class VarUtils
	{

		/// <summary>
		/// Ochrana konstruktoru.
		/// </summary>
		protected VarUtils() 
		{}

		//konverzní funkce z db do gui (a naopak)

		/// <summary>
		/// (Frontend i admin)
		/// Kontrola existence root proměnné (uzlu /Vars//Var).    
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		internal static bool IsRootVariableExists(string name)
		{
			XmlNode node = SiteConfig.Current.GetNode("/Vars//Var[@name=\"{0}\"]", name);
			return node != null;
		}

		/// <summary>
		/// (Frontend i admin)
		/// Vrací titulek proměnné.
		/// </summary>
		/// <remarks>
		/// Vrací pouze titulky dané proměnnou (ne jejich rodičů)
		/// </remarks>
		public static string GetVariableTitle(Variable v)
		{
			string title = "";
			if (v.isRootVariable)
			{
				title = SiteConfig.Current.GetNodeValue("/Vars//Var[@name=\"{0}\"]/@title", v.name);
			}
			if (title == "")
			{
				title = SiteConfig.Current.GetNodeValue("/Types/Type[@name=\"{0}\"]/@title", v.varType.name);
			}
			if (v.isRootVariable && title == "")
			{
				title = v.name;
			}
			if (title == "")
			{
				title = v.varType.name;
			}

			return title;
		}


		/// <summary>
		/// (Frontend i admin)
		/// Vrací desc proměnné.
		/// </summary>
		/// <remarks>
		/// Vrací pouze desc dané proměnnou (ne jejich rodičů)
		/// </remarks>
		public static string GetVariableDesc(Variable v)
		{
			string desc = "";
			if (v.isRootVariable)
			{
				desc = SiteConfig.Current.GetNodeValue("/Vars//Var[@name=\"{0}\"]/@desc", v.name);
			}
			if (desc == "")
			{
				desc = SiteConfig.Current.GetNodeValue("/Types/Type[@name=\"{0}\"]/@desc", v.varType.name);
			}

			return desc;
		}


		/// <summary>
		/// (Frontend i admin)
		/// Kontroluje, zda je proměnná editovatelná.
		/// </summary>
		internal static bool isEditingAllowed(XmlElement x)
		{
			return Glob.User.HaveEditRights(x);
		}


		
		/// <summary>
        /// (Frontend i admin)
		/// <para>Formátuje VF položky pro zobrazení do <tag>TR</tag> resp. do <tag>TD</tag>.</para>
		/// </summary>
		/// <param name="itemFormat">Formát, který je aplikován pro položky (viz /Var/Type_-_Item/@itemformat v konfiguraci).</param>
		/// <returns></returns>
		public static string ItemFormat(Language lang, Variable v, string itemFormat)
		{ return ItemFormat(lang, v, itemFormat, null, true); }

        /// <summary>
        /// (Frontend i admin)
        /// <para>Formátuje VF položky pro zobrazení do <tag>TR</tag> resp. do <tag>TD</tag>.</para>
        /// </summary>
        /// <param name="itemFormat">Formát, který je aplikován pro položky (viz /Var/Type_-_Item/@itemformat v konfiguraci).</param>
        /// <param name="writeStartTag">Obaluje na požádání tag TD po tempát - vstupní formát (pozor, tohle se neo7etřuje v SiteConfigu).</param>
        /// <returns></returns>
		public static string ItemFormat(Language lang, Variable v, string itemFormat, bool writeStartTag)
		{ return ItemFormat(lang, v, itemFormat, null, writeStartTag); }

		/// <summary>
        /// (Frontend i admin)
        /// <para>Formátuje VF položky pro zobrazení do <tag>TR</tag> resp. do <tag>TD</tag>.</para>
        /// </summary>
        /// <param name="itemFormat">Formát, který je aplikován pro položky (viz /Var/Type_-_Item/@itemformat v konfiguraci).</param>
        /// <param name="writeStartTag">Obaluje na požádání tag TD po tempát - vstupní formát (pozor, tohle se neo7etřuje v SiteConfigu).</param>
        /// <param name="emptyText">Text, který se napíše, pokud by bylo pole prázdné (null znamená výchozí hodnota EmptyItemText).</param>
        /// <returns></returns>
		public static string ItemFormat(Language lang, Variable v, string itemFormat, string emptyText, bool writeStartTag)
		{
			string result = "";

			if (itemFormat == null || itemFormat == "")
			{
				result = SimpleFormat(lang, v).Trim();
				if (result == "")
				{ result = emptyText == null ? EmptyItemText : emptyText; }
			}
			else
			{
				string[] items = Strings.SplitAndTrim(itemFormat, "|");
				//pro vsechny polozky z formatu zjisti, zda formatovacim polem neni promenna a pokud ano 
				//pouzije formatovane pole promenne
				ReplaceFields(lang, v, items);

				//pokud je format prazdny nebo vsechny polozky prazne (*) polozku nahradi emptyzaMain
				if (Strings.CoalesceEmpty(items) == "") 
				{ items[0] = emptyText == null ? EmptyItemText : emptyText; }

				result = Strings.Join("</td><td>", items);
			}

			if (writeStartTag)
			{ result = "<td>" + result + "</td>"; }

			return result;
		}


		/// <summary>
		/// Formátuje text do jedné buňky tabulky. Pokud je specifikován format, pak musi být formát ve tvaru "A | B | C" (ne jako při původní implementaci, kdy to obsahovalo typy) a každá z položek bude v jedné buňce
		/// </summary>
		/// <param name="itemFormat">formát výpisu, jednotlivé buňky jsou odděleny svislou čarou</param>
		/// <param name="emptyText">text pro nevyplněné pole</param>
		/// <param name="writeStartTag">pokud je vzrot true, celý text je ||nahrazen||<br /><code>&lt;td&gt;<em>text</em>&lt;/td&gt;</code></param>
		/// <returns></returns>
		public static string EmptyRowFormat(string itemFormat, string emptyText, bool writeStartTag)
		{
			string result = "";
			//následující kus kódu je kopií ItemFormat(Language, Variable, string, string, bool)
			//jediným rozdílem je, že není potřeba Language a Variable a tak se allokace pro něj předchází.
			if (itemFormat == null || itemFormat == "")
			{
				result = emptyText;
			}
			else
			{
				string[] items = Strings.SplitAndTrim(itemFormat, "|");
				for (int i = 0; i < items.Length; i++)
				{
					items[i] = emptyText;
				}
				result = Strings.Join("</td><td>", items);
			}
			if (writeStartTag)
			{
				result = "<td>" + result + "</td>";
			}
			return result;
		}


		/// <summary>
        /// (Frontend i admin)
		/// <para>Používa se pro combo edit.</para>
		/// </summary>
		public static string ComboFormat(Language lang, Variable v, string itemFormat)
		{
			string result = "";

			if (itemFormat == null || itemFormat == "")
			{
				result = SimpleFormat(lang, v).Trim();
				if (result == "")
				{ result = EmptyComboText; }
			}
			else
			{
				string[] items = Strings.SplitAndTrim(itemFormat, "|");
				//pro vsechny polozky z formatu zjisti, zda formatovacim polem neni promenna a pokud ano 
				//pouzije formatovane pole promenne
				ReplaceFields(lang, v, items);

				//pokud je format prazdny nebo vsechny polozky prazne (*) polozku nahradi emptyzaMain
				if (Strings.CoalesceEmpty(items) == "") 
				{ result = EmptyItemText; }
				else
				{ result = Strings.Join(" - ", items); }
			}

			//vyhod HTML tagy
			result = HtmlUtils.RemoveAllTags(result);

			return result;
		}


		/// <summary>
		/// Text, který je zobrazen pokud se jedná o prázdnou hodnotu (ddlemptystr pro komponentu). Při jeho přizpůsobování si dávejte pozor na ComboFormatter.
		/// </summary>
		protected static string EmptyItemText
		{
			get { return String.Format("<span style=\"color:#999;\">&mdash;&nbsp;{0}&nbsp;&mdash;</span>", TextUtils.GetAdminText("Variables/EmptyItem")); }
		}


		/// <summary>
		/// Hodnota pro nevybraný item v combu (ddlunknownstr
		/// </summary>
		protected static string EmptyComboText
		{
			get { return String.Format("-- {0} --", TextUtils.GetAdminText("Variables/EmptyCombo")); }
		}


		/// <summary>
		/// Regulární výraz na hledání polí proměnných ve formátovacím řetězci
		/// </summary>
		internal static Regex reItemFormat = new Regex(@"{(?<pole>[A-Za-z0-9-_.\[\]]+)(:(?<format>[A-Za-z0-9-_]+)){0,1}}", RegexOptions.Compiled);

	
		/// <summary>
		/// Nahradí za každý výskyt vnořené proměnné / atributu z jejího value. Format je osazen do Field::FormatedAdminValue
		/// </summary>
		/// <param name="items">Jednotlivé HTML buňky, kde se texty zpracovávane</param>
		protected static void ReplaceFields(Language lang, Variable v, string[] items)
				{
					for (int i = 0; i < items.Length; i++)
					{
						string item = items[i];
						int offset = 0;

						foreach (Match m in reItemFormat.Matches(item))
						{
							string pole = m.Groups["pole"].Value;
							string format = m.Groups["format"].Value;
							string newValue = "";

							IField f = v.GetField(pole, NotFoundMode.Undefined);
							if (f.Type.isEmptyType && pole.IndexOf(".") > -1)
							{
								string[] vf = PathUtils.SplitVF(PathUtils.JoinVF(v.name, pole));
								f = Variable.Get(vf[0]).GetField(vf[1], NotFoundMode.Undefined);
							}

							if (!f.Type.isEmptyType)
							{
								newValue = f.FormatedAdminValue(lang, format);
							}
							//PROVEDENI NAHRADY V RETEZCI
							item = item.Substring (0, m.Index + offset) + newValue + Strings.Substring_ext(item, m.Index + m.Length + offset, 0);
							offset += newValue.Length - m.Length;
						}

						items[i] = item.Trim() ;
					}
				}

		/// <summary>
		/// Jednoduše formátuje jednu proměnnou pomocí funcí JellyPot::Field::FormatedValue() a FormatedAdminValue().
		/// <para>Funkci používají funkce <see cref="ItemFormat(Language, Variable, string)">VarUtils.ItemFormat</see> a
		/// <see cref="ComboFormat(Language, Variable, string)">VarUtils.ComboFormat</see>.</para>
		/// </summary>
		// jednoduché formátování - první pole typu field
		protected static string SimpleFormat(Language lang, Variable v)
		{
			string pole = "";
			foreach (CmsFieldType ct in v.varType)
			{
				if (ct.isFieldType)
				{ pole = ct.fieldName; break; }
			}
			string result = "";
			if (pole != "")
				result = v.GetField(pole).FormatedAdminValue(lang, "");

			return result;
		}


		/// <summary>
		/// Funkce vrátí otce zadané proměnné (při aktuálním stavu databáze)
		/// </summary>        
		public static Variable GetTreeParent(Variable v)
		{
			if (v.parentColName == "") { return null; } // proměnné s neznámým rodičem nemají rodiče
			Collection col = Collection.GetTree(Language.Empty, v.parentColName);
			Variable result = col.GetById(col.treeInfo(v.id).parentId);
			return result;
		}		
	}
}
