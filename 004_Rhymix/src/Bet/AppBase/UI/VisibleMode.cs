/*
 * Keeps a per-request list of active mode names in HttpContext.Items and checks controls'
 * visibleMode strings against it. Strings are split on spaces and lowercased, so "Edit  Admin"
 * adds "edit" and "admin". AddNew resets the list first. MeetMode is true only when every required
 * mode is present, and an empty requirement is met. SaveTo and LoadFrom carry the list between
 * requests as a space-joined string in a StateBag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using GalviRen;

namespace Bet.AppBase.UI {
	/// <summary>
	/// Viz. definice Controlu.visibleMode
	/// </summary>
	[Serializable]
	public class VisibleMode {
		protected const string VisibleModeKey = "SWERVisibleMode";
		protected static List<string> _modes {
			get {
				// The list lives only for the current request; the first access creates an empty
				// one and stores it back.
				List<string> result= ( List<string> ) HttpContext.Current.Items[VisibleModeKey];
				if(result == null) {
					result = new List<string>();
					_modes = result;
				}
				return (result);
			}
			set { HttpContext.Current.Items[VisibleModeKey] = value; }
		}

		public static void Add(string mode) {
			_modes.AddRange(ParseString(mode));
		}
		public static void Add(Enum mode) {
			Add(mode.ToString());
		}
		/// <summary>
		/// Same as Add(Enum) for each mode, added to the current list without resetting it.
		/// </summary>
		public static void Add(params Enum[] modes) {
			foreach(Enum e in modes) {
				Add(e.ToString());
			}
		}

		public static void AddNew(string mode) {
			Reset();
			Add(mode);
		}
		public static void AddNew(Enum mode) {
			AddNew(mode.ToString());
		}
		public static void AddNew(params Enum[] modes) {
			Reset();
			foreach(Enum e in modes) {
				Add(e.ToString());
			}
		}
		public static void Reset() {
			// Clearing to null makes the next access create a fresh empty list.
			_modes = null;
		}

		public static bool MeetMode(string mode) {
			return MeetMode(ParseString(mode));
		}
		public static bool MeetMode(params Enum[] enums) {
			List<string> al = new List<string>(enums.Length);
			foreach(Enum e in enums) {
				// Lowercased to match the stored names, which ParseString lowercases.
				al.Add(e.ToString().ToLower());
			}
			return MeetMode(al);
		}
		protected static bool MeetMode(List<string> al) {
			bool result = true;
			foreach(string s in al) {
				// Checks every entry rather than stopping at the first miss; a single absent mode
				// makes the result false.
				if(!_modes.Contains(s)) result = false;
			}
			return (result);
		}

		public static new string ToString() {
			return string.Join(" ", _modes.ToArray());
		}
		public static void SaveTo(StateBag v) {
			v[VisibleModeKey] = VisibleMode.ToString();
		}
		public static void LoadFrom(StateBag v) {
			// Replaces the current modes with the saved ones; a missing entry gives an empty list.
			VisibleMode.AddNew( Conv.ToStringN(v[VisibleModeKey])); 
		}

		protected static List<string> ParseString(string s) {
			List<string> al = new List<string>();
			if (s != null) {
				foreach(string m in  s.Split(' ')) {
					if(m != "") al.Add( m.ToLower());
				}
			}
			return (al);
		}
	}
}
