/*
 * Imports translated field values for one language from an XML document. The root holds Variable
 * and Collection elements, and collections nest further variables. Each Variable is looked up by
 * its id attribute, its Field children are written with SetFieldValue, and it is resaved once if
 * any field was written. Unknown variables and fields that are not language dependent are
 * collected in ErrCol rather than stopping the import. Callers read them afterwards through
 * isNoErrs and errs.
 */
using System;
using System.Xml;

using GalviRen;

namespace Bet.JellyPot
{
	class TranslateImporter
	{
		protected Language _lang;

		protected ErrCol _errs;


		public bool isNoErrs
		{
			get { return _errs.isNoErrs; }
		}

		public string[] errs
		{
			get { return _errs.errMsgs; }
		}

		////////////////////////////

		public TranslateImporter(Language lang)
		{
			_lang = lang;
			_errs = new ErrCol();
		}


		/// <param name="xDoc">vstupní data</param>
		public void Import(XmlDocument xDoc)
		{
			XmlElement xRoot = xDoc.DocumentElement;

			// Only element children are considered. Elements with other names are ignored.
			foreach(XmlNode x in xRoot.ChildNodes)
				if (x.NodeType == XmlNodeType.Element)
				{
					if (x.Name == "Variable")
						ImportVariable((XmlElement)x);
					else if (x.Name == "Collection")
						ImportCollection((XmlElement)x);
				}

		}


		/////////////////////////////////////////////////////////


		protected void ImportVariable(XmlElement x)
		{
			string id = XmlUtils.Attribute(x, "id");
			Variable v = Variable.GetById(id, NotFoundMode.Return_Null);
			if (v == null)
			{
				_errs.Add("Proměnná {0} nebyla v databázi nalezena.", id);
				return;
			}

			bool isChange = false;

			foreach(XmlNode xNode in x.ChildNodes)
				if (xNode.NodeType == XmlNodeType.Element)
				{
					if (xNode.Name == "Field")
					{
						bool ch = ImportField((XmlElement)xNode, v);
						isChange |= ch;
					}
					else if (xNode.Name == "Collection")
						ImportCollection((XmlElement)xNode);
				}

			// Resaved once, and only if at least one field was written. Variables in nested
			// collections are saved by their own ImportVariable call.
			if (isChange)
				v.Resave();
		}

		/// <returns>true if field needs to be saved</returns>
		protected bool ImportField(XmlElement x, Variable v)
		{
			string name = XmlUtils.Attribute(x, "name");
			bool htmlContent = Conv.ToBool(XmlUtils.Attribute(x, "htmlContent"));

			IField field = v.GetField(name, NotFoundMode.Return_Null);
			if (field.Type.isEmptyType)
			{
				_errs.Add("Proměnná {0} neobsahuje pole {1}.", v.name, name);
				return false;
			}

			if (field.Type.langDepend == LangDepend.NotLangDepend)
			{
				_errs.Add("Pole {1} proměnné {0} není označeno jako jazykově závislé.", v.name, name);
				return false;
			}

			// With htmlContent the inner markup is stored as HTML; otherwise only the text content
			// is taken.
			string value = htmlContent ? x.InnerXml : x.InnerText;
			v.SetFieldValue(_lang, name, value);

			return true;
		}

		protected void ImportCollection(XmlElement x)
		{
			foreach(XmlNode xNode in x.ChildNodes)
				if (xNode.NodeType == XmlNodeType.Element && xNode.Name == "Variable")
					ImportVariable((XmlElement)xNode);
		}



	}
}
