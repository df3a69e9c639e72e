using System;
using System.Web;
using System.Web.UI;
using Bet.AppBase;
using Bet.AppBase.UI;
using Bet.JellyPot.Search;
using GalviRen;

namespace Bet.JellyPot.UI.Search
{
	/// <summary>
	/// Defaultní html tag je span
	/// </summary>
	public class Count: BaseElem
	{
		protected	bool	_isDataBinded;		// vazba je provedena

		public	bool	Allways{	get;	set;	}	//controll bude zobrazen vždy - při prázdném textu bude v elementu &nbsp;

		public String Tag { get { return this._tag; } set { this._tag = value; } }
		//krom výchozího a případně Defaultního textu muže existovat pro různý počet záznamů několik alternativ textu
		//v případě nenalezení odpovídajícího textu se vrátí ten bez ``-[number]`` nebo přesněji bez ``[number]``
		//v podporovaném nalezne ``tag``, ``tag-0`` pro empty recordset, ``tag-1``, ``tag-2``, ``tag-5``
		public String textValue { get; set; }
		public String textNode { get; set; }

		public Count()
		{
			this._defaultTag = "span";	//výchozí hodnota
			this._selfClosing = false;
			this._isDataBinded = false;
		}
		#region Setup

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			TextControlUtils.CheckTextNodeVsLanguages(this, this.textNode);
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
		#endregion Setup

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
			SearchResultCol src = null;
			if (item != null && item is SearchResult)
			{
				src = ((SearchResult)item).parentCollection;
			}
			else if (item != null && item is SearchResultCol)
			{
				src = (SearchResultCol)item;
			}
			if (src != null)
			{
				String text = this.textValue;
				if (textNode != null)
					text = GetText(src.Count);

				if (text == null)
					text = SearchTexts.ResultCount(LangControlUtils.GetLangForControl(this), src.Count);

				text = text.Replace("{count}", src.Count.ToString());
				text = text.Replace("{phrase}", HttpUtility.HtmlEncode(src.searchDefinition.phrase));
				this.textValue = text;
				if (Allways && (this.textValue == null || this.textValue == ""))
					this.textValue = "&nbsp;";
			}
			else
				throw new CmsException("Control Search.Count musí být umístěn v rámci SearchSimpleRepeateru.");
		}

		//vrací text z nodu vyhodnocujici i ``-1``, ``-2`` pro dva až čtyři, ``-0`` pro nulu a ``-5`` pro pet a více
		protected string GetText(int count)
		{
			Language lng = LangControlUtils.GetLangForControl(this);
			String textOut = null;
			if (count > 4)
			{
				textOut = TextUtils.GetText(lng, this.textNode + "-5");
				if (textOut == null)
					count = 2;
			}
			if (count == 2 || count == 3 || count == 4)
			{
				textOut = TextUtils.GetText(lng, this.textNode + "-2");
				if (textOut == null)
					count = 1;
			}
			if (count == 1)
			{
				textOut = TextUtils.GetText(lng, this.textNode + "-1");
			}
			if (count == 0)
			{
				textOut = TextUtils.GetText(lng, this.textNode + "-0");
			}
			//vzpuštěné řízení je odesláno do výchozího textu
			if (textOut == null)
				textOut = TextUtils.GetText(lng, this.textNode);
			if (textOut == null)
			{
				String msg = String.Format("Tag {0} not exist in TextFile {1}.config ({2} control in {3})", this.textNode, lng.name, this.GetType().Name, ControlUtils.AspContainer(this));
				if (Glob.runMode == RunMode.Development)
					throw new CmsArgumentException(msg);
				else
				{
					ErrorStruct eStruct = new ErrorStruct(ErrType.Should, "Missing text", msg);
					ErrorHandler.Current.EvidujChybu(eStruct);
				}
			}

			return textOut;
		}

		protected override void RenderContents(HtmlTextWriter w)
		{
			w.Write(this.textValue);
		}
	}
}
