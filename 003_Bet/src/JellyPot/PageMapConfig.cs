namespace Bet.JellyPot {
	using System.Web;
	using System.Xml;
	using GalviRen;
	using Bet.WebUtils;


	/// <summary>
	/// Mapa stránek (pagemap.config): strom stránek (/Pages, vnořené Page[@href] a virtuální skupiny Group[@name]),
	/// stránky pro zobrazení proměnných podle typu (/Types/Type) a aliasy stránek (/PageSlugs).
	/// </summary>
	public class PageMapConfig {

		public static IConfigFile Current {
			get { return Configs.Config(Cfg.PageMap) ; }
		}

		public static void Verify() {
			var v = new PageMapConfigValidator() ;
			v.Verify(Glob.runMode == RunMode.Release) ;
			v.ManifestErrors() ;
		}

		/// <summary>
		/// Zda stránka reqPath leží ve stromu stránek pod stránkou groupPath (nebo jí je),
		/// případně ve virtuální skupině virtualGroup.
		/// </summary>
		public static bool IsDescentant(string reqPath, string groupPath, string virtualGroup) {
			if( groupPath != null && Strings.Compare(reqPath, groupPath, Case.Insenzitive) ) return true ;
			foreach( XmlElement page in Current.GetNodes("/Pages//Page") ) {
				if( !Strings.Compare(XmlUtils.Attribute(page, "href"), reqPath, Case.Insenzitive) ) continue ;
				for( XmlNode n = page.ParentNode ; n is XmlElement ; n = n.ParentNode ) {
					if( groupPath != null && n.Name == "Page" && Strings.Compare(XmlUtils.Attribute(n, "href"), groupPath, Case.Insenzitive) ) return true ;
					if( virtualGroup != null && n.Name == "Group" && XmlUtils.Attribute(n, "name") == virtualGroup ) return true ;
				}
			}
			return false ;
		}

		/// <summary>
		/// Stránka, na níž se zobrazují proměnné daného typu (/Types/Type).
		/// </summary>
		public class TypeDefinition {
			/// <summary>Adresa stránky</summary>
			public string href { get ; private set ; }
			/// <summary>Cesta k proměnné, kterou je třeba zobrazit místo nalezené (".pole" relativně)</summary>
			public string takeAs { get ; private set ; }
			/// <summary>Cesta k proměnné, na kterou odkaz vede ("." sama, ".none" žádná)</summary>
			public string linkTo { get ; private set ; }
			/// <summary>Kotva odkazu; {arg} se nahradí hodnotou pole argField</summary>
			public string anchor { get ; private set ; }
			public string argField { get ; private set ; }

			/// <summary>
			/// Definice pro typ; přednost má definice s atributem lang daného jazyka. Null, když typ v mapě není.
			/// </summary>
			public static TypeDefinition GetForType(string typeName, Language lang) {
				XmlNode x = Current.GetNode("/Types/Type[@name=\"{0}\" and @lang=\"{1}\"]", XmlUtils.ToXmlAttribute(typeName), lang.name)
					?? Current.GetNode("/Types/Type[@name=\"{0}\" and not(@lang)]", XmlUtils.ToXmlAttribute(typeName)) ;
				if( x == null ) return null ;
				return new TypeDefinition() {
					href = XmlUtils.Attribute(x, "href"),
					takeAs = XmlUtils.Attribute(x, "takeAs"),
					linkTo = XmlUtils.Attribute(x, "linkTo"),
					anchor = XmlUtils.Attribute(x, "anchor"),
					argField = XmlUtils.Attribute(x, "argField")
				} ;
			}
		}
	}
}
