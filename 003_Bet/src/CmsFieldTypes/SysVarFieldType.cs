/*
 * Field type for one part of a system variable, tied to a SysVarName and a field name. Get builds
 * the variable for a system variable type; for jelly, GetJellyVar creates an in-code type holding
 * one SysVarFieldType per jelly field and wraps it in a Variable at path "jelly". GetField then
 * turns a field name into the live ASysVarField that computes the value. Any SysVarName other than
 * Jelly throws WrongImplementationException in both switches.
 */
using System.Xml.XPath;
using GalviRen;
using Bet.AppBase;
using Bet.JellyPot.Crates;

namespace Bet.JellyPot.CmsFieldTypes
{
	/// <summary>
	/// F: Typ pole èásti promìnné sys
	/// </summary>
	internal class SysVarFieldType : CmsFieldType, ICompoudedFieldType
	{
        public SysVarName varName { get; protected set; }

		#region CmsFieldType
		public override CmsFieldTypeName typeName
		{
			// Reported as a compound field; actual values come from GetField rather than from
			// stored strings.
			get { return CmsFieldTypeName.CompoundField; }
		}

		public override bool isSortable
		{
			get { return false; }
		}

		public override LangDepend langDepend
		{
            get { return LangDepend.None; }
		}
		#endregion

		internal SysVarFieldType( SysVarName varName, string fieldName )
		{
            this.varName = varName;
			_fieldName = fieldName;
		}

		/// <summary>
		/// vrací pole promnnýné *sys*, urèené jménem
		/// IField promìnné *sys*
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public IField GetField( string name )
		{
			switch ( varName )
            {
                case SysVarName.Jelly:
                    // The requested name need not equal _fieldName; GetForJelly chooses the field
                    // by the name alone.
                    return ASysVarField.GetForJelly( name, this );
				default:
					throw new WrongImplementationException();
			}
		}


		#region Konvertory hodnot
		/// <summary>
		/// Pokusí se formátovat pole.
		/// </summary>
		/// <param name="lang"></param>
		/// <param name="value">Value reprezentace typu</param>
		/// <returns></returns>
		public override string Format( Language lang, string value, string formatName )
		{
			return value;
		}

		/// <summary>
		/// Vrací element, øetìzec nebo jinj výsledek pro zadanou hodnotu pole
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public override object RealValue( string value )
		{
			return value;
		}
		#endregion

		public override int CompareWith( string valueA, string valueB )
		{
			return 0;
		}


		#region Pøíprava promìnných podle pøechozích informací
		internal static Variable Get( SysVarType varType )
		{
			switch ( varType.varName )
            {
                case SysVarName.Jelly:
                    return GetJellyVar();
				default:
					throw new WrongImplementationException();
			}
		}

		protected static Variable GetJellyVar()
		{
			SysVarName varName = SysVarName.Jelly;
			// These names must match the names GetForJelly accepts; a type field without a
			// matching branch would throw when read.
			CmsVarType jellyInnerVarType = new CmsVarType( "JellyInnerVarType", true,
                new SysVarFieldType( varName, "version" ),
                new SysVarFieldType( varName, "runMode" ),
				new SysVarFieldType( varName, "projectName" ),
				new SysVarFieldType( varName, "projectTitle" ),
				new SysVarFieldType( varName, "projectDesc" ),
                new SysVarFieldType( varName, "now" ),
                new SysVarFieldType( varName, "lang" ),
                new SysVarFieldType( varName, "url" ),
                new SysVarFieldType( varName, "fullUrl" )
			);
            VarPath path = VarPath.ParseVariableName( "jelly" );

			// A new type and variable are built on every call to Get.
			Variable jellyVar = new Variable( jellyInnerVarType, path );
            return jellyVar;
		}
		#endregion
	}
}
