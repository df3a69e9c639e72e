/*
 * Builds an XML document of texts to translate for one language. A TextsToTranslate root is
 * created with app, version, language and date attributes. Exportable root variables are added
 * first, then the configured collections. ExportVariable and ExportCollection call each other for
 * nested collections. Each builds its element but appends it to the parent only when something
 * non-empty ended up inside. As a result, branches with no text leave no trace in the output.
 */
using System;
using System.Xml;

using GalviRen;
using Bet.JellyPot;

namespace Bet.JellyPot
{
	public static class TranslateUtils
	{
		public static XmlDocument Export(Language lang)
		{
			TranslateExporter te = new TranslateExporter(lang);
			XmlDocument doc = te.Export();
			return doc;
		}


        /// <summary>
		/// Exportuje proměnné pro překladatele. příslušný XSLT je umístěn v administraci.
		/// </summary>
		public class TranslateExporter
		{
			protected Language lang;
			public TranslateExporter(Language lang)
			{
				this.lang = lang;
			}


			/// <summary>
			/// Vytvoří hlavičku XML a otevře kontejner TextsToTranslate. Do tohoto kontejneru dáme všechny byznys proměnné, texty made in CMS vkládáme teprve do dokumentu texty ve funkci gen_xml_file.php.
			/// </summary>
			/// <returns>XmlDocument s texty pro překlad</returns>
			public XmlDocument Export()
			{
				XmlDocument xdoc = new XmlDocument();
				XmlDeclaration dec = xdoc.CreateXmlDeclaration("1.0", "utf-8", "");
				xdoc.AppendChild(dec);
				xdoc.AppendChild(xdoc.CreateWhitespace(Environment.NewLine));
				XmlElement xTexts = xdoc.CreateElement("TextsToTranslate");
				xTexts.SetAttribute("app", "JellyPot");
				xTexts.SetAttribute("exportVersion", "2.2");
				xTexts.SetAttribute("lang", lang.name);
				xTexts.SetAttribute("date", XmlUtils.FormatCzDateTime(DateTime.Now));
				xdoc.AppendChild(xTexts);

				XmlElement xCont = xTexts;

				//proměnné
				foreach (string name in SiteConfig.GetVariableNames())
				{
					ExiOptions options = ExiOptions.GetForRootVar(name);
					if (!options.IsExportAllowed) { continue; }
					Variable v = Variable.Get(name);
					// Root variables with id -1 are left out of the export.
					if (v.id == -1) { continue; }
					ExportVariable(v, xCont);
				}


				//kolekce
				foreach (string name in SiteConfig.GetCollectionNames())
				{
					ExportCollection(name, xCont);
				}
				
				return xdoc;
			}

			


			protected bool ExportCollection(string colName, XmlElement xParent)
			{
				bool haveItems = false;
				// The collection is loaded with Language.Empty, while field values are read later
				// in the exporter's own language.
				Collection col = Collection.Get(Language.Empty, colName);
				if (!col.colType.IsExportAllowed) { return false; }
				// Collections whose items are language-dependent as whole items are not exported
				// at all.
				if (col.colType.langDepend == LangDepend.Items) { return false; }

				XmlElement xCol = xParent.OwnerDocument.CreateElement("Collection");
				xCol.SetAttribute("name", colName);
				XmlElement xcc = xCol;

				foreach (Variable v in col)
				{
					ExportVariable(v, xcc);
				}

				if (xcc.HasChildNodes)
				{
					xParent.AppendChild(xCol);
					haveItems = true;
				}

				return haveItems;
			}



			protected bool ExportVariable(Variable v, XmlElement xParent)
			{
				XmlElement xVar = xParent.OwnerDocument.CreateElement("Variable");
				xVar.SetAttribute("id", VarIdUtils.CodeInt(v.id));
				bool haveItems = false;

				foreach (CmsFieldType ct in v.varType)
				{
					// Only text fields that can differ by language and are allowed for export go
					// in. Collection fields are handled in the branch below.
					if (ct.isTextType && ct.langDepend != LangDepend.Constant && ct.IsExportAllowed)
					{
						XmlElement xField = xVar.OwnerDocument.CreateElement("Field");
						xField.SetAttribute("name", ct.fieldName);
						string content = v.GetField(ct.fieldName).Value(lang);
						if (ct.typeName == CmsFieldTypeName.TinyText) 
						{
							xField.SetAttribute("htmlContent", "true"); 
							// InnerXml parses content as markup, so TinyText values must be
							// well-formed XML fragments or the setter throws XmlException.
							xField.InnerXml =  Environment.NewLine + content + Environment.NewLine; 
						}
						else if (ct.typeName == CmsFieldTypeName.Text) 
						{
							// InnerText escapes the content, so Text values stay plain text,
							// padded with line breaks like TinyText.
							xField.InnerText = Environment.NewLine + content + Environment.NewLine; 
						}
						else
						{ 
							xField.InnerText = content; 
						}

						//nezapisuje prazdne
						if (!Strings.IsNullEmptyOrWhite(content))
						{ 
							xVar.AppendChild(xField); 
							haveItems = true;
						}
					}
					else if (ct.isCollectionType && ct.IsExportAllowed && !ct.isReferenceType)
					{
						
						// Reference-type collection fields are skipped. The nested collection's
						// name is joined from the variable name and the field name.
						bool ch = ExportCollection(PathUtils.JoinVF(v.name, ct.fieldName), xVar);
						// The bitwise OR keeps haveItems true once any field or nested collection
						// has produced output.
						haveItems |= ch;
					}
				}

				if (haveItems)
				{ xParent.AppendChild(xVar); }
				
				return haveItems;
			}
		}

	}
}
