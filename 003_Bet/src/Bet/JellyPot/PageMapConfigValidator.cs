/*
 * Checks the page map configuration against site.config and the disk. Each type named under /Types
 * must also be defined in site.config, each PageSlugs language must be defined, and each mapped
 * page must exist as a file under the application path.
 */
using System.IO;
using System.Web;
using System.Xml;

using GalviRen;

namespace Bet.JellyPot {
	internal class PageMapConfigValidator: AConfigValidator {

		internal PageMapConfigValidator(): base(Cfg.PageMap)
		{}

		internal override void Verify(bool skipOuterErrors)
		{
			// This is set before any check runs, so the AddOuterErr calls below see the value
			// passed to this call.
			this.skipOuterErrors = skipOuterErrors;

			// Typy musí být definovány v site.config
			foreach (XmlElement x in PageMapConfig.Current.GetNodes("/Types/Type")) {
				string name = XmlUtils.Attribute(x, "name");
				if (SiteConfig.Current.GetNode("/Types/Type[@name=\"{0}\"]", XmlUtils.ToXmlAttribute(name)) == null)
					errs.Add("Typ *{0}* není v site.config definován.", name);
			}

			// Jazyky aliasů stránek musí být definovány
			foreach (XmlElement x in PageMapConfig.Current.GetNodes("/PageSlugs/Language")) {
				if (!LangUtils.isLangDefined(XmlUtils.Attribute(x, "lang")))
					errs.Add("Jazyk *{0}* v PageSlugs není v site.config definován.", XmlUtils.Attribute(x, "lang"));
			}

			// Stránky mapy musí existovat na disku
			foreach (XmlElement x in PageMapConfig.Current.GetNodes("/Pages//Page")) {
				string href = XmlUtils.Attribute(x, "href");
				// The href is appended to Glob.AppPath and mapped to a physical path through the
				// current request, so this check needs a live HttpContext.
				if (!File.Exists(HttpContext.Current.Server.MapPath(Glob.AppPath + href)))
					AddOuterErr("Stránka *{0}* uvedená v mapě stránek neexistuje.", href);
			}
		}
	}
}
