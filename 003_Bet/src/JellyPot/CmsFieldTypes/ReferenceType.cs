/*
 * Describes a CMS field whose value points at another variable. The element's attributes supply
 * the source collection (sourceCol, or targetCol when that is empty), the source method name and
 * the source variable type. GetTargetVariable resolves a stored value according to the sourceType
 * inherited from AReferenceType. That is a path under an absolute collection, a path under the
 * base variable's collection, or an ID lookup. Encode writes a variable's sid as the stored value.
 */
using System;
using System.Xml;
using GalviRen;

namespace Bet.JellyPot.CmsFieldTypes
{
	[Serializable]
	public class ReferenceType : AReferenceType
	{
		public override CmsFieldTypeName typeName { get { return CmsFieldTypeName.Reference; } }
		public override bool isSortable { get { return false; } }
		public override LangDepend langDepend { get { return LangDepend.None; } }
		
		public override IVarCollection GetRefSourceCollection(Language lang, Variable baseVariable)
		{
			return base.GetRefSourceCollection(lang, baseVariable);
		}
		
		internal Variable GetTargetVariable(IField refField, Variable baseVariable)
		{
			Variable v = null;
			string fldValue = Field.InnerValueOf(refField);
			// An empty value is treated as "0" so that a path or an ID can still be built from it.
			if (fldValue == "") fldValue = "0";
			if (sourceType == SourceType.AbsoluteCol)
			{
				string vName = PathUtils.JoinCI(_sourceCollection, fldValue);
				v = Variable.Get(vName);
			}else if (sourceType == SourceType.RelativeCol)
			{
				// The relative mode builds its path from the base variable's name, so it cannot
				// work without one.
				if (baseVariable == null)
					throw new ArgumentNullException("baseVariable", "Pro relativně odkazované reference je potřeba zadat bázovou proměnnou.");
				string vName = PathUtils.JoinCI(baseVariable.name + _sourceCollection, fldValue);
				v = Variable.Get(vName);
			}else if (sourceType == SourceType.Method)
			{
				// The stored value is treated as an encoded ID here.
				v = GetTargetVariableBySource(refField, fldValue);
			}
			// Any other sourceType leaves v null.
			return v;
		}
		
		protected Variable GetTargetVariableBySource(IField refField, string refValue)
		{
			// Looks up by the decoded ID without throwing. A missing variable, or one whose type
			// name differs from the source type, is replaced by the variable at the first possible
			// path of the source type; an empty path list throws.
			Variable v = Variable.GetById(VarIdUtils.DecodeInt(refValue), NotFoundMode.ReturnNull);
			if (v == null || v.varType.name != _sourceVarType)
			{
				string[] vPaths = CmsVarType.GetAllPosiblePaths(_sourceVarType);
				if (vPaths.Length == 0) throw new WrongImplementationException("Ex. 188");
				v = Variable.Get(vPaths[0]);
			}
			return v;
		}
		
		internal static ReferenceType Get(CmsVarType t, XmlNode n)
		{
			return new ReferenceType(t, n);
		}
		
		protected ReferenceType(CmsVarType t, XmlNode n)
		{
			if (n.NodeType != XmlNodeType.Element || n.Name != "Reference")
				throw new Exception();
			_varType = t; _fieldName = n.Attributes["name"].Value;
			_sourceCollection = XmlUtils.Attribute(n, "sourceCol");
			// targetCol is the alternative attribute, used when sourceCol is empty.
			if (_sourceCollection == "") _sourceCollection = XmlUtils.Attribute(n, "targetCol");
			_sourceMethodName = XmlUtils.Attribute(n, "sourceMethod");
			_sourceVarType = XmlUtils.Attribute(n, "sourceVarType");
		}
		
		public override string Format(Language lang, string value, string formatName) {return value;}
		
		public static string Encode(Variable v)
		{
			if (v == null) return "";
			return v.sid;
		}
		
		public static string Encode(string sid)
		{
			return sid;
		}
		
		public override object RealValue(string value)
		{
			return value;
		}
		
		public override int CompareWith(string valueA, string valueB) {return 0;}
	}
}
