/*
 * Produces text dumps for diagnostics: an indented class hierarchy of an assembly, Hashtable and
 * DataTable contents as HTML fragments, and the current call stack. For the hierarchy, AllClasses
 * gathers classes by full name, AdjustHierarchy adds base types from outside the assembly until
 * every chain is closed, MakeTree lists the types depth-first from System.Object, and PripojLevels
 * gives each type's depth, which GetFormatedTree turns into three spaces per level.
 */
using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.Reflection;
using System.Text;

namespace GalviRen {
public static class DebugUtils {
	
	/// <summary>
	/// Keeps only classes, keyed by FullName; interfaces and value types are skipped.
	/// </summary>
	public static Hashtable AllClasses(Assembly ass) {
		ArrayList al = new ArrayList();
		al.AddRange(ass.GetTypes());
		Hashtable hs = new Hashtable();
		for (Int32 i=0; i<al.Count; i++) {
			Type t = (Type) al[i];
			if (t.IsClass) {
				hs[t.FullName] = t;
			}
		}
		return hs;
	}
	
	/// Vrati tree: basetypy-odvozene typy
	public static string GetFormatedTree(Assembly ass) {
		string s = "";
		ArrayList classes = MakeTree(AdjustHierarchy(AllClasses(ass)));
		ArrayList levels = PripojLevels(classes);
		for (int i=0; i<classes.Count; i++) {
			for (int j=0; j<(Int32) levels[i]; j++) {
				s = s + "   ";
			}
			s = s + ((Type)classes[i]).FullName + "\n";
		}
		return s;
	}
	
	/// Vyrabi Hashtables s orphany,ktere doda k original table, 
	/// jejimiz bazovymi typy
	private static Hashtable GetOrphans(Hashtable classes) {
		// The empty catch skips types whose BaseType is null, such as System.Object once it has
		// been added.
		Hashtable orphans = new Hashtable();
		foreach (Type t in classes.Values) {
			try {
				Type tb = t.BaseType;
				if (! classes.Contains(tb.FullName)) {
					orphans[tb.FullName] = tb;
				}
			} catch {}
		}
		return orphans;
	}
	
	/// Vyrabi kompletni hierarchickou tabulku typu (pokud je to mozne), kde por neznamy se pripoji
	/// Prida k tabulce typu i orphany, 
	private static Hashtable AdjustHierarchy(Hashtable classes) {
		Hashtable orphans;
		// Repeats until a pass finds no new base type, so every class's base chain is in the
		// table.
		do {
			orphans = GetOrphans(classes);
			foreach (string s in orphans.Keys) {
				classes[s] = orphans[s];
			}
		} while (orphans.Count>0);
		// System.Object is removed because its null BaseType would throw in MakeTree's child
		// search; MakeTree puts the root back itself.
		classes.Remove("System.Object");
		return classes;
	}
	
	/// Postavi strom typu, kdy v ArrayList jsou typy, kdy za kazdym callerem je odvozeno
	private static ArrayList MakeTree(Hashtable classes) {
		ArrayList ret = new ArrayList();
		ArrayList stack = new ArrayList();
		ArrayList temp;
		Type t = typeof(object);
		stack.Add(t.FullName);
		// Children are sorted and then reversed before pushing, so they pop in ascending name
		// order; with children B and A, A is emitted first, giving a name-sorted preorder list.
		while (stack.Count>0) {
			string key = (string) stack[stack.Count-1];
			stack.RemoveAt(stack.Count-1);
			ret.Add(classes[key]);
			temp = new ArrayList();
			foreach(string key2 in classes.Keys) {
				if ( ((Type) classes[key2]).BaseType.FullName == key) {
					temp.Add(key2);
				}
			}
			temp.Sort();
			temp.Reverse();
			stack.AddRange(temp);
		}
		// classes["System.Object"] was removed, so the first entry added was null and is replaced
		// with the real root type.
		ret[0] = t;
		return ret;
	}
	
	/// Vrati cisla urovne na kazde pozici pro Tree, kde jsou v ArrayList Classy
	private static ArrayList PripojLevels(ArrayList Acl) {
		// In preorder each parent comes before its children, so its level is already known; each
		// level is the parent's level plus one.
		ArrayList ret = new ArrayList();
		ret.Add(0);
		for (int i=1; i<Acl.Count; i++) {
			Type hlava = ((Type) Acl[i]).BaseType;
			int hlavaPos = Acl.IndexOf(hlava);
			ret.Add( (int) ret[hlavaPos] + 1 );
		}
		return ret;
	}
	
	public static string HashtableContent(Hashtable h) {
		StringBuilder sb = new StringBuilder();
		foreach (object key in h.Keys) {
			sb.AppendFormat("{0} : {1}<br />", key, h[key]);
		}
		return sb.ToString();
	}

	/// <summary>
	/// Writes a row-count paragraph, a header of column names, then one table row per DataRow, with
	/// cells formatted from each value's text.
	/// </summary>
	public static string DataTableContent(DataTable dt) {
		StringBuilder sb = new StringBuilder();
		string sep = Environment.NewLine;
		
		sb.AppendFormat("<p>{0} rows</p>{1}", dt.Rows.Count, sep);
		sb.AppendFormat("<table>{0}<tr>", sep);
		foreach (DataColumn dc in dt.Columns) {
			sb.AppendFormat("<th>{0}</th>", dc.ColumnName);
		}
		sb.AppendFormat("</tr>{0}", sep);
		
		foreach (DataRow dr in dt.Rows) {
			sb.Append("<tr>");
			foreach (DataColumn dc in dt.Columns) {
				sb.AppendFormat("<td>{0}</td>", dr[dc.ColumnName]);
			}
			sb.AppendFormat("</tr>{0}", sep);
		}
		sb.AppendFormat("</table>{0}", sep);
		return sb.ToString();
	}
	
	public static string CallStack() {
		return CallStack(null);
	}
	
	public static string CallStack(string separator) {
		if (separator == null) {
			separator = Environment.NewLine;
		}
		// Passing true asks for file information; GetFileLineNumber gives 0 when no symbols are
		// available. The frames include CallStack itself.
		StackTrace st = new StackTrace(true);
		StringBuilder sb = new StringBuilder();
		for (int i=0; i<st.FrameCount; i++) {
			StackFrame sf = st.GetFrame(i);
			MethodBase t = sf.GetMethod();
			sb.AppendFormat("{0}.{1} +{2}{3}", t.DeclaringType, t.Name, sf.GetFileLineNumber(), separator);
		}
		return sb.ToString();
	}
}
}
