/*
 * Describes a text CMS field configured by a Text element, which supplies the language dependence,
 * a searchable flag and a text interpretation. Format renders the value through that
 * interpretation, RealValue returns the text unchanged, and sorting uses the current culture's
 * string comparison.
 */
namespace Bet.JellyPot.CmsFieldTypes {
	using System;
	using System.Xml;
	using GalviRen;
	
	
	[Serializable]
	public class TextType : CmsFieldType {
		protected LangDepend _langDepend;
		protected TextInterpretation _textInterpret;
		protected bool _isSearchable;

		public override CmsFieldTypeName typeName { get { return CmsFieldTypeName.Text; } }
		
		public override bool isSortable { get { return true; } }
		
		public override LangDepend langDepend { get { return _langDepend; } }

		public override bool isSearchable { get { return _isSearchable; } }
		
		internal static TextType Get(CmsVarType t, XmlNode n)
		{
			return new TextType(t, n);
		}
		
		protected TextType(CmsVarType t, XmlNode n)
		{
			if (n.NodeType != XmlNodeType.Element || n.Name != "Text")
				throw new Exception();
			_varType = t; _fieldName = n.Attributes["name"].Value;
			_langDepend = LangUtils.ParseForField(XmlUtils.Attribute(n, "langDepend"));
			_isSearchable = Conv.ToBool(XmlUtils.Attribute(n, "searchable"));
			// The interpretation is read from the whole element, and Format depends on it.
			_textInterpret = TextInterpretationUtils.GetInterpretation(n);
		}
	
		public override string Format(Language lang, string value, string formatName)
		{
			return FormatUtils.FormatText(value, _textInterpret, formatName);
		}
		
		public override object RealValue(string value)
		{
			return value;
		}
		
		public override int CompareWith(string valueA, string valueB)
		{
			// String.CompareTo uses the current culture, so the order follows its rules rather
			// than character codes.
			return valueA.CompareTo(valueB);
		}
	}
}
