using System;
using System.Xml;

using GalviRen;

namespace Bet.JellyPot.CmsFieldTypes
{
	/// <summary>
	/// Konstatní pole typu %&%
	/// </summary>
	[Serializable]
	public class ConstType : CmsFieldType
	{
		protected string _value;
		
		public override CmsFieldTypeName typeName
		{
			get { return CmsFieldTypeName.Const; }
		}

		public override bool isSortable
		{
			get { return false; }
		}

		public override LangDepend langDepend
		{
			get { return LangDepend.None; }
		}


		internal static ConstType Get( CmsVarType t, XmlNode n )
		{
			return new ConstType( t, n );
		}

		/// <summary>
		/// Stará se o doplnìní konstanty a název.
		/// </summary>
		/// <param name="n"></param>
		protected ConstType(CmsVarType t, XmlNode n)
		{
			Ini( t, n );
		}

		protected void Ini( CmsVarType t, XmlNode n )
		{
            if ( n.NodeType != XmlNodeType.Element  ||  n.Name != "Const" )
                throw new Exception();
			
			_varType = t;
			_fieldName = n.Attributes["name"].Value;
			_value = n.Attributes["value"].Value;
		}

		public string constValue
		{
			get { return _value; }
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
