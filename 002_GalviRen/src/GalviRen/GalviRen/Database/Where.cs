using System;
using System.Collections.Generic;
using System.Collections;

using GalviRen;

namespace Bet.Database
{
	/// <summary>
	/// Pomocný objekt k sestavování WHERE klauzule.
	/// Při sestavovaní WHERE klauzule musíme řešit možnosti výskytu podmínek.
	/// Řešení určitě není něco, na co by člověk chtěl při každém zásahu do SQL dotazu brát zřetel,
	/// proto jsem si vybudoval tuto třídu, která se zabývá pouze powtarzaním WHERE klauzle bez přispění programátora.
	/// Používá se tak, že se postupně přidávají jednotlivé podmínky metodou Add.
	/// Funkce StartGroup a EndGroup se používají v případě, když je potřeba dát jednotlivé podmínky v závorkách -
	/// v tomto případě při vypisování je dáme do závorky jen když je jednotlivých podmínek více než jedna.
	/// K otestování, jestli jsou některé podmínky přidané, nebo nejsou je možno použít vlastnost IsEmpty().
	/// Zavoláním funkce Get se vrátí sestavený řetězec s WHERE podmínkami (bez "WHERE") - např. pro sub queries
	/// Zavoláním funkce WhereGet se vrátí buď prázdný řetězec, pokud neobsahuje podmínky, nebo sestavený řetězec
	/// s WHERE klauzulí.
	/// </summary>
	public class Where: DbParams
	{
		Stack<List<string>> _groups;
		Stack<GroupType> _groupTypes;
        public override DbParam this[string name]
        {
            get
            {
                return base[name];
            }
            set
            {
                base[name] = value;
            }
        }

		public Where(GroupType groupType)
		{
			_groups = new Stack<List<string>>();
			_groupTypes = new Stack<GroupType>();
			StartGroup(groupType, true);
		}

		/// <summary>
		/// Testuje, jestli nějaké nastavení v kteovém objektu je. 
		/// Tato kontrola se používá například k posúzení toho, jestli mám vůbec vložit "WHERE"
		/// </summary>
		/// <returns></returns>
		public bool IsEmpty()
		{
			foreach(List<string> c in _groups)
				if (c.Count > 0)
					return false;
			return true;
		}

		/// <summary>
		/// Startuje WHERE podmínku
		/// </summary>
		/// <param name="groupType">Typ WHERE podmínky(And, Or, NotAnd, NotOr)</param>
		public void StartGroup(GroupType groupType)
		{
			StartGroup(groupType, false);
		}
		void StartGroup(GroupType groupType, bool first)
		{
			if (_groupTypes.Count == 0 && !first)
				throw new InvalidOperationException("Calling StartGroup is invalid after Get");

			_groups.Push(new List<string>());
			_groupTypes.Push(groupType);
		}
		/// <summary>
		/// Vypne rozpracovanou skupinu WHERE podmínek
		/// </summary>
		public void EndGroup()
		{
			string group = GetGroup(false);
			if (group != "")
				Add(group);
		}

		/// <summary>
		/// Přidá dílčí podmínku do WHERE podmínek
		/// </summary>
		/// <param name="s">Část podmínky</param>
		public void Add(string s)
		{
			if (_groupTypes.Count == 0)
				throw new InvalidOperationException("Calling Add is invalid after Get");
			_groups.Peek().Add(s);
		}
		/// <summary>
		/// Přidá dílčí podmínku do WHERE podmínek s použítím String.Format s prvním parametrem formátovacím řetězcem a dalšími libovolnými parametry.
		/// </summary>
		/// <param name="s">Format podmínky</param>
		/// <param name="args">Další libovolné parametry</param>
		public void Add(string s, params object[] args)
		{
			Add(string.Format(s, args));
		}

		/// <summary>
		/// Vrátí řetězec s WHERE klauzulí.
		/// </summary>
		/// <returns>Řetězec s WHERE (nezačíná klíčovým slovem WHERE)</returns>
		public string Get()
		{
			if (_groupTypes.Count == 0)
				throw new InvalidOperationException("You can call Get only once.");

			while (_groupTypes.Count > 1)
				EndGroup();

			string ret = GetGroup(true);
            ret = this.SqlQuery(ret);
			return ret;
		}

		/// <summary>
		/// Vrátí řetězec s WHERE klauzulí, pokud obsahuje WHERE podmínky, jinak vrátí prázdný řetězec
		/// </summary>
		/// <returns>Řetězec s WHERE nebo prázdný</returns>
		public string WhereGet()
		{
			string ret = Get();
			if (ret != "")
				ret = "WHERE " + ret + " ";
			return ret;
		}


		/// <summary>
		/// Vrátí popsanou skupinu.
		/// </summary>
		/// <param name="last">Značí, jestli se skupina odpojuje od sebe nebo od následující</param>
		/// <returns>Řetězec s WHERE klauzulí pro skupinu.</returns>
		protected string GetGroup(bool last)
		{
			if (_groupTypes.Count == 1 && !last)
				throw new System.InvalidOperationException("Database.Where: EndGroup has no corresponding StartGroup command");

			string ret = "";
			List<string> g = _groups.Pop();
			GroupType t = _groupTypes.Pop();
			if (g.Count > 0)
			{
				string op = " AND ";

				if (t == GroupType.NotOr || t == GroupType.Or)
					op = " OR ";

				ret = string.Join(op, g.ToArray());
				if (g.Count > 1 || t == GroupType.NotAnd || t == GroupType.NotOr)
					ret = "("+ret+")"; 

				if (t == GroupType.NotAnd || t == GroupType.NotOr)
					ret = "NOT " + ret; 
			}
			return ret;
		}
	}
}
