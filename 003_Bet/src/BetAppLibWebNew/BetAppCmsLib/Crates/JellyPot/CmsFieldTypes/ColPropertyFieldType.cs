using System;

namespace Bet.JellyPot.CmsFieldTypes
{
	/// <summary>
	/// Datovy typ Specially ListBox Collection.
	/// </summary>
	internal class ColPropertyFieldType: CmsFieldType, ICompoudedFieldType
	{
		/// <summary>
		/// Nazev kolekce, na kterou se odkazuje.
		/// </summary>
		public String colName { get; private set; }

		/// <summary>
		/// Urci, o jakou datovou ridu se jedna.
		/// </summary>
		public override CmsFieldTypeName typeName
		{
			get { return CmsFieldTypeName.CompoundField; }
		}

		/// <summary>
		/// Zda toto pole lze sortovat.
		/// </summary>
		public override bool isSortable
		{
			get { return false; }
		}

		/// <summary>
		/// Zda typ pole je LangDepend. Zde se ridi tim co vraci master.
		/// </summary>
		public override LangDepend langDepend
		{
			get
			{
				Collection col = Collection.GetEmpty(colName);
				if (col.colType.langDepend == LangDepend.Items)
					return LangDepend.Values;
				return LangDepend.None;
			}
		}

		/// <summary>
		/// Vytvori instanci tridy ColPropertyFieldType.
		/// </summary>
		/// <param name="colName"></param>
		/// <param name="fieldName"></param>
		internal ColPropertyFieldType(String colName, String fieldName)
		{
			this.colName = colName;
			_fieldName = fieldName;
		}

		/// <summary>
		/// RE
		/// </summary>
		public IField GetField(String fieldName)
		{
			return AColPropertyField.Get(this, fieldName);
		}

		/// <summary>
		/// N/A
		/// </summary>
		public override String Format(Language lang, String value, String formatName)
		{
			return value;
		}

		/// <summary>
		/// N/A
		/// </summary>
		public override Object RealValue(String value)
		{
			return value;
		}


		/// <summary>
		/// N/A
		/// </summary>
		public override Int32 CompareWith(String valueA, String valueB)
		{
			return 0;
		}

		/// <summary>
		/// Vrati promennou jako kamen.
		/// </summary>
		internal static Variable GetInnerVar(Bet.JellyPot.Crates.ColPropertiesVarType vt)
		{
			CmsVarType varType = new CmsVarType(CalcVariableName(vt.colName), true, new CmsFieldType[] { new ColPropertyFieldType(vt.colName, "count") });
			VarPath vp = VarPath.ParseVariableName(CalcVariableName(vt.colName));
			Variable var = new Variable(varType, vp);
			return var;
		}

		internal static String CalcVariableName(String colName)
		{
			return colName + ".jellyInnerVar";
		}
	}
}
