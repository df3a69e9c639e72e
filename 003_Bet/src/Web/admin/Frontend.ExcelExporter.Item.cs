/*
 * Excel export item that resolves its bound field through ControlUtils and the current language.
 * It then converts the value according to the field type before the base class writes it.
 */
using Bet.AppBase.ExcelUI;

using Bet.JellyPot.UI;
using Bet.JellyPot;
using GalviRen;

namespace Bet.JellyPot.ExcelUI
{
    public class Item : Bet.AppBase.ExcelUI.Item, IContainerable, ILangContainerable
    {
		public string container
		{
			get;
			set;
		}

		protected override object GetContentItem(object dataItem)
		{
			IField f = null;
			f = ControlUtils.GetField(this, field);

			object res = null;

			Language lang = LangControlUtils.GetLang(this);

			try
			{
				if (f.Type is CmsFieldTypes.BoolType)
					res = f.RealValue(lang);
				else if (f.Type is CmsFieldTypes.IntType)
				{
					int? vv = (int?)f.RealValue(lang);
					// Null ints, and likewise decimals below, become an empty string rather than
					// null.
					res = vv == null ? "" : (object)vv;
				}
				else if (f.Type is CmsFieldTypes.DecimalType)
				{
					decimal? vv = (decimal?)f.RealValue(lang);
					res = vv == null ? "" : (object)vv;
				}
				else if (f.Type is CmsFieldTypes.DateType || f.Type is CmsFieldTypes.DateTimeType)
					res = f.RealValue(lang);
				else if (f.Type is CmsFieldTypes.SimpleTextType)
					res = HtmlUtils.RemoveAllTags(f.FormatedValue(lang, null));
				else
					res = f.Value(lang);
			}
			catch (CmsFormatException ex)
			{
				// Rethrown with the ASP container appended to the message, so the failing item can
				// be located.
				throw new CmsFormatException(ex, "{0} (Item in {1})", ex.Message, ControlUtils.AspContainer(this));
			}

			return res;
		}
	}
}
