using System.Web.UI;
using GalviRen;
using System;
using Bet.AppBase.UI;

namespace Bet.JellyPot.UI {

	/// <summary>
	/// Div pro jason, pouze jako pojmenovací kontener. Generuje chybovou hlášku, pokud není atribut **key** nastaven.
	/// </summary>
	public class JsonGroup : Control, IJsonControl {

		/// <summary>
		/// Jméno proměnné, do které se toto asociativní pole uloží.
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
			return (JsValue)(JsObject)AjaxUtils.GetJsonContent(Controls);
		}


	}
}
