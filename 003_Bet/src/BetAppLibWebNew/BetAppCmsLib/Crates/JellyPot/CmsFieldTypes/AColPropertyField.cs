using System;

namespace Bet.JellyPot.CmsFieldTypes
{
	/// <summary>
	/// Predek tridy pro zastupovani pole.
	/// </summary>
	internal abstract class AColPropertyField: IField
	{
		/// <summary>
		/// Typ pole.
		/// </summary>
		protected ColPropertyFieldType _fType;

		/// <summary>
		/// Vrati typ pole.
		/// </summary>
		public CmsFieldType Type
		{
			get { return _fType; }
		}

		/// <summary>
		/// Vrati seznam jazykovych verzi dat pole.
		/// </summary>
		public Language[] GetLangs()
		{
			if (_fType.langDepend == LangDepend.None)
				return new Language[] { Language.Empty };
			return LangUtils.GetLanguages();
		}

		/// <summary>
		/// RE
		/// </summary>
		public abstract Object RealValue(Language lang);

		/// <summary>
		/// Vrati instanci tridy podle formatovaciho retezce.
		/// </summary>
		/// <param name="fType"></param>
		/// <param name="fieldName"></param>
		internal static AColPropertyField Get(ColPropertyFieldType fType, String fieldName)
		{
			if (GalviRen.Strings.Compare(fieldName, "count", GalviRen.Case.Senzitive))
				return new ColPropertyCountField(fType);
			throw new CmsVariableNameException("Promenna *{0}* neobsahuje pole {1}.",
				ColPropertyFieldType.CalcVariableName(fType.colName), fieldName);
		}

		/// <summary>
		/// Vytvori instanci tridy.
		/// </summary>
		/// <param name="fType"></param>
		protected AColPropertyField(ColPropertyFieldType fType)
		{
			_fType = fType;
		}

		/// <summary>
		/// N/A
		/// </summary>
		public virtual String Value(Language lang)
		{
			int c = (int)RealValue(lang);
			return c.ToString();
		}

		/// <summary>
		/// N/A
		/// </summary>
		public virtual String FormatedValue(Language lang, String formatName)
		{
			int c = (int)RealValue(lang);
			return FormatUtils.FormatInt(lang, c, formatName);
		}

		/// <summary>
		/// N/A
		/// </summary>
		public virtual String FormatedAdminValue(Language lang, String formatName)
		{
			return FormatedValue(lang, formatName);
		}

		/// <summary>
		/// N/A
		/// </summary>
		public Int32 CompareWith(Language lang, IField f)
		{
			return 0;
		}

	}
}
