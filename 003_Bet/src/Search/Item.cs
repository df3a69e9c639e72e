using System;
using GalviRen;
using System.Web.UI;
using Bet.AppBase.UI;
using Bet.JellyPot.Search;

namespace Bet.JellyPot.UI.Search
{
	[System.Web.UI.ParseChildren(true)]
	public class Item : BaseElem
	{
		protected String _text;
		protected bool _isDataBinded;

		#region Properties

		public String fields { get; set; }

		public bool allowEmptyAssign { get; set; }


		public bool Allways { get; set; }	//controll bude zobrazen vždy - při prázdné hodnotě bude v elementu &nbsp;

		public String Format { get; set; }

		//Nemusí být uvedeno (pak bude default span)
		public String Tag { get { return this._tag; } set { this._tag = value; } }

		#endregion Properties

		#region Instalace

		public Item()
		{
			this._defaultTag = "span";	//výchozí hodnota
			this._selfClosing = false;
			this._isDataBinded = false;
		}

		protected override void OnPreRender(EventArgs e)
		{
			if (!_isDataBinded)
				PripojData();
		}

		protected override void OnDataBinding(EventArgs e)
		{
			//nejtypičtější volání
			if (!_isDataBinded)
				PripojData();
		}
		#endregion Instalace

		protected void PripojData()
		{
			_isDataBinded = true;
			//získej data-item
			object item = null;
			{
				IDataContainer dc = Bet.AppBase.UI.ControlUtils.DataContainer(this);
				if (dc != null)
					item = dc.DataItem;
			}
			if (item != null && item is SearchResult)
			{
				SearchResult r = (SearchResult)item;
				CheckFields(r.searchDefinition.fields);
				_text = CalculateValue(r.v);
				if (Allways && (this._text == null || this._text == ""))
					this._text = "&nbsp;";
			}
			else
				throw new CmsException("Control Search.Item musí být umístěn v rámci SearchSimpleRepeateru.");
		}

		/// <summary>
		/// Zajistí že název pole je existující v rámci prohledávaných polí a má odpovídající typ - jinak vyhodí výjimku s chybami.
		/// </summary>
		/// <param name="prohledavanaPole">prohledávaná pole</param>
		protected void CheckFields(SearchFields prohledavanaPole)
		{
			ErrCol errs = SearchUiUtils.CheckFields(prohledavanaPole, this.fields, allowEmptyAssign);
			if (errs.isErrs)
				ZobrazVyjimku(errs);
		}

		protected string CalculateValue(Variable v)
		{
			IField iVar = SearchUiUtils.GetField(v, this.fields);
			if (iVar != null)
				return iVar.FormatedValue(LangControlUtils.GetLangForControl(this), this.Format);
			return "";
		}

		protected void ZobrazVyjimku(ErrCol errs)
		{
			String msg = Strings.Join(Environment.NewLine, errs.errMsgs);
			throw new CmsException("Chyba parsování controlu Search.Item{0}{0}{1}", Environment.NewLine, msg);
		}

		protected override void RenderContents(HtmlTextWriter w)
		{
			w.Write(this._text);
		}
	}
}
