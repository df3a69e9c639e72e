/*
 * A th header cell implementing ISortHead. It is made visible again at load. At pre-render it may
 * be hidden by the boolean property named in showWhen, read from the ASP container, and then
 * ManipulateMethod runs with no data item.
 */
using System;
using GalviRen;

namespace Bet.AppBase.UI
{
	public class SortHeadOff : Div, ISortHead
	{
		public string Field { get; set; }

		public int colSpan
		{
			// Stored as the colspan attribute.
			get { return getAtt("colspan").ToInt(1); }
			set { setAtt("colspan", value.ToString()); }
		}

		public string showWhen { get; set; }

		public SortHeadOff()
		{
			_defaultTag = "th";
			tag = "th";
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			Visible = true;
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// showWhen replaces the Visible value set in OnLoad.
			if (!Strings.IsNullOrEmpty(showWhen))
			{
				var show = Conv.ToBool(Intro.PropertyObject(showWhen, ControlUtils.AspContainer(this)));
				Visible = show;
			}

			try
			{
				if (ManipulateMethod != null && ManipulateMethod != "")
					Intro.ManipulateMethod(ManipulateMethod, ControlUtils.AspContainer(this), null, this);
			}
			catch (IntroException ex)
			{
				throw new IntroException("{0} ({1})", ex.Message, ControlUtils.AspContainer(this));
			}
		}

		/// <summary>
		/// Sealed and empty because manipulation happens in OnPreRender.
		/// </summary>
		protected sealed override void MakeManipulation()
		{
		}
	}
}
