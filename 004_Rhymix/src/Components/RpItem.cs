/*
 * Sets the item's Text from its bound value. A non-empty FormatMethod overrides everything else. A
 * null value shows Null, then Nula, then an empty string. Other values may gain sign-based CSS
 * classes before being formatted with format and Nula.
 */
using GalviRen;

namespace Bet.AppBase.UI
{
	public class RpItem : RpItemInternal
	{
		public Formats format
		{
			get { return _format; }
			set { _format = value; }
		}

		public string Nula { get; set; }

		public string Null { get; set; }

		public string NegativeClass { get; set; }

		public string PositiveClass { get; set; }

		public string FormatMethod { get; set; }

		protected Formats _format;

		protected override void FormatContent(object contentItem)
		{
			if (FormatMethod != null && FormatMethod != "")
			{
				// Returns straight away, so with a FormatMethod the null texts and the sign
				// classes are never applied.
				Text = Intro.MethodText(FormatMethod, ControlUtils.AspContainer(this), contentItem, this);
				return;
			}

			if (contentItem == null)
			{
				Text = Null ?? Nula ?? "";
				return;
			}

			// Each class is appended to the existing CssClass after a space, not swapped for it.
			if (NegativeClass != null && contentItem.ToDec(1) < 0)
				CssClass += " " + NegativeClass;
			if (PositiveClass != null && contentItem.ToDec(0) > 0)
				CssClass += " " + PositiveClass;

			Text = FormatUtils.Format(contentItem, format, Nula);
		}
	}
}
