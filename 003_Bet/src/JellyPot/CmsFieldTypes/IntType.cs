/*
 * Describes a nullable integer CMS field configured by an Int element. Parse turns stored text
 * into int?, and Format, RealValue and CompareWith all share it. Encode is the reverse and writes
 * null as an empty string.
 */
namespace Bet.JellyPot.CmsFieldTypes {
	using System;
	using System.Xml;
	using GalviRen;
	
	
	[Serializable]
	public class IntType : CmsFieldType {
		protected LangDepend _langDepend;
		
		public override CmsFieldTypeName typeName { get { return CmsFieldTypeName.Int; } }
		
		public override bool isSortable { get { return true; } }

		public override LangDepend langDepend { get { return _langDepend; } }
		
		internal static IntType Get(CmsVarType t, XmlNode n)
		{
			return new IntType(t, n);
		}
		
		protected IntType(CmsVarType t, XmlNode n)
		{
			if (n.NodeType != XmlNodeType.Element || n.Name != "Int")
				throw new Exception();
			_varType = t; _fieldName = n.Attributes["name"].Value;
			_langDepend = LangUtils.ParseForField(XmlUtils.Attribute(n, "langDepend"));
		}
		
		public override string Format(Language lang, string value, string formatName)
		{
			int? num = Parse(value);
			return FormatUtils.FormatInt(lang, num, formatName); 
		}
		
		public static int? Parse(string value)
		{
			return Conv.ToIntNullable(value);
		}
		
		public static string Encode(int? i) {
			if (i == null) return "";
			return i.ToString();
		}
		
		public override object RealValue(string value)
		{
			return Parse(value);
		}

		public override int CompareWith(string valueA, string valueB)
		{
			// Values that Parse returns as null sort before every number, and two such values are
			// equal; a null against 5 gives -1.
			int? a = Parse(valueA), b = Parse(valueB);
			if (a == null && b == null) return 0;
			if (a == null) return -1;
			if (b == null) return 1;
			return a.Value.CompareTo(b.Value);
		}
	}
}
