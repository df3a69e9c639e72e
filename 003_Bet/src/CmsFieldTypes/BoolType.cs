/*
 * Field type for true/false values, read from a Bool element that gives the field name and a
 * defaultValue attribute. Values are kept as strings: Parse and RealValue turn them into bool
 * through Conv.ToBool, Encode writes "true" or "false", and CompareWith orders them as bools, so
 * false sorts before true.
 */
using System;
using System.Xml;

using GalviRen;

namespace Bet.JellyPot.CmsFieldTypes
{
	/// <summary>
	/// Logickýè typ.
	/// </summary>
	[Serializable]
	public class BoolType : CmsFieldType
	{
		protected bool _defaultValue;

		public override CmsFieldTypeName typeName
		{
			get { return CmsFieldTypeName.Bool; }
		}

		public override bool isSortable
		{
			get { return true; }
		}
        
		public bool defaultValue
		{
			get { return _defaultValue; }
		}

		public override LangDepend langDepend
		{
			get { return LangDepend.None; }
		}


		internal static BoolType Get( CmsVarType t, XmlNode n )
		{
			return new BoolType( t, n );
		}

		protected BoolType( CmsVarType t, XmlNode n )
		{
            if ( n.NodeType != XmlNodeType.Element  ||  n.Name != "Bool" )
                throw new Exception();
			
			_varType = t;
			_fieldName = n.Attributes["name"].Value;
			_defaultValue = Conv.ToBool( XmlUtils.Attribute( n, "defaultValue" ) );
		}


		#region Konvertory hodnot
		/// <summary>
		/// Pokusí se formátovat pole.
		///	V pøípadì neúspìchu vyhodí výjimku.
		/// </summary>
		/// <param name="lang"></param>
		/// <param name="value">Value reprezentace typu</param>
		/// <returns></returns>
		public override string Format( Language lang, string value, string formatName )
		{
			return FormatUtils.FormatBool( value );
		}

		/// <summary>
		/// Vrací boolean.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public override object RealValue( string value )
		{
			return Conv.ToBool( value );
		}


		public static bool Parse( string s )
		{
			return Conv.ToBool( s );
		}

		/// <summary>
		/// Produces the lowercase strings used as stored field values, which Parse reads back.
		/// </summary>
		public static string Encode( bool d )
		{
			if ( d == false )
				return "false";
			else
				return "true";
		}

		#endregion
		
		public override int CompareWith( string valueA, string valueB )
		{
			// Example: valueA "false" and valueB "true" give a negative result, since
			// bool.CompareTo puts false before true.
			return Parse( valueA ).CompareTo( Parse( valueB ) );
		}

	}
}
