/*
 * Field type for each item of a file collection, named "item" and taking the collection's path
 * info; it keeps the collection's language dependence only when that is FirstValue or Values,
 * otherwise None.
 */
using System;

namespace Bet.JellyPot.CmsFieldTypes
{
	/// <summary>
	/// Typ pole prvku v FileCollectionType
	/// </summary>
	[Serializable]
	public class FileColItemType : FileType
	{
		#region CmsFieldType
		public override CmsFieldTypeName typeName
		{
			get { return CmsFieldTypeName.FileColItem; }
		}
		#endregion
		
		#region Konstruktor
		internal static FileColItemType Get( FileCollectionType colType )
		{
			FileColItemType a = new FileColItemType();
			a._fieldName = "item";
			a.pathInfo = colType.pathInfo;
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
