using System.Web.UI;
using GalviRen;
using System;
using Bet.AppBase.UI;

namespace Bet.JellyPot.UI {

	/// <summary>
	/// Div pro jason, kopiruje obsah mezi tagy do cilove promenne. Generuje chybovou hlášku, pokud není atribut **key** nastaven.
	/// </summary>
	public class JsonDiv : Div, IJsonControl {

		/// <summary>
		/// Jméno proměnné, do které se tento prvek uloží.
		/// <![CDATA[ jsonDiv o1.d1.q1 ]]>
		/// </summary>
		public string key { get; set; }

		protected override void OnInit(EventArgs e) {
			base.OnInit(e);
			if (key == null) {
				throw new CmsException("Control JsonDiv musi mit zadan atribut key.");
			}
		}

		public JsValue GetJsValue() {
			DataBind();
			string res= RenderUtils.Render(this);
			return (JsValue)res;
		}


	}
}
