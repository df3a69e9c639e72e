/*
 * Base for the fields of the built-in jelly system variable, each computing its value on demand
 * from the language and global state instead of stored data. GetForJelly maps a field name,
 * compared case-insensitively, to the matching subclass and throws CmsVariableNameException for
 * unknown names. Formatted, admin and real values fall back to Value unless overridden, and
 * comparison always reports equality.
 */
using System;

using GalviRen;

namespace Bet.JellyPot.CmsFieldTypes
{
	/// <summary>
	/// Abstraktní předek polí systémové proměnné.
	/// </summary>
	internal abstract class ASysVarField : IField
	{
		protected SysVarFieldType _type;

		public abstract string Value( Language lang );

		public CmsFieldType Type
		{
			get { return _type; }
		}

		/// <summary>
		/// Values are not stored per language, so only Language.Empty is reported.
		/// </summary>
		public Language[] GetLangs()
		{
			return new Language[] { Language.Empty };
		}

		internal static ASysVarField GetForJelly( string name, SysVarFieldType fType )
		{
			if ( Strings.Compare( name, "now", Case.Insenzitive ) )
				return new JellyNowField( fType );
			if ( Strings.Compare( name, "version", Case.Insenzitive ) )
				return new JellyVersionField( fType );
			if ( Strings.Compare( name, "runMode", Case.Insenzitive ) )
				return new JellyRunModeField( fType );
			if ( Strings.Compare( name, "projectName", Case.Insenzitive ) )
				return new JellyProjectNameField( fType );
			if ( Strings.Compare( name, "projectTitle", Case.Insenzitive ) )
				return new JellyProjectTitleField( fType );
			if ( Strings.Compare( name, "projectDesc", Case.Insenzitive ) )
				return new JellyProjectDescField( fType );
			if ( Strings.Compare( name, "lang", Case.Insenzitive ) )
				return new JellyLangField( fType );
			if ( Strings.Compare( name, "url", Case.Insenzitive ) )
				return new JellyUrlField( fType );
			if ( Strings.Compare( name, "fullUrl", Case.Insenzitive ) )
				return new JellyFullUrlField( fType );

			// Names must match the fields SysVarFieldType.GetJellyVar declares; a new jelly field
			// needs a branch here as well.
			throw new CmsVariableNameException( "Promenna *jelly* neobsahuje pole {0}.", name );
		}

		protected ASysVarField( SysVarFieldType fType )
		{
			_type = fType;
		}

		public virtual object RealValue( Language lang )
		{
			return Value( lang );
		}

		public virtual string FormatedValue( Language lang, string formatName )
		{
			return Value( lang );
		}

		public virtual string FormatedAdminValue( Language lang, string formatName )
		{
			return FormatedValue( lang, formatName );
		}

		public int CompareWith( Language lang, IField f )
		{
			return 0;
		}
	}
}
