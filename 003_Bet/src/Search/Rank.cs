/*
 * Writes the rank of the current search result as text, in a span unless another tag is set.
 * Binding runs once, from data binding or, failing that, at PreRender.
 */
using System;
using System.Web.UI;
using Bet.AppBase.UI;
using Bet.JellyPot.Search;
using GalviRen;

namespace Bet.JellyPot.UI.Search
{
	public class Rank : BaseElem
	{
		protected	string	_text;
		protected	bool	_isDataBinded;

		public Rank()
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

		protected void PripojData()
		{
			// Set first so the guarded callers skip any later call.
			_isDataBinded = true;
			//získej data-item
			object item = null;
			{
				IDataContainer dc = Bet.AppBase.UI.ControlUtils.DataContainer(this);
				if (dc != null)
					item = dc.DataItem;
			}
			// The is test is false for null, so a missing data item throws as well.
			if (item is SearchResult)
			{
				SearchResult r = (SearchResult)item;
				_text = r.rank.ToString();
			}
			else
				throw new CmsException("Control Search.Rank musí být umístěn v rámci SearchSimpleRepeateru.");
		}


		protected override void RenderContents(HtmlTextWriter w)
		{
			w.Write(this._text);
		}
	}
}
