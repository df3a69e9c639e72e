using System;
using System.Xml;

using GalviRen;

namespace Bet.JellyPot.CmsFieldTypes
{
	/// <summary>
	/// Vèelenkové pole. Vzhledem k tomu, že na umístìní tohoto pole a jeho chování pod 
	/// hlediskem ukládání do db má vliv langDepend, není tøída abstraktní.
	/// </summary>	
	[Serializable]
	public class TinyTextType : CmsFieldType
	{
		protected LangDepend _langDepend;
		protected bool _isSearchable;

		public override CmsFieldTypeName typeName
		{
			get { return CmsFieldTypeName.TinyText; }
		}

		public override bool isSortable
		{
			get { return true; }
		}

		public override LangDepend langDepend
		{
			get { return _langDepend; }
		}

		public override bool isSearchable
		{
			get { return _isSearchable; }
		}


		internal static TinyTextType Get( CmsVarType t, XmlNode n )
		{
			return new TinyTextType( t, n );
		}

		protected TinyTextType( CmsVarType t, XmlNode n )
		{
            if ( n.NodeType != XmlNodeType.Element  ||  n.Name != "TinyText" )
				throw new Exception( );

			_varType = t;
			_fieldName = n.Attributes["name"].Value;
			_langDepend = LangUtils.ParseForField( XmlUtils.Attribute( n, "langDepend" ) );
			_isSearchable = Conv.ToBool( XmlUtils.Attribute( n, "searchable" ) );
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
			return FormatUtils.FormatText( value, TextInterpretation.Html, formatName );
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
			return valueA.CompareTo( valueB );
		}
		
	}
}
