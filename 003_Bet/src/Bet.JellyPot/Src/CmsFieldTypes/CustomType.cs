using System;
using System.Xml;

using GalviRen;

namespace Bet.JellyPot.CmsFieldTypes
{
	/// <summary>
	/// Pole, které není nadáno svojí semantikou, ale je využiváno v administraci jako pøíklad
	/// vlastího openexi pole pro promìnnou.
	/// </summary>
	[Serializable]
	public class CustomType : CmsFieldType
	{
		public override CmsFieldTypeName typeName
		{
			get { return CmsFieldTypeName.CustomField; }
		}

		public override bool isSortable
		{
			get { return false; }
		}

		public override LangDepend langDepend
		{
			get { return LangDepend.None; }
		}


		internal static CustomType Get( CmsVarType t, XmlNode n )
		{
			return new CustomType( t, n );
		}

		protected CustomType(CmsVarType t, XmlNode n)
		{
            if ( n.NodeType != XmlNodeType.Element  ||  n.Name != "CustomField" )
                throw new Exception();
			
			_varType = t;
			_fieldName = n.Attributes["name"].Value;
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


		#region Pøi práci v administraci
		internal static string GetControlPath( string typeName, string fieldName )
		{
			XmlElement el = (XmlElement)SiteConfig.Current.GetNode(
				"/Types/Type[@name=\"{0}\"]/CustomField[@name=\"{1}\"]",
				typeName, fieldName );
			return el.Attributes[ "control" ].Value;
		}
		#endregion
	}
}
