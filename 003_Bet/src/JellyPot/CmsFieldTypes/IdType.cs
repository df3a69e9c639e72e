/*
 * Describes the numeric ID field of a CMS record. It is created through GetNew and never depends
 * on language. Stored text is parsed as an int for RealValue and for sorting, so IDs order by
 * number; Format returns the text unchanged.
 */
namespace Bet.JellyPot.CmsFieldTypes {
	using System;
	using GalviRen;
	
	[Serializable]
	public class IdType : CmsFieldType {
		public override CmsFieldTypeName typeName { get { return CmsFieldTypeName.Id; } }
		
		public override bool isSortable { get { return true; } }
		
		public override LangDepend langDepend { get { return LangDepend.None; } }
		
		public static IdType GetNew()
		{
			return new IdType();
		}
		
		protected IdType()
		{}

		public override string Format(Language lang, string value, string formatName) {
			return value;
		}
		
		public static int Parse(string value)
		{
			return Conv.ToInt(value);
		}
		
		public override object RealValue(string value)
		{
			return Conv.ToInt(value);
		}
		
		/// <summary>
		/// Numeric comparison puts "9" before "10", unlike plain text order.
		/// </summary>
		public override int CompareWith(string valueA, string valueB)
		{
			return Parse(valueA).CompareTo(Parse(valueB));
		}
	}
	

}
