using System.Web.UI;
using GalviRen;
using Bet.AppBase.UI;

namespace Bet.JellyPot.UI {
	public class JsonSecureRegion : BaseContainerable, IContainerable, ISecureConteinerableControl, IJsonControl {

		public bool skipValidation {
			get {
				return false;
			}
		}

		public string visibleFor { get; set; }

		public string hiddenFor { get; set; }

		public JsonSecureRegion() {
		}
		/// <summary>
		/// Slouží k převzetí a poskládání celého JSON objektu obsaženého v daném regionu
		/// znázorněno ve zdrojovém kódu následovně
		/// <![CDATA[
		///  GetJsonValues -> if (SecureControlUtils.VyhodnotPrava(this))
		/// ]]>
		/// </summary>
		internal Json GetJsonValues() {
			if (SecureControlUtils.VyhodnotPrava((ISecureConteinerableControl)this)) {
				Json json = AjaxUtils.GetJsonContent(Controls);
				return json;
			} else
				return null;
		}


		/// <summary>
		/// Slouží k předání těch prvků z regionu, které jsou označeny jako single
		/// znázorněno ve zdrojovém kódu následovně
		/// <![CDATA[
		///  GetJsonSingleValue -> if (SecureControlUtils.VyhodnotPrava(this))
		/// ]]>
		/// </summary>
		internal JsValue GetJsonSingleValue() {
			if (SecureControlUtils.VyhodnotPrava((ISecureConteinerableControl)this)) {
				JsValue json = AjaxUtils.GetJsSingleValue(Controls);
				return json;
			} else
				return null;
		}


		#region Dummy methods
		protected override void SetContent() {}

		string IJsonControl.key {
			get { return null; }
		}
		JsValue IJsonControl.GetJsValue() {
			return null;
		}
		#endregion


	}

}
