using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using GalviRen;
using Glob = Bet.JellyPot.Glob;

namespace Bet.JellyPot
{
	[Serializable]
	public class PathPart
	{
		public enum IdxType
		{
			None,	// Jmeno v kolekci se hleda primo, tj. nazev pole = nazev promenne.
			Index,	// Jmeno v kolekci se hleda jako X-te v poradi.
			ID,		// Jmeno v kolekci se hleda podle ID;
			NotIndexed = None,
			NotSpecified = None
		}

		// field names jsou case insensitive.
		protected static Regex reAbs = new Regex(string.Format(@"^(?<nazev>.+)\((?<idx>({0}|\d+))\)$", 
			VarIdUtils.regexMask), RegexOptions.Compiled),
			reRel = new Regex(@"^(?<nazev>.+)\[(?<idx>\d+)\]$", RegexOptions.Compiled),
			reVarId = new Regex(@"\((?<idx>\d+)\)$", RegexOptions.Compiled);

		private string _fieldName; // true case
		private int _id; // Identifikator dat v kolekci, tak jak je v databazi (takze volanim CodeInt se muze lisit).
		private IdxType _idxType;

		public string fieldName { get { return _fieldName; } }
		public int id { get { return _id; } }
		public IdxType idxType { get { return _idxType; } }
		public bool isIndexed { get { return _idxType == IdxType.ID || _idxType == IdxType.Index; } }

		/* Vraci cele jmeno se suffixem a zakodovanym prefixem. Napr. Test(kB) nebo Test[2] nebo Test */
		public string fullName {
			get {
				string res = _fieldName;
				if(_idxType == IdxType.ID && _id > 0)
					res += "("+VarIdUtils.CodeInt(_id)+")";
				else if(_idxType == IdxType.ID)
					res += "("+_id+")";
				else if(_idxType == IdxType.Index)
					res += "["+_id+"]";
				return res;
			}
		}
		
		internal void MakeAbsolute(int id) { // Ze vztazneho muze udelat absolutni
			_id = id;
			_idxType = IdxType.ID;
		}

		[HasTest("T1")]
		public PathPart(string name) {
			Match m = null;
			bool found = false;
			
			m = reAbs.Match(name);
			if(m.Success) {
				found = true;
				_fieldName = m.Groups["nazev"].Value; // case insensitive
				// Lze zde pouzit CodeInt, protoze nazvy v kolekcich budou bud kódované (<promennaX>(3fw5DEd3i1)</promennaX>)
				// nebo ignorovany (<promennaX>(33)</promennaX>) - tj. CodeInt(id) provedu, kdyz je prevod z (nazev.(id)) do (nazev(codeInt(id)))
				// v jinem smeru.
				_id = VarIdUtils.DecodeInt(m.Groups["idx"].Value); // pokud nedekoduje tak vraci -1
				_idxType = IdxType.ID;
			}
			if(!found) {
				m = reRel.Match(name);
				if(m.Success) {
					found = true;
					_fieldName = m.Groups["nazev"].Value;
					_id = m.Groups["idx"].Value.ToInt(-1);
					_idxType = IdxType.Index;
				}
			}
			if(!found) {
				_fieldName = name;
				_id = -1; 
				_idxType = IdxType.None;
			}
		}
		
		internal PathPart(string name, int id, bool asVar) {
			if(asVar) {
				_fieldName = name;
				_id = -1; 
				_idxType = IdxType.None;
			}
			else {
				_fieldName = name;
				_id = id;
				_idxType = IdxType.ID;
			}
		}

		/*  Pro nazev promenne X(34) vrati 34, pokud neobsahuje cislo, pak vrati -1. 
		 *  Funkce je statica, aby se dala pouzit bez konstrukce PathPart
		 *  T1 */
		public static int GetVarId(string varName)
		{
			int id = -1;
			Match m = reAbs.Match(varName);
			if(m.Success)
				id = VarIdUtils.DecodeInt(m.Groups["idx"].Value);
			return id;
		}
	}

	
	[Serializable]
	public class PathPartCol: IACol<PathPart>
	{
		
		public string fullName {
			get {
				string[] res = new string[Count];
				for(int i=0; i<Count; i++)
					res[i] = this[i].fullName;
				return Strings.Join(".", res);
			}
		}

		protected PathPartCol() { _al = new List<PathPart>(); }
		
		public PathPartCol(string name) : this() {
			string[] vals = Strings.Split_ext(name, ".");
			foreach(string val in vals)
				_al.Add(new PathPart(val));
		}
		
		protected PathPartCol ReplaceBegin(string begin, int count) {
			PathPartCol pp = new PathPartCol(begin);
			for(int i=count; i<this.Count; i++)
				pp._al.Add(this[i]);
			return pp;
		}
	}

	public static class PathUtils
	{

		public static string JoinCI(string colName, int id) {
			if(id >0)
				return colName+"("+VarIdUtils.CodeInt(id)+")"; 
			return colName+"("+id+")";
		}
		public static string JoinCI(string colName, string id) {
			return colName+"("+id+")"; 
		}

		/* Kdyz nema id, pak vraci id = -1;
		 * Kdyz ma id, pak zajisti jeho dekodovani.
		 * T_SplitCI */
		[HasTest("T_SplitCI")]
		public static string[] SplitCI(string name) {
			string strId = null;
			int i = name.LastIndexOf("(");
			if(i>-1)
				strId = name.Substring_ext(i+1, -1);
			int id = -1;
			if(strId != null)	
				id = VarIdUtils.DecodeInt(strId);
			if(id >=0)
				return new string[]{name.Substring(0, i), id.ToString()};
			else
				return new string[]{name, "-1"};
		}
		// SplitCIint(), pro stare pozustatky, kdy byly schranky indexovany i prostym idecnikem
		internal static string[] SplitCIint(string name) {
			string strId = null;
			int i = name.LastIndexOf("(");
			if(i>-1)
				strId = name.Substring_ext(i+1, -1);
			int id = -1;
			if(strId != null)
				id = strId.ToInt(-1);
			if(id >=0)
				return new string[]{name.Substring(0, i), id.ToString()};
			else
				return new string[]{name, "-1"};
		}
	
		public static string JoinVF(string varName, string fieldName) {
			if(fieldName=="")
				return varName;
			if(varName=="")
				return fieldName;
			return varName+"."+fieldName;
		}
		/* T_SplitVF */
		[HasTest("T_SplitVF")]
		public static string[] SplitVF(string name)	{
			if(name==null)
				throw new ArgumentNullException("name");
			string[] x = new string[2];
			int i = name.LastIndexOf(".");
			if(i==0) {
				x[0] = "";
				x[1] = name.Substring_ext(1, 0);
			}
			else if(i > 0)	{
				x[0] = name.Substring_ext(0, i);
				x[1] = name.Substring_ext(i+1, 0);
			}
			else {
				x[0] = name;
				x[1] = "";
			}
			return x;
		}
		
		/* SplitFirstF(aaa.bbbb); // {"aaa", "bbbb"}; */
		[HasTest("T_SplitFirstF")]
		public static string[] SplitFirstF(string name)	{
			if(name==null)
				throw new ArgumentNullException("name");
			string[] x = new string[2];
			int idx = name.IndexOf(".");
			if(idx==0) {
				x[0] = "";
				x[1] = name.Substring_ext(1, 0);
			}
			else if(idx > 0)	{
				x[0] = name.Substring_ext(0, idx);
				x[1] = name.Substring_ext(idx+1, 0);
			}
			else {
				x[0] = name;
				x[1] = "";
			}
			return x;
		}

		/* Prelozi XXXX(012fw34) na XXXX.012fw34
		 * T1 */
		private static Regex reCisloB = new Regex(string.Format(@"\((?<cislo>{0})\)", VarIdUtils.regexMask), RegexOptions.Compiled);
		[HasTest]
		public static string PrelozNaTecky(string name) {
			name = reCisloB.Replace(name, ".${cislo}");
			return name;
		}
		/* Prelozi XXXX.012fw34 na XXXX(012fw34)
		 * T1 */
		private static Regex reCisloC = new Regex(string.Format(@"(?<jmeno>[A-Za-z][A-Za-z0-9_]*)\.(?<cislo>{0})\b", 
			VarIdUtils.regexMask), RegexOptions.Compiled);
		[HasTest]
		public static string PrelozNaZavorky(this string name) {
			name = reCisloC.Replace(name, "${jmeno}(${cislo})");
			return name;
		}
	}

	
	
	
	/* Ukladam:
	 * * parentName: predek zaznamu, minuly zaznam, (bud null, kdyz je to predek v ramci TreeRoll, nebo nazev zaznamu v jedne urovni).
	 * * level: uroven zaznamu v hierarchickem systemu (bud cislo, kdyz je to predek v ramci TreeRoll nebo NULL, kdyz je to predek zaznamu v ramci kolekce.
	 * 
	 * Z techto dat se da rekonstruovat fullName (individualni nazev v hierarchickem systemu).
	 *   - Kdyz je zmeneno jmeno predka, pak to lze snadno promitnout do jmena i u file.
	 *   - Kdyz je zmenen zaznam (napr. posouvan) pak se musi editor zamyslet a provest obecnejsi update imena.
	 * 
	 * Indexace: Z poprve pri kazde zmene. 
	 * 
	 * Do indexu nacitam zaznamy vzestupne a vzestupne pres uroven (mely by tak byt pripadnym decihladenim).
	 * Z tohoto se da snadno sestavit novy index pouze za predpokladu, ze projdu od prvniho zaznamu do index jen jednou.
	 * fullName se da rekonstruovat nejsnaze v opacnem poradi.
	*/
	[Serializable]
	public struct TreeInfo
	{
		private int _parentId; // Nevynuluji: Zaznam v ridici tabulce, kterym je tento prvek predchazen.
		private int _level; // Jaky uroven ma tento zaznam v hierarchickem strome.
		private int[] _parents;
		private bool[] _isLasts;

		/*  Identifikator rodice, nebo -1, kdyz je v nejvyssim adresari. */
		public int parentId { get { if(_parentId != 0) return _parentId; else return -1; } } // Po staru by to melo davat null
		public int level { get { return _level; } }
		public int[] parents { get { return _parents; } set { _parents = value; } }
		public bool[] isLasts { get { return _isLasts; } set { _isLasts = value; } }
		public bool isLast { get { return _isLasts[_level]; } }
		public bool IsNotLoaded { get { return _parents == null; } }
		
		// Je volan vzdy v DataConstructoru, ten je vzdy potomkem Container
		internal TreeInfo(System.Data.DataRow dr) {
			_parentId = Conv.ToInt(dr["treeParentId"], 0);
			_level = Conv.ToInt(dr["uroven"]);
			_parents = null; _isLasts = null;
		}
		internal TreeInfo(int parentID, int level) {
			_parentId = parentID;
			_level = level;
			_parents = null; _isLasts = null;
		}
		internal TreeInfo Copy() {
			TreeInfo res = new TreeInfo();
			res._parentId = _parentId;
			res._level = _level;
			res._parents = new int[_parents.Length];
			_parents.CopyTo(res._parents, 0);
			res._isLasts = new bool[_isLasts.Length];
			_isLasts.CopyTo(res._isLasts, 0);
			return res;
		}
		/* Takhle by to debilne nesly ustrihnout, tato metoda nevrati prazdne tablice. */
		internal void Trim(int cutLevel) { // Po provedeni teto akce je strom ustrihnut o cutLevel urovni - ve vystupnim stromu je tedy cutLevel prvku odstraneno.
			if(level < cutLevel)
				throw new Exception();
			int[] newParents = new int[_parents.Length - cutLevel];
			Array.Copy(_parents, cutLevel, newParents, 0, newParents.Length);
			_parents = newParents;
			bool[] newIsLasts = new bool[_isLasts.Length - cutLevel];
			Array.Copy(_isLasts, cutLevel, newIsLasts, 0, newIsLasts.Length);
			_isLasts = newIsLasts;
			if(_level == cutLevel) // Subtanec ktery je nastejvyse v nove urovni nema nikam odkazovat
				_parentId = 0; // proto vypustim parentId
			_level -= cutLevel;
		}
	}

}
