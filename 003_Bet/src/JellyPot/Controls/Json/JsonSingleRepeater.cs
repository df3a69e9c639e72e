using System.Web.UI;
using GalviRen;
using System.Collections.Generic;
using System;
using System.Web.UI.WebControls;
using Bet.AppBase.UI;
using System.Collections;

namespace Bet.JellyPot.UI {

	/// <summary>
	/// Repeater pro json, vrací jen jedno vybrané pole iterované části a to bez ohledu na jeho obsah. Je to sice řekněme hack, ale je jednodušší a funkční kterýkoliv taktičtější přístup, navíc ve valné většince lze nahradit JsonRepeaterem a jeho datovou částí.
	/// </summary>
	public class JsonSingleRepeater : BaseSimpleRepeater, IJsonControl {

		protected List<JsValue> values;

		protected string _key;
		public string key {
			get {
				if (_key != null)
					return _key;
				return AjaxUtils.GetJsKey(source);
			}
			set {
				_key = value;
			}
		}

		public JsonSingleRepeater(): base() {
			values = null;
		}

		protected override void OnInit(EventArgs e) {
			base.OnInit(e);
			if (_key == null && source == null) {
				throw new CmsException("Control JsonSingleRepeater nema urcen atribut source, musi mit urcen atribut key.");
			}
		}


		/// <summary>
		/// Iterace přes datový zdroj kontrolu zjišťujícího hodnoty.
		/// </summary>
		public override void DataBind() {
			if (values == null) {
				values = new List<JsValue>();
				base.DataBind();
			}
		}

		public JsValue GetJsValue() {
			DataBind();
			return (JsValue)(values.ToArray());
		}       

		protected override void CreateItems(IEnumerable source) {
			int counter = 0;
			foreach (object dataItem in source)
				GetItemValues(dataItem, counter++);
		}

		protected void GetItemValues(object dataItem, int idx) {
			ITemplate itemTemplate = ItemTemplate;
			if (itemTemplate != null) {
				RepeaterItemExt item = new RepeaterItemExt(idx,ListItemType.Item, this);
				if (dataItem == null)
					dataItem = 0;
				item.DataItem = dataItem;
				itemTemplate.InstantiateIn(item);
				item.DataBind();
				JsValue res = AjaxUtils.GetJsSingleValue(item.Controls);
				if (res != null)
					values.Add(res);
			}
		}


	}
}
