/*
 * Renders an Excel XML Worksheet element around its child controls and, during data binding, can
 * run a named method with the enclosing ASP control, the current data item and itself.
 */
using System;
using System.Web.UI;
using GalviRen;
using Bet.AppBase.UI;


namespace Bet.AppBase.ExcelUI
{
public class Worksheet : Control
{

	public String name {get; set;}
	public int colorIdx {get; set;}

	/// <summary>
	/// alte na metode, jejiz prvni parametr je AspContainer,
	/// druhy BaseDataContainer (IForEvalDataItem),
	/// treti je sam control
	/// </summary>
	/// <value>The method.</value>
	public string ManipulateMethod {get; set;}


	protected override void OnDataBinding(EventArgs e)
	{
		base.OnDataBinding(e);
		MakeManipulation();
	}

	protected virtual void MakeManipulation()
	{
		if (ManipulateMethod != null && ManipulateMethod != "")
		{
			Object di = null;
			// Without a data container the data item stays null, while the AspContainer call
			// throws if no ASP container exists.
			var cont = ControlUtils.DataContainer(this);
			if (cont != null)
			{
				di = cont.DataItem;
			}
			Control rcont = ControlUtils.AspContainer(this);
			try
			{
				Intro.ManipulateMethod(ManipulateMethod, rcont, di, this);
			}
			catch (IntroException exc)
			{
				// The rethrown message adds the ASP container to the original text.
				throw new IntroException("{0} ({1})", exc.Message, ControlUtils.AspContainer(this));
			}
		}
	}

	protected override void Render(HtmlTextWriter w)
	{
		if (!Visible) { return;}

		w.Write($"<Worksheet ss:Name=\"{name}\">");

		// Zero means no tab colour, so the WorksheetOptions block is left out.
		if (colorIdx != 0)
		{
			w.Write("<WorksheetOptions xmlns=\"urn:schemas-microsoft-com:office:excel\">");
			w.Write("<TabColorIndex>{0}</TabColorIndex>", colorIdx);
			w.Write("</WorksheetOptions>");
		}

		base.Render(w);
		w.Write("</Worksheet>");
	}

}
}
