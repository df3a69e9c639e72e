/*
 * Describes the sorter field that holds an item's position in a collection. The field is always
 * named sorterFieldName and does not depend on language. Values parse as int for sorting and
 * RealValue, and Format can apply a numeric format to them. The overloads that take a collection
 * type build an instance with no owning variable type.
 */
namespace Bet.JellyPot.CmsFieldTypes {
	using System;
	using GalviRen;
	
	[Serializable]
	public class SorterType : CmsFieldType {
		public override CmsFieldTypeName typeName { get { return CmsFieldTypeName.Sorter; } }
		
		public override bool isSortable { get { return true; } }
		
		public override LangDepend langDepend { get { return LangDepend.None; } }
		
		protected SorterType()
		{
			_fieldName = sorterFieldName;
		}
		
		protected SorterType(CmsVarType t) : this() { _varType = t; }
		
		internal static SorterType Get(CmsVarType t)
		{
			return new SorterType(t);
		}
		
		internal static SorterType Get(FileCollectionType colType)
		{
			SorterType t = new SorterType();
			return t;
		}
		
		internal static SorterType Get(ImgCollectionType imgColType)
		{
			SorterType t = new SorterType();
			return t;
		}
		
		public override string Format(Language lang, string value, string formatName)
		{
			// With no format name the value is returned as is.
			if (formatName == null || formatName == "") return value;
			string resolved = value;
			// int.MinValue marks text that is not a number; such text is returned unformatted.
			int numRes = Conv.ToInt(value, int.MinValue);
			if (numRes != int.MinValue)
			{
				try
				{
					// formatName is first looked up as a named format, and is used directly as a
					// .NET format string when that gives no format string; with "D3", 7 becomes
					// "007".
					resolved = string.Format("{0:" + (FormatUtils.GetFormat(formatName)?.formatString ?? formatName) + "}", numRes);
				}catch(FormatException ex)
				{
					// A bad format string is rethrown as a CmsFormatException that names the
					// format.
					throw new CmsFormatException(ex, "{0} is not valid format name.", formatName);
				}
			}
			return resolved;
		}
		
		public static int Parse(string value)
		{
			return Conv.ToInt(value);
		}
		
		public override object RealValue(string value)
		{
			return Conv.ToInt(value);
		}
		
		public override int CompareWith(string valueA, string valueB)
		{
			return Parse(valueA).CompareTo(Parse(valueB));
		}
	}
}
