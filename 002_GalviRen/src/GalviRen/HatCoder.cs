using System;

namespace GalviRen {
	/// <summary>
	/// Joins values with '^' and uses '#' as the escape character, so values may themselves contain
	/// '^'.
	/// </summary>
	public static class HatCoder {
		/// <summary>
		/// Encoduje argumenty
		/// - std string je encodovan
		/// - std int je converovan stringem, aby nemusel byt
		/// </summary>
		/// <param name="values"></param>
		/// <returns></returns>
		[HasTest("T1")]
		public static string Code(params object[] values) {
			if (values == null) return null;
			string[] ret = new string[values.Length];
			for (int i = 0; i < values.Length; i++) {
				string tmp;
				// null is written as empty, so it decodes as "" rather than null.
				if (values[i] == null) tmp = "";
				else if (values[i] is int) tmp = values[i].ToString();
				else if (values[i] is long) tmp = values[i].ToString();
				else tmp = _Code(values[i].ToString());
				ret[i] = tmp;
			}
			return Strings.Join("^", ret);
		}
		/// <summary>
		/// Dekoduje argumenty na string[]
		/// ie. pouziti conv na typ podle struktury.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		[HasTest("T2")]
		public static string[] Decode(string value) {
			if (value == null) return null;
			string[] ss = value.Split_ext("^");
			string[] ret = new string[ss.Length];
			for (int i = 0; i < ss.Length; i++) ret[i] = _Decode(ss[i]);
			return ret;
		}
		/// <summary>
		/// '#' must be escaped before '^', otherwise the '#' in "#h" would be escaped again. For
		/// example, "a^#" becomes "a#h#c". _Decode undoes the steps in reverse order.
		/// </summary>
		private static string _Code(string s) {return s.Replace("#", "#c").Replace("^", "#h");	}
		private static string _Decode(string s) { return s.Replace("#h", "^").Replace("#c", "#"); }
	}
}
