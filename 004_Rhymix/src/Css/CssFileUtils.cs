/*
 * Writes CSS as HTML: files become link elements, inline code becomes a style element, and a null
 * or empty media defaults to all.
 */
using System;
using System.Web.UI;
using GalviRen;

namespace Bet.AppBase.UI
{
	internal static class CssFileUtils
	{

		public static void Render(HtmlTextWriter w, String path, String file, String media, bool alterVerse)
		{
			// Joins with a slash only when file lacks a leading one, e.g. "/css" and "site.css"
			// give "/css/site.css", and "/site.css" gives the same.
			String div = file.StartsWith("/") ? "" : "/";
			String fpath = AlterVerse(path + div + file, alterVerse);
			if (media == null || media == "") { media = "all"; }
			w.Write($"<link href=\"{fpath}\" type=\"text/css\" rel=\"stylesheet\" media=\"{media}\" />");
		}


		public static void Render(HtmlTextWriter w, ICssObject css)
		{
			// ICssCode is tested first, so an object implementing both interfaces is written
			// inline; anything else throws.
			if (css is ICssCode) { Render(w, (ICssCode)css); return; }
			if (css is ICssFile) { Render(w, (ICssFile)css); return; }
			throw new WrongImplementationException("Ex 28");
		}


		public static void Render(HtmlTextWriter w, ICssFile css)
		{
			String fpath = AlterVerse(css.path, css.alterVerse);
			String media = (css.media == null || css.media == "") ? "all" : css.media;
			w.Write($"<link href=\"{fpath}\" type=\"text/css\" rel=\"stylesheet\" media=\"{media}\" />");
		}


		public static void Render(HtmlTextWriter w, ICssCode css)
		{
			String media = (css.media == null || css.media == "") ? "all" : css.media;
			w.Write($"<style media=\"{media}\" type=\"text/css\">");
				w.Write(css.content);
			w.Write("</style>");
		}


		private static String AlterVerse(String path, bool alterVerse)
		{
			String fpath = path;
			// A version is appended through JsUtils.AddVersionNumber only when the flag is set and
			// CssUtils.versionNumber is not null; otherwise the path is unchanged.
			if (alterVerse && CssUtils.versionNumber != null)
			{
				fpath = JsUtils.AddVersionNumber(path, CssUtils.versionNumber);
			}
			return fpath;
		}

	}
}
