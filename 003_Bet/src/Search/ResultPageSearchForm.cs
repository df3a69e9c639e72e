/*
 * Renders a search box prefilled with the current search phrase and a submit button. The button
 * label comes from the configured text value or text node, or else from the language's default
 * search-button text.
 */
using System;
using System.Web.UI;
using Bet.JellyPot.Search;
using GalviRen;

namespace Bet.JellyPot.UI.Search
{
	public class ResultPageSearchForm : System.Web.UI.Control
	{
		#region setup a properties

		public String buttonTextSrc { get; set; }
		public String buttonTextValue { get; set; }

		protected string searchInputId { get { return "sq"; } }

		/// <summary>
		/// The input name is fixed as sq while the button name includes the control ID, e.g. sfbTop
		/// for ID Top.
		/// </summary>
		protected string searchButtonId { get { return String.Format("sfb{0}", this.ID); } }

		#endregion

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			TextControlUtils.CheckTextNodeVsLanguages(this, buttonTextSrc);
		}

		protected override void Render(HtmlTextWriter w)
		{
			String sphrase = SearchUtils.GetSearchPhrase();
			w.Write("<input type=\"text\" name=\"{0}\" class=\"searchInput\" value=\"{1}\" />",
				searchInputId, HtmlUtils.ToHtmlAttribute(sphrase));
			w.Write("<input type=\"submit\" name=\"{0}\" value=\"{1}\" class=\"searchButton\" />",
				searchButtonId, GetButtonDesc());
		}

		protected string GetButtonDesc()
		{
			String desc = TextControlUtils.GetText(this, buttonTextValue, buttonTextSrc);
			if (desc == null)
			{
				desc = SearchTexts.SearchButtonDesc(LangControlUtils.GetLangForControl(this));
			}
			return desc;
		}
	}
}
