/*
 * Describes a text CMS field configured by a SimpleText element. The constructor delegates to Ini,
 * which reads the language dependence, the searchable flag and the text interpretation from the
 * element. Format applies that interpretation, RealValue returns the text as is, and sorting
 * compares the raw strings.
 */
namespace Bet.JellyPot.CmsFieldTypes {
	using System;
	using System.Xml;
	using GalviRen;
	
	
	[Serializable]
	public class SimpleTextType : CmsFieldType {
		protected LangDepend _langDepend;
		protected TextInterpretation _textInterpret;
		protected bool _isSearchableField;
		
		public override CmsFieldTypeName typeName { get { return CmsFieldTypeName.SimpleText; } }
		
		public override bool isSortable { get { return true; } }
		
		public override LangDepend langDepend { get { return _langDepend; } }

		public override bool isSearchable { get { return _isSearchableField; } }
		
		internal static SimpleTextType Get(CmsVarType t, XmlNode n)
		{
			return new SimpleTextType(t, n);
		}
		
		protected SimpleTextType(CmsVarType t, XmlNode n)
		{
			Ini(t, n);
		}
		
		/// <summary>
		/// Protected so that it can run apart from the constructor; it throws unless the node is a
		/// SimpleText element.
		/// </summary>
		protected void Ini(CmsVarType t, XmlNode n)
		{
			if (n.NodeType != XmlNodeType.Element || n.Name != "SimpleText")
				throw new Exception();
			_varType = t; _fieldName = n.Attributes["name"].Value;
			_langDepend = LangUtils.ParseForField(XmlUtils.Attribute(n, "langDepend"));
			_isSearchableField = Conv.ToBool(XmlUtils.Attribute(n, "searchable"));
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
			// String.CompareTo compares using the current culture, so the order follows its rules
			// rather than character codes.
			return valueA.CompareTo(valueB);
		}
	}
}
