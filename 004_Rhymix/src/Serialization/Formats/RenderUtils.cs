/*
 * Keeps per-request state in HttpContext.Items under the constant keys and renders controls to
 * strings. Ending HTML code accumulates in one StringWriter created on first use, can be read live
 * or discarded, and PopulateEndingHtmlCode hands it out once and clears it.
 */
using System;
using System.Web;
using System.Web.UI;
using System.IO;
using System.Text;
using GalviRen;


namespace Bet.AppBase.UI
{
public class RenderUtils
{

	internal const string JsRegistry       = "GalviRen.JsRegistry";
	internal const string JsRegister       = "GalviRen.JsRegister";
	internal const string JsRegisterPageEvent = "GalviRen.JsRegisterPageEvent";
	internal const string JsOnSubmit       = "GalviRen.JsOnSubmit";
	internal const string JsOnSubmitPreserve = "GalviRen.JsOnSubmitPreserve";
	internal const string JsOnSubmitCode   = "GalviRen.JsOnSubmitCode";
	internal const string EndingHtmlCode   = "GalviRen.EndingHtmlCode";

	#region prozatim

	/// <summary>
	/// These match the keys RegionUiUtils uses for its region and content lists.
	/// </summary>
	internal const string RegionRegions  = "GalviRen.RegionRegions";
	internal const string RegionContents = "GalviRen.RegionContents";

	#endregion

	public static void RegisterEndingHtmlCode(String code)
	{
		EndingHtmlCodeWriter.Write(code);
	}

	/// <summary>
	/// code is a String.Format pattern, so literal braces in it must be doubled.
	/// </summary>
	public static void RegisterEndingHtmlCode(String code, params object[] args)
	{
		EndingHtmlCodeWriter.Write(String.Format(code, args));
	}

	public static TextWriter EndingHtmlCodeWriter
	{
		get
		{
			var sw = (StringWriter)HttpContext.Current.Items["GalviRen.EndingHtmlCode"];
			if (sw == null) { sw = new StringWriter(); HttpContext.Current.Items["GalviRen.EndingHtmlCode"] = sw; }
			return sw;
		}
	}

	public static StringBuilder EndingHtmlCodeStringBuilder
	{
		// Returns the live buffer, so edits change what will be emitted.
		get { return ((StringWriter)EndingHtmlCodeWriter).GetStringBuilder(); }
	}

	public static void ForgetEndingHtmlCode()
	{
		HttpContext.Current.Items["GalviRen.EndingHtmlCode"] = null;
	}

	internal static String PopulateEndingHtmlCode()
	{
		var sw = (StringWriter)HttpContext.Current.Items["GalviRen.EndingHtmlCode"];
		// Null when nothing was registered; after one read a second call also returns null.
		if (sw == null) { return null; }
		HttpContext.Current.Items["GalviRen.EndingHtmlCode"] = null;
		return sw.ToString();
	}

	public static String Render(Control c)
	{
		StringWriter sw = new StringWriter();
		HtmlTextWriter w = new HtmlTextWriter(sw);
		c.RenderControl(w);
		// must be in this order:
		String result = sw.ToString();
		w.Close();
		sw.Close();
		return result;
	}
	

	public static String RenderContent(Control c)
	{
		// initialize
		StringWriter sw = new StringWriter();
		HtmlTextWriter w = new HtmlTextWriter(sw);

		// Only the children are rendered, so the tags of c itself are left out.
		foreach (var cc in c.Controls) {
			((Control)cc).RenderControl(w);
		}
		
		// must be in this order:
		String result = sw.ToString();
		w.Close();
		sw.Close();
		return result;
	}

}

}
