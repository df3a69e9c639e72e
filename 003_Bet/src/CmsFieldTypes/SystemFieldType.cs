/*
 * Field type for system fields, read from a SystemField element with a name and a searchable flag.
 * Values pass through unchanged as strings, it is never sortable or language dependent, and
 * comparison always returns 0.
 */
using System;
using System.Xml;

using GalviRen;

namespace Bet.JellyPot.CmsFieldTypes
{
	/// <summary>
	/// Systémové pole = ID, datum vytvoøení, datum editace
	/// </summary>
	[Serializable]
	public class SystemFieldType : CmsFieldType
	{
		protected bool _isSearchable;

		public override CmsFieldTypeName typeName
		{
			get { return CmsFieldTypeName.IdString; }
		}

		public override bool isSortable
		{
			get { return false; }
		}

		public override LangDepend langDepend
		{
			get { return LangDepend.None; }
		}

		public override bool isSearchable
		{
			get { return _isSearchable; }
		}


		internal static SystemFieldType Get( CmsVarType t, XmlNode n )
		{
			return new SystemFieldType( t, n );
		}

		protected SystemFieldType( CmsVarType t, XmlNode n )
		{
            if ( n.NodeType != XmlNodeType.Element  ||  n.Name != "SystemField" )
                throw new Exception();
			
			_varType = t;
			_fieldName = n.Attributes[ "name" ].Value;
			// searchable is the only configurable property and is what isSearchable reports.
			_isSearchable = Conv.ToBool( XmlUtils.Attribute( n, "searchable" ) );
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
			// Format ignores lang and formatName and returns the stored string as is.
			return value;
		}

		/// <summary>
		/// Vrací string.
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
