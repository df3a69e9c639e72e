using System;
using System.Collections.Generic;

using GalviRen;


namespace Bet.JellyPot
{
	/// <summary>
	/// Představuje cestu k proměnné (obdoba VariableName)
	/// Cesta k proměnné je posloupnost <see cref="PathPart">PathPart</see>, jež dohromady určují cestu k dané proměnné.
	/// </summary>
	/// <remarks>
	/// <b>Pozn.:</b> třída <see cref="VarPath">VarPath</see> je imutabilní.
	/// </remarks>
	[Serializable]
	public class VarPath
	{
		
		/// <summary>Posloupnost <see cref="PathPart">PathParts</see> tvořících cestu</summary>
		protected List<PathPart> _pathParts;

		/// <summary>Název položky formuláře u VF dvojice (name.field)</summary>
		protected string _fieldName;


		/// <summary>Prvek <see cref="PathPart">PathParts</see> umístěný na pozici idx</summary>
		public PathPart this[int idx]
		{ 
			get { return _pathParts[idx]; } 
		}

		/// <summary>Počet prvků, ze kterých se cesta skládá.</summary>
		public int Count
		{ 
			get { return _pathParts.Count; } 
		}


		/// <summary>
		/// Plný název proměnné (včetně indexů kolekcí)
		/// <para>Například: <c>root.col[0].col2.val</c></para>
		/// </summary>
		/// <remarks>Název obsahuje pouze pracovní index proměnné (atribut id).</remarks>
        [GalviRen.HasTest("T1")]
		public string fullVarName
		{
			get
			{
				string[] fullParts = new string[Count];
				for (int i = 0; i < Count; i++)
				{ fullParts[i] = this[i].fullName; }
				return string.Join(".", fullParts);
			}
		}


		/// <summary>
		/// Plný název části formuláře (včetně VF proměnných)
		/// <para>Například: <c>root.col[0].col2.val.field</c></para>
		/// </summary>
		/// <remarks>Název obsahuje pouze pracovní index proměnné (atribut id).</remarks>
        [GalviRen.HasTest("T2")]
		public string fullFieldName
		{
			get
			{
				if (Count == 0) { return fieldName; }
				else { return fullVarName + "." + fieldName; }
			}
		}


		/// <summary>
		/// Název položky formuláře (&quot;name.field&quot;)
		/// <para>Například: pro VF <c>&lt;input <b>name=&quot;tovar1.poradi&quot;</b>&gt;</c> 
		/// dostaneme název &quot;poradi&quot;.</para>
		/// </summary>
		public string fieldName
		{
			get { return _fieldName; }
		}


		/// <summary>
		/// Id proměnné
		/// <para>Pokud Id není definované, dostaneme <c>-1</c></para>
		/// </summary>
		/// <remarks>Id je vytvořeno pouze pro proměnné v kolekci (tedy v poli <see cref="pathParts">pathParts</see>).</remarks>
        [GalviRen.HasTest("T8")]
		public int variableId
		{
			get
			{
				int idx = -1;
				if (Count >= 1)
				{
					idx = this[Count - 1].id;
				}
				return idx;
			}
		}


		/// <summary>
		/// Type path == <see cref="fullVarName">fullVarName</see> bez indexů
		/// <para><b>Pozn.:</b> v podstatě je to polocesta k typu proměnné,
		/// plnou cestu k typu proměnné dostaneme pomocí <c>SiteConfig.Current.GetNode(VarUtils.JoinVF(typePath, &quot;&quot;))</c>.</para>
		/// </summary>  
        [GalviRen.HasTest("T7")]
		public string typePath
		{
			get
			{
				string[] typeParts = new string[Count];
				for (int i = 0; i < Count; i++)
				{ typeParts[i] = this[i].fieldName; }
				return string.Join(".", typeParts);
			}
		}


		/// <summary>
		/// Plná cesta k rodičovské kolekci <em>my</em> variable.
		/// <para>tzn. <c>a.b.c.myVar</c> -> <c>a.b.c</c></para>
		/// </summary>
		/// <remarks>Na rozdíl od této cesty je <see cref="VarUtils.GetTreeParent">VarUtils.GetTreeParent</see> funkce, která vrátí
		/// rodiče proměnné daného type stromu (<see cref="CmsTypesConfig">type stromu</see>).</remarks>
        [GalviRen.HasTest("T3")]
		public string parentCollection
		{
			get
			{
				if (Count < 1 || this[Count - 1].idxType == PathPart.IdxType.NotIndexed)
				{ return ""; }
				else
				{
					string[] parentParts = new string[Count];
					for (int i = 0; i < Count - 1; i++)
					{ parentParts[i] = this[i].fullName; }
					// 'convert' my path part to fieldPart
					parentParts[Count - 1] = this[Count - 1].fieldName;
					string result = string.Join(".", parentParts);
					return result;
				}
			}
		}


		/// <summary>
		/// Plná cesta k rodičovské proměnné. Nezávisí na typu cesty. Může být prázdný řetězec.
		/// <para>tzn. <c>a.b['0'].c.myvar.field</c> -> <c>a.b['0'].c.myvar</c>.</para>
		/// </summary>
        [GalviRen.HasTest("T4")]
		public string parentVariable
		{
			get
			{
				if (_fieldName == "")
				{
					if (Count <= 1)
					{ return ""; }
					else
					{
						string[] parentParts = new string[Count - 1];
						for (int i = 0; i < Count - 1; i++)
						{ parentParts[i] = this[i].fullName; }
						string result = string.Join(".", parentParts);
						return result;
					}
				}
				else
				{
					return fullVarName;
				}
			}
		}


		/// <summary>
		/// Hodnota <see cref="isCollectionPath">isCollectionPath</see> - je true pokud je je proměnná kolekce nebo obsahuje kolekci (tzn. je to cesta ke VF poli)
		/// </summary>
        [GalviRen.HasTest("T10")]
		public bool isCollectionPath
		{
			get
			{
				return (Count == 0) || this[0].idxType != PathPart.IdxType.NotIndexed;
			}
		}


		/// <summary>
		/// Jde o cestu k root proměnné.
		/// </summary>
        [GalviRen.HasTest("T11")]
		public bool isRoot
		{
			get
			{
				return (Count == 0) || (Count == 1 && this[0].idxType == PathPart.IdxType.NotIndexed && _fieldName == "");
			}
		}


		/// <summary>Cesta obsahuje kolekci (zda disponuje VF pathParts).</summary>          
        /// <remarks>Prvek nemá vliv na hodnotu fieldName</remarks>
        [GalviRen.HasTest("T9")]
		public bool containsCollection
		{
			get
			{
				foreach (PathPart part in _pathParts)
				{
					if (part.isIndexed)
					{ return true; }
				}
				return false;
			}
		}


		/// <summary>
		/// Název proměnné od začátku cesty až do prvku <em>idx</em>.
		/// <para><b>Pozn.:</b> názvy používají pouze pracovní indexy prvků (atribut id).
		/// Pomocí funkce GetById tak je možné najít konkrétní načtenou proměnnou.</para>
		/// </summary>               
		public string nameUntil(int idx)
		{
			string[] cestaParts = new string[idx + 1];
			for (int i = 0; i < idx + 1; i++)
			{ cestaParts[i] = this[i].fullName; }
			return string.Join(".", cestaParts);
		}

		
		/// <summary>
		/// Název <see cref="fullVarName">proměnné</see> od začátku cesty až do prvku <em>idx</em>. Prvek idx je brán jako fieldName (poslední).
		/// <para><b>Pozn.:</b> názvy používají pouze pracovní indexy prvků (atribut id).
		/// Pomocí funkce GetById tak je možné najít konkrétní načtenou proměnnou.</para>
		/// </summary>   
		public string nameColUntil(int idx)
		{
			string[] cestaParts = new string[idx + 1];
			for (int i = 0; i < idx + 1; i++)
			{ cestaParts[i] = (i == idx) ? this[i].fieldName : this[i].fullName; }
			return string.Join(".", cestaParts);
		}


		/// <summary>
		/// Název <see cref="fullVarName">proměnné</see> od prvku <em>idx</em> až do konce cesty.
		/// <para><b>Pozn.:</b> názvy používají pouze pracovní indexy prvků (atribut id).
		/// Pomocí funkce GetById tak je možné najít konkrétní načtenou proměnnou.</para>
		/// </summary> 
		public string nameFrom(int idx)
		{
			string[] cestaParts = new string[Count];
			for (int i = idx; i < Count; i++)
			{ cestaParts[i] = this[i].fullName; }
			string result = string.Join(".", cestaParts, idx, Count - idx);
			if (_fieldName != "")
			{ result += "." + _fieldName; }
			return result;
		}



		/// <summary><para>konstruktor. Používat pouze atributy a metody třídy VarPath, nepřistupovat explicitně.</para></summary>
		protected VarPath()
		{
			_pathParts = new List<PathPart>();
			_fieldName = "";
		}


		/// <summary>
		/// <para>Distribuuje název proměnné mezi pole path (my a rodiče)
		/// a prvek <em>fieldName</em> (jméno fieldu).</para>
		/// <para><b>Pozn.:</b> <em>varName</em> obsahuje name proměnné (VariableName),
		/// nikoliv jméno akceptované parserem (ParserName), "-" a "_" jsou <em>nepovolené</em> znaky.</para>
		/// </summary>
		internal static VarPath ParseVariableName(string varName)
		{
			if(varName == null)
			{
				return null;
			}
		
			VarPath result = new VarPath();
			string[] parts = varName.Split('.');
			for (int parti = 0; parti < parts.Length; parti++)
			{
				result._pathParts.Add(new PathPart(parts[parti]));
			}
			return result;
		}


		/// <summary>
		/// <para>Distribuuje název fieldu <em>fieldName</em> (VF jméno) mezi pole path (my a parent) a prvek <em>fieldName</em> (jméno fieldu).</para>
		/// </summary>
		internal static VarPath ParseFieldName(string fieldName)
		{
			VarPath result = new VarPath();
			string[] parts = fieldName.Split('.');
			for (int parti = 0; parti < parts.Length - 1; parti++)
			{
				if (parts[parti] != null && parts[parti] != "")
				{
					result._pathParts.Add(new PathPart(parts[parti]));
				}
			}
			result._fieldName = parts[parts.Length - 1];
			return result;
		}


		/// <summary>
		/// <para>Zkonstruuje prázdnou VarPath.</para>
		/// </summary>
		internal static VarPath GetEmpty()
		{
			VarPath result = new VarPath();
			return result;
		}


		/// <summary>
		/// Převede VarPath na VarPath.IdPath (VarPath končící indexem).ID-VarPath přidává až parser k validním cestám,
		/// tady se konvertuje cesta v2v-name (_pathParts + _fieldName) na id (_pathParts + id)
		/// </summary>
		/// <param name="vPath">převáděná cesta</param>            
		/// <param name="id">pracovní id proměnné</param>
		/// <returns>Převedená cesta</returns>
		internal static VarPath ConvertToVarPath(VarPath vPath, int id)
		{
			VarPath result = new VarPath();
			result._pathParts.AddRange(vPath._pathParts);
			result._pathParts.Add(new PathPart(vPath._fieldName, id, false));
			return result;
		}


		/// <summary>
		/// Převede VarPath na VarPath.IdPath (VarPath končící indexem).ID-VarPath přidává až parser k validním cestám,
		/// tady se konvertuje cesta v2v-name (_pathParts + _fieldName) na id (_pathParts + id + fieldName)
		/// </summary>
		/// <param name="vPath">převáděná cesta</param>            
		/// <param name="fieldName">název fieldu</param>
		/// <returns>Převedená cesta</returns>
		internal static VarPath ConvertToFieldPath(VarPath vPath, string fieldName)
		{
			VarPath result = new VarPath();
			result._pathParts.AddRange(vPath._pathParts);
			result._fieldName = fieldName;
			return result;
		}


		/// <summary>
		/// Převede VFdvojici (varPath, fieldName) na kolekci (varPath including fieldName)
		/// </summary>
		/// <remarks>Datový typ obou kol. je stejný (jde pouze o péči o naše indexy)</remarks>
		/// <param name="vPath">převáděná cesta</param>            
		/// <returns>Převedená cesta</returns>
		internal static VarPath ConvertToCollectionPath(VarPath vPath)
		{
			VarPath result = new VarPath();
			result._pathParts.AddRange(vPath._pathParts);
			result._fieldName = vPath._pathParts[vPath.Count - 1].fieldName;
			result._pathParts.RemoveAt(result._pathParts.Count - 1);
			return result;
		}

     
		/// <summary>
		/// Pokusí se najít odkazovanou proměnnou.
		/// </summary>
		/// <remarks>Pokud je proměnná nalezena, <see cref="pathParts">pathParts</see> budou absolutizovány</remarks>
		/// <returns>Nalezená proměnná nebo null</returns>
        internal Variable Absolutize()
		{
			string varPath = "";
			for (int i = 0; i < Count; i++)
			{
				if (this[i].idxType == PathPart.IdxType.Index)
				{
					PathPart part = this[i];
					Collection col = Collection.Get(Language.Empty, varPath + "." + part.fieldName);
					if (i == Count - 1 && part.id > -1 && part.id < col.Count) // find variable and handle or absolutize part
					{
						part.MakeAbsolute(col.IdxToId(part.id));
						return col.GetById(part.id);
					}
					else // absolutize
					{
						part.MakeAbsolute(col.IdxToId(part.id));
						_pathParts[i] = part;
					}
				}

				if (i > 0)
				{
					varPath += ".";
				}
				varPath += this[i].fullName;
			}
			return null;
		}


		/// <summary>Eliminuje z cesty, <em>absolutní</em>, <em>relativní</em> a <em>spřízněné</em> cesty k proměnným.</summary>
		internal void EliminateParents()
		{
			for(int i=0; i<Count; i++)
			{
				if(Strings.Compare(this[i].fieldName, "parent", Case.Insenzitive))
				{
					_pathParts.RemoveRange(i-1, 2);
					i-=2;
				}
			}
		}


		/// <summary>Porovnání typové cesty dvou VarPath</summary>
		internal static bool CompareVariableTypes(string v1, string v2)
		{
			VarPath varPath1 = VarPath.ParseVariableName(v1);
			VarPath varPath2 = VarPath.ParseVariableName(v2);
			varPath1.EliminateParents();
			varPath2.EliminateParents();
			return Strings.Compare(varPath1.typePath, varPath2.typePath, Case.Senzitive);
		}


		/// <summary>
		/// Vrací prázdnou cestu (v1-name) ze zadané (stejné typové cesty)
		/// </summary>
		/// <param name="path">absolutní v1-name cesta</param>
		/// <returns>prázdná v1-name typová cesta</returns>
		internal static string GetEmptyVarPath(string path)
		{
			VarPath p = VarPath.ParseVariableName(path);
			p.EliminateParents();
			string[] parts = new string[p.Count];
			for (int i = 0; i < p.Count; i++)
			{
					parts[i] = PathUtils.JoinCI(p[i].fieldName, 0);
			}
			return String.Join(".", parts);
		}

		/// <summary>
		/// Vrací id proměnné zadané v_name.
		/// Pokud id není možné zjistit, vrací -1
		/// </summary>
		/// <param name="varName">v_name</param>
		/// <returns></returns>
		public static int GetVarId(string varName)
		{
			return PathPart.GetVarId(varName);
		}


		/// <summary>
		/// Vrací prázdnou cestu (v v2v-nature) ze zadané (stejné typové cesty)
		/// </summary>
		/// <param name="typePath">typová cesta</param>
		/// <param name="asCollectionPath">truely vrátí kolekci</param>
		/// <returns></returns>
		internal static VarPath CopyAsEmptyVarPath(VarPath typePath, bool asCollectionPath)
		{
			VarPath newPath = new VarPath();

			bool nonIndexed = true;
			foreach (PathPart p in typePath._pathParts)
			{
				if (!nonIndexed || asCollectionPath)
				{
					newPath._pathParts.Add(new PathPart(p.fieldName, 0, false));
				}
				else
				{
					newPath._pathParts.Add(new PathPart(p.fieldName, 0, true));
				}
				nonIndexed = false;
			}

			return newPath;
		}
	}
}
