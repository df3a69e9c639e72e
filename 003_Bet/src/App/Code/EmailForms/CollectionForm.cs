/*
 * An EmailForm whose mode is always EmailFormMode.CollectionOnly; everything else is inherited.
 * ParseChildren(true) makes nested markup be parsed as properties.
 */
using System.Security.Cryptography;
using System.Web.UI;

using Bet.AppBase;
using Bet.AppBase.UI;
using Bet.JellyPot.Admin;
using static Bet.JellyPot.Admin.JsJellyLib;
using Bet.JellyPot.CmsFieldTypes;
using GalviRen;

using HtmlControl = System.Web.UI.HtmlControls.HtmlGenericControl;
using System.Web;
using Bet.JellyPot.UploadFileJQ;

namespace Bet.JellyPot.UI.EmailForms {
	/// <summary>
	/// EmailForm v režimu <see cref="EmailFormMode.CollectionOnly" />.
	/// </summary>
	[ParseChildren(true)]
	public class CollectionForm: EmailForm {

		/// <summary>Režim prohlížení formuláře.</summary>
		public override EmailFormMode mode {
			get {
				return EmailFormMode.CollectionOnly;
			}
		}

	}

}
