/*
 * Describes a field type that holds no value: formatting and conversion both give null, any two
 * values compare equal, and it is neither sortable nor language-dependent.
 */
namespace Bet.JellyPot.CmsFieldTypes {
	using System;
	
	[Serializable]
	public class EmptyType : CmsFieldType {
		public override CmsFieldTypeName typeName { get { return CmsFieldTypeName.Empty; } }
		
		public override bool isSortable { get { return false; } }
		
		public override LangDepend langDepend { get { return LangDepend.None; } }
		
		/// <summary>
		/// Each call returns a new instance, since the constructor is protected.
		/// </summary>
		public static EmptyType Get()
		{
			return new EmptyType();
		}
		
		protected EmptyType()
		{}

		public override string Format(Language lang, string value, string formatName) {
			return null;
		}
		
		public override object RealValue(string value)
		{
			return null;
		}
		
		public override int CompareWith(string valueA, string valueB) {return 0;}
	}
}
