/*
 * Builds HTML debug text: a timestamped status string and listings where null prints a marker and
 * collections expand with their item count.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace GalviRen {
	public static class HUtils {
		public static string Hotovo() { return Hotovo("hotovo"); }
		/// <summary>
		/// Appends local time as HH:mm:ss, e.g. hotovo (14:05:09).
		/// </summary>
		public static string Hotovo(string hotovo) { return string.Format("{0} ({1:HH:mm:ss})", hotovo, DateTime.Now); }

		public static string ToLines(params object[] args) {
			if (args == null) return "-- null --";
			List<string> l = new List<string>();
			foreach (object o in args) {
				// Strings are matched before IEnumerable because a string is itself enumerable and
				// would otherwise be split into characters.
				if (o == null)
					l.Add("-- null --");
				else if (o is string)
					l.Add((string)o);
				else if (o is IEnumerable) {
					List<string> l2 = new List<string>();
					foreach (object o2 in (IEnumerable)o) l2.Add(o2 == null ? "-- null --" : o2.ToString());
					l.Add(string.Format("items count: {0}<br />", l2.Count) + Strings.Join("<br />", l2.ToArray()));
				}
				else l.Add(o.ToString());
			}
			// Arguments are separated by an HTML blank line, items inside a collection by one
			// break.
			return Strings.Join("<br />&nbsp;<br />", l.ToArray());
		}

		public static string ToLinesSimple(IEnumerable al) {
			if (al == null) return "-- null --";
			List<string> l = new List<string>();
			foreach (object o in al) l.Add(o == null ? "-- null --" : o.ToString());
			return string.Format("items count: {0}<br />", l.Count) + Strings.Join("<br />", l.ToArray());
		}

		public static string SNullEmpty(string s) {
			if (s == null) return "-- null --";
			if (s.IsNullOrEmpty()) return "-- empty --";
			if (s.IsNullEmptyOrWhite()) return "-- white --";
			return s;
		}
	}
}
