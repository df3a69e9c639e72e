/*
 * Field type for each item of an image collection, named "item" and taking the collection's sizes
 * and alt setting; it keeps the collection's language dependence only when that is FirstValue or
 * Values, otherwise None.
 */
using System;

namespace Bet.JellyPot.CmsFieldTypes
{
	/// <summary>
	/// Typ pole prvku v ImgCollectionType
	/// </summary>
	[Serializable]
	public class ImgColItemType : ImgType
	{
		#region CmsFieldType
		public override CmsFieldTypeName typeName
		{
			get { return CmsFieldTypeName.ImgColItem; }
		}
		#endregion
		
		#region Konstruktor
		internal static ImgColItemType Get( ImgCollectionType colType )
		{
			ImgColItemType a = new ImgColItemType();
			a._fieldName = "item";
			a.sizes = colType._sizes;
			a.useAlt = colType.useAlt;
			a._langDepend = LangDepend.None;
			if ( colType.langDepend == LangDepend.FirstValue  ||  colType.langDepend == LangDepend.Values )
			{
				a._langDepend = colType.langDepend;
			}

			return a;
		}
		#endregion
	}
}
