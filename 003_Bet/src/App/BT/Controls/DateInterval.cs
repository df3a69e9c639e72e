/*
 * Renders one of two templates for a date range read from two date fields of the data context: Day
 * when the range falls on a single calendar day or has no end, Interval otherwise. Both field
 * names are required and must point to date-type fields, or binding throws.
 */
using System;
using System.Web.UI;

namespace Bet.JellyPot.UI {


[ParseChildren(true)]
public class DateInterval : Control, IContainerable {
	
	/// <summary>
	/// Set at the end of OnDataBinding, so OnPreRender binds only when no outer DataBind has
	/// already reached this control.
	/// </summary>
	protected bool _isBinded = false;
	
	public ITemplate Day { get; set; }
	public ITemplate Interval { get; set; }
	public ITemplate DayTemplate { get { return Day; } set { Day = value; } }
	public ITemplate IntervalTemplate { get { return Interval; } set { Interval = value; } }

	public string container { get; set; }
	public string dateFrom { get; set; }
	public string dateTo { get; set; }
	
	protected override void OnDataBinding(EventArgs e) {
		base.OnDataBinding(e);
		
		IField fFrom = null;
		IField fTo = null;
		
		// check
		if(dateFrom == null || dateFrom == "")
			throw new CmsException("DateInterval control must have specified argument dateFrom. ({0})", ControlUtils.AspContainer(this));
		if(dateTo == null || dateTo == "")
			throw new CmsException("DateInterval control must have specified argument dateTo. ({0})", ControlUtils.AspContainer(this));

		fFrom = ControlUtils.GetField(this, dateFrom);
		fTo = ControlUtils.GetField(this, dateTo);
			
		if(!fFrom.Type.isDateType)
			throw new CmsException("Field dateFrom in control DateInterval must point to Date type field. ({0})", ControlUtils.AspContainer(this));
		if(!fTo.Type.isDateType)
			throw new CmsException("Field dateTo in control DateInterval must point to Date type field. ({0})", ControlUtils.AspContainer(this));

		DateTime fromVal = (DateTime)fFrom.RealValue( LangControlUtils.GetLangForControl(this) );
		DateTime toVal = (DateTime)fTo.RealValue( LangControlUtils.GetLangForControl(this) );
		
		ITemplate it = Interval;
		// An end of DateTime.MinValue counts as no end. Only the dates are compared, so 5 May
		// 10:00 to 5 May 18:00 also picks Day.
		if(toVal == DateTime.MinValue || fromVal.Date == toVal.Date) {
			it = Day;
		}
				
		if(it != null)
			it.InstantiateIn(this);
		
		_isBinded = true;
	}
	
	protected override void OnPreRender(EventArgs e) {
		if(!_isBinded)
			DataBind();
	}
}}
