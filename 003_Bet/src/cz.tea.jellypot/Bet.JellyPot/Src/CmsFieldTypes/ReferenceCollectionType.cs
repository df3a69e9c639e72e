using System;
using System.Collections.Generic;
using System.Xml;

using GalviRen;
using Bet.AppBase;

namespace Bet.JellyPot.CmsFieldTypes
{
	/// <summary>
	/// Typ pole, pres ktere lze navazat vazbu na jine promenne.
	/// Dové hodnoty sestávájí z id odkazovaných promìnných oddìleným èárkamy.
	/// </summary>
	[Serializable]
	public partial class ReferenceCollectionType : AReferenceType
	{
		protected LangDepend _langDepend;
		protected string _defaultOrder;
		
		public const string orderCustomString = "custom";
		public const string orderDefaulString = "default";
		
		public override CmsFieldTypeName typeName
		{
			get { return CmsFieldTypeName.RefCollection; }
		}

		public override bool isSortable
		{
			get { return false; }
		}

		public override LangDepend langDepend
		{
			get { return _langDepend; }
		}
		
		public string defaultOrder
		{
			get { return _defaultOrder; }
		}
		
		public bool isWithoutOrder
		{
			get { return (_defaultOrder == "" || _defaultOrder == orderDefaulString); }
		}
		
		public bool isCustomOrder
		{
			get { return _defaultOrder == orderCustomString; }
		}
		
		#region AReferenceType
		/// <summary>
		/// Vrac promìné v kolekci urèené atributem sourceCollection, tak, jak jsou definovány pro pouití ve výbìru (v ovládacích prvcích). 
		/// </summary>
		/// <param name="lang"></param>
		/// <returns></returns>
		public override IVarCollection GetRefSourceCollection( Language lang, Variable baseVariable )
		{
			IVarCollection res = base.GetRefSourceCollection( lang, baseVariable );
			if ( isCustomOrder == false  &&  isWithoutOrder == false  &&  res is Collection )
				((Collection)res).Sort( Language.Empty, defaultOrder );
			return res;
		}
		#endregion
		#region Zisk odkazované kolekce
		/// <summary>
		/// Vrátí odkazovanou kolekci pro pole refField.
		/// 
		/// Je-li sourceCollection relativní kolekce, je pro získání kolekce pouita baseVariable a její jméno.
		/// </summary>
		/// <param name="lang"></param>
		/// <param name="refField"></param>
		/// <param name="baseVariable"></param>
		/// <returns></returns>
		public Collection GetTargetCollection( Language lang, IField refField, Variable baseVariable )
		{
			string ids = refField.Value( lang );
			List<int> lids = new List<int>();
			foreach ( string id in Strings.SplitAndTrim( ids, "," ) )
			{
				int i = VarIdUtils.DecodeInt( id );
				if ( i > 0)
					lids.Add( i );
			}
			
			Collection col = null;
			if ( sourceType == SourceType.AbsoluteCol  ||  sourceType == SourceType.RelativeCol )
			{
				string collName = _sourceCollection;
				if ( sourceType == SourceType.RelativeCol )
					collName = baseVariable.name + _sourceCollection;
				
				col = Collection.Get( collName, lids.ToArray() );
				
				if ( _defaultOrder == orderCustomString )
				{
					// zajímá nás poøadí pøijmutí
				}
				else if ( _defaultOrder == "" || _defaultOrder == orderDefaulString )
				{
					col.Sort( lang );
				}
				else
				{
					col.Sort( lang, Order.Get( _defaultOrder ) );
				}
			}
			else 
			if ( sourceType == SourceType.Method )
			{
				col = GetTargetCollectionBySource( lang, lids.ToArray() );
			}
 
			return col;
		}
		
		#endregion
		
		/// <summary>
		/// Odkazované proměnné, které vrací metoda sourceMethod, s id ze seznamu ids, v pořadí seznamu
		/// (kolekce, do níž proměnné patří).
		/// </summary>
		protected Collection GetTargetCollectionBySource( Language lang, int[] ids )
		{
			foreach ( Variable v in (VariableList)GetRefSourceCollectionBySource() )
			{
				if ( Array.IndexOf( ids, v.id ) > -1 )
					return Collection.Get( v.parentColName, ids );
			}
			return null;
		}
		
		#region Konstruktor
		
		internal static ReferenceCollectionType Get( CmsVarType t, XmlNode n )
		{
			return new ReferenceCollectionType( t, n ); 
		}
		
		protected ReferenceCollectionType( CmsVarType t, XmlNode n )
		{
			if ( n.NodeType != XmlNodeType.Element  ||  n.Name != "ReferenceCollection" )
				throw new Exception( );

			_varType = t;
			_fieldName = n.Attributes["name"].Value;
			_sourceCollection = XmlUtils.Attribute( n, "sourceCol" );
			if (_sourceCollection == "")
				_sourceCollection = XmlUtils.Attribute( n, "targetCol" );
			_defaultOrder = XmlUtils.Attribute( n, "defaultOrder" );
			_langDepend = LangUtils.ParseForField( XmlUtils.Attribute( n, "langDepend" ) );
		}
		#endregion
		
		#region Konvertory hodnot
		
		public override string Format( Language lang, string value, string formatName )
		{
			return value;
		}

		public static string Encode( Variable[] vs )
		{
			if ( vs == null )
				return "";
			else
				return Strings.Join( ", ", Array.ConvertAll<Variable, String>( vs, delegate( Variable v ) { return v.sid; } ) );
		}
		
		public static string Encode( string[] sid )
		{
			if ( sid == null )
				return null;
			else
				return Strings.Join( ", ", sid );		
		}
		
		/// <summary>
		/// Vrací string[]
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public override object RealValue( string value )
		{
			return Strings.SplitAndTrim( value, "," );
		}
		
		
		#endregion

		public override int CompareWith( string valueA, string valueB )
		{
			return 0;
		}

	}
}
