/*
 * A CSS file reference whose constructors always enable versioning and which sorts against other
 * ICssFile objects.
 */
using System;
using System.Web.UI;
using GalviRen;

namespace Bet.AppBase.UI
{
	public class CssSimpleFile : ICssFile, IComparable
	{
		public string path { get; protected set; }
		public string media { get; protected set; }
		public bool alterVerse { get; protected set; }

		public CssSimpleFile(string path)
		{
			this.path = path;
			alterVerse = true;
		}

		public CssSimpleFile(string path, string media)
		{
			this.path = path;
			this.media = media;
			alterVerse = true;
		}

		public int CompareTo(object obj)
		{
			if (!(obj is ICssFile)) { throw new ArgumentException(); }
			var css = (ICssFile)obj;

			// Orders by path, then media, both ignoring case; a null media sorts before any
			// non-null one, and non-ICssFile arguments throw.
			var t = String.Compare(path, css.path, true);
			if (t != 0) { return t; }

			return String.Compare(media, css.media, true);
		}

	}
}
