/*
 * Describes a collection nested in a variable type, or a root collection when no owning type is
 * set, built from a Collection or Spammer element. The constructor reads the item type, ordering,
 * item format, bulk-add and filter flags, the categorizing field and language dependence;
 * ParseDefaultOrder also derives defaultOrderType from the first order key. Title and Desc come
 * from the collection's config node for root collections and from the base class otherwise. Value
 * conversions return null and comparison returns 0, as a collection has no scalar value.
 */
using System;
using System.Xml;

using GalviRen;
using Bet.AppBase;

namespace Bet.JellyPot.CmsFieldTypes
{
	/// <summary>
	/// Popisuje v promìnné vnoøenou kolekci
	/// </summary>
	[Serializable]
	public class CollectionType : CmsFieldType, ICmsCollectionType
	{
		protected LangDepend _langDepend;
		#region Vlastnosti
		public override CmsFieldTypeName typeName
		{
			get { return CmsFieldTypeName.Collection; }
		}

		public override bool isSortable
		{
			get { return false; }
		}


		public CmsVarType itemType { get; protected set; }

		public Order defaultOrder { get; protected set; }

		public DefaultOrderType defaultOrderType { get; protected set; }

		public ItemFormatType itemFormatType { get; protected set; }
		/// <summary>
		/// Využíváno pouze s useItemTemplate == true.
		/// </summary>
		public string itemFormat { get; protected set; }
		public bool withFilter { get; protected set; }
		public bool allowBulkAdd { get; protected set; }

		public override LangDepend langDepend
		{
			get { return _langDepend; }
		}

		/// <summary>
		/// A null _varType marks a collection declared under /Vars rather than inside a type, which
		/// is where Title and Desc then look.
		/// </summary>
		public bool isRootCollection { get { return _varType == null; } }

		public string categoryField { get; protected set; }
		
		public override string Title
		{
			get
			{
				string t = "";
				if ( _varType == null )
					t = SiteConfig.Current.GetNodeValue( "/Vars//Collection[@name=\"{0}\"]/@title", _fieldName );
				else
					t = base.Title;

				// An empty title falls back to the field name; Desc has no such fallback and may
				// stay empty.
				if ( t == "" )
					t = _fieldName;
					
				return t;
			}
		}

		public override string Desc
		{
			get
			{
				string t = "";
				if ( _varType == null )
					t = SiteConfig.Current.GetNodeValue( "/Vars//Collection[@name=\"{0}\"]/@desc", _fieldName );
				else
					t = base.Desc;
					
				return t;
			}
		}
		
		public override bool IsExportAllowed
		{
			get
			{
				// Export permission is looked up on each read by owning type and collection name.
				ExiOptions opt = ExiOptions.GetForCollection( _varType, _fieldName );
				return opt.IsExportAllowed;
			}
		}
		#endregion


		internal static CollectionType Get( CmsVarType t, XmlNode n )
		{
			return new CollectionType( t, n );
		}

		protected CollectionType( CmsVarType t, XmlNode n )
		{
            if ( n.NodeType != XmlNodeType.Element  ||  ( n.Name != "Collection" && n.Name != "Spammer" ) )
				throw new Exception( );
			
			_varType = t;
			_fieldName = n.Attributes["name"].Value;
			itemType = CmsVarType.Get( n.Attributes["itemType"].Value );
			ParseDefaultOrder( n );

			itemFormatType = FormatUtils.GetItemFormatType( n );
			itemFormat = XmlUtils.Attribute( n, "itemFormat" );
			
			allowBulkAdd = Conv.ToBool( XmlUtils.Attribute( n, "allowBulkAdd" ) );
			withFilter = Conv.ToBool( XmlUtils.Attribute( n, "withFilter" ) );

			categoryField = XmlUtils.Attribute( n, "categorizeBy" );
			// Collections parse langDepend with ParseForCollection, while plain fields such as
			// SimpleTableType use ParseForField.
			_langDepend = LangUtils.ParseForCollection( XmlUtils.Attribute( n, "langDepend" ) );
		}

		/// <summary>
		/// Nastaví defaultOrder a defaultOrderType podle zadaného xml elementu.
		/// </summary>
		/// <param name="n"></param>
		protected void ParseDefaultOrder( XmlNode n )
		{
			string str = XmlUtils.Attribute( n, "defaultOrder" );
			Order ord = Order.Get( str );
			defaultOrder = ord;
			defaultOrderType = DefaultOrderType.Field;
			// Only the first order key picks the type. Example: a first key named custom with
			// descending direction gives CustomDescending; a first key named tree gives Tree; any
			// other first key, or no keys at all, leaves Field.
			if ( ord.Count > 0 )
			{
				if ( Strings.Compare( ord[0].fieldName, "custom" ) )
				{
					defaultOrderType = ord[0].direction == OrderDirection.Ascending ? 
						DefaultOrderType.CustomAscending : DefaultOrderType.CustomDescending;
				}
				else if ( Strings.Compare( ord[0].fieldName, "tree" ) )
				{
					defaultOrderType = DefaultOrderType.Tree;
				}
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
			return null;
		}

		public override object RealValue( string value )
		{
			return null;
		}
		#endregion

		public override int CompareWith( string valueA, string valueB )
		{
			return 0;
		}
	}
}
