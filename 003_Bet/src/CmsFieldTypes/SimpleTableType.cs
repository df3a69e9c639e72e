/*
 * Field type for a simple table stored as a string, read from a SimpleTable element with a name
 * and language dependence. Format renders the stored value through
 * TableUtils.GenerateSimpleTableContent, while the admin view uses GenerateTextContent; the real
 * value is the raw string. It is excluded from sorting and search, and comparison always returns
 * 0.
 */
using System;
using System.Xml;

using GalviRen;

namespace Bet.JellyPot.CmsFieldTypes
{
	[Serializable]
	public class SimpleTableType : CmsFieldType
	{
		protected LangDepend _langDepend;

		public override CmsFieldTypeName typeName
		{
			get { return CmsFieldTypeName.SimpleTable; }
		}

		public override bool isSortable
		{
			get { return false; }
		}

		public override LangDepend langDepend
		{
			get { return _langDepend; }
		}

		public override bool isSearchable
		{
			get { return false; }
		}


		internal static SimpleTableType Get( CmsVarType t, XmlNode n )
		{
			return new SimpleTableType( t, n );
		}

		protected SimpleTableType( CmsVarType t, XmlNode n )
		{
            if ( n.NodeType != XmlNodeType.Element  ||  n.Name != "SimpleTable" )
                throw new Exception();
			
			_varType = t;
			_fieldName = n.Attributes["name"].Value;
			// Plain fields parse langDepend with ParseForField, unlike collections.
			_langDepend = LangUtils.ParseForField( XmlUtils.Attribute( n, "langDepend" ) );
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
			return TableUtils.GenerateSimpleTableContent( value );
		}

		public override string FormatAdmin( Language lang, string value, string formatName )
		{
			return TableUtils.GenerateTextContent(value);
		}

		/// <summary>
		/// Vrací øetìzec.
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
	}
}
