/*
 * Exposes a data-bound Item as JSON: GetJsValue binds and renders the control and returns that
 * text as the value, keyed by an explicit key or one derived from field.
 */
using GalviRen;
using Bet.AppBase.UI;

namespace Bet.JellyPot.UI {
	/// <summary>
	/// Control výpisu elementu do JAXON objektu<br/>
	/// <![CDATA[
	/// A:{1:2, 3:4}
	/// ]]>
	/// </summary>	
	public class JsonItem : Item, IJsonControl {

		protected string _key;
		public string key {
			get {
				if (_key != null)
					return _key;
				return AjaxUtils.GetJsKey(this.field);
			}
			set {
				_key = value;
			}
		}

		public JsValue GetJsValue() {
			DataBind();
			string key = RenderUtils.Render(this);
			JsValue res = (JsValue)key; 
			return res;
		}
	
	}
}
