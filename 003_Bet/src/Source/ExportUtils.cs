/*
 * Builds an XML export of site content as an XmlDocument in either the 2.1 or the 2.2 format.
 * XmlExport21 and XmlExport22 each create an XmlExporter21 with the matching version and call
 * Export. Export writes the root element and a Variables container, then fills it with root
 * variables followed by collections, file collections and galleries. ExportCollection20 and
 * ExportVariable20 call each other: a collection writes one Variable element per item, and a
 * variable with a collection core field writes a nested Collection. An optional list of names in
 * limitToVars filters every level through IsInLimitDefinition.
 */
using System;
using System.Xml;
using GalviRen;

namespace Bet.JellyPot
{
	public class ExportUtils
	{
		#region XmlExport
		public static XmlDocument XmlExport21()
		{
			XmlExporter21 xe = new XmlExporter21(ExiVersion.Ver21);
			XmlDocument body = xe.Export();

			return body;
		} //XmlExport()

		public static XmlDocument XmlExport22()
		{
			XmlExporter21 xe = new XmlExporter21(ExiVersion.Ver22);
			XmlDocument body = xe.Export();

			return body;
		} //XmlExport()

		/// <summary>
		/// Writes the value unchanged as element text; XmlTextWriter.WriteString escapes any markup
		/// characters in it.
		/// </summary>
		protected static void DefaultCoder(XmlTextWriter w, CmsFieldType fType, string value)
		{
			w.WriteString(value);
		} //DefaultCoder

		public class XmlExporter21
		{
			/// <summary>
			/// Names that restrict the export; null means no restriction. Export fills it from
			/// ExiOptions.exportOnly when it is still null, and the value then stays for later
			/// calls on the same exporter.
			/// </summary>
			protected string[] limitToVars = null;
			protected ExiVersion version;

			/// <summary>
			/// Takes precedence over ExiOptions.exportOnly only when called before Export.
			/// </summary>
			public void LimitToVars(string[] varNames)
			{
				limitToVars = varNames;
			}

			public XmlExporter21(ExiVersion version)
			{
				// Only 2.1 and 2.2 are accepted, so the exporter's version is one of these two.
				if (version != ExiVersion.Ver21 && version !=ExiVersion.Ver22) throw new
					ArgumentException("Nepodporovaná verze exportu");
				this.version = version;
			}

			public XmlDocument Export()
			{
				if (limitToVars == null && ExiOptions.exportOnly != null)
					limitToVars = Strings.SplitAndTrim(ExiOptions.exportOnly, ",");

				XmlDocument xDoc = new XmlDocument();
				XmlDeclaration xDcl = xDoc.CreateXmlDeclaration("1.0", "utf-8", "");
				xDoc.AppendChild(xDcl);


                XmlElement xRoot;

				if (version == ExiVersion.Ver22)
				{
					xRoot = xDoc.CreateElement("JellyPotContent");
					xRoot.SetAttribute("app", "JellyPot");
					xRoot.SetAttribute("exportVersion", "2.2");
				}
				else if (version == ExiVersion.Ver21)
				{
					xRoot = xDoc.CreateElement("WebInContent");
					xRoot.SetAttribute("app", "WebIn");
					xRoot.SetAttribute("exportVersion", "2.1");
				}
				else throw new WrongImplementationException();
				
				// The date attribute records when the export ran, not when the content changed.
				xRoot.SetAttribute("date", XmlUtils.FormatCzDateTime(DateTime.Now));
				xDoc.AppendChild(xRoot);

				XmlElement xVars = xDoc.CreateElement("Variables");
				xRoot.AppendChild(xVars);


				foreach (string varName in SiteConfig.GetVariableNames())
				{
					ExiOptions exi = ExiOptions.GetForRootVar(varName);
					// A root variable is exported only when its options allow it and it passes the
					// limit; variables whose id is -1 are skipped.
					if (exi.IsExportAllowed && IsInLimitDefinition(varName))
					{
						Variable var = Variable.Get(varName);
						if (var.id == -1)
							continue;
						ExportVariable20(var, xVars);
					}
				}

				// Collections come after all root variables, and the three collection kinds are
				// written in this order into the same Variables element.
				foreach (string colName in SiteConfig.GetCollectionNames())
					if (IsInLimitDefinition(colName))
						ExportCollection20(colName, xVars);

				foreach (string colName in SiteConfig.GetFileColNames())
					if (IsInLimitDefinition(colName))
						ExportCollection20(colName, xVars);

				foreach (string colName in SiteConfig.GetGalleryNames())
					if (IsInLimitDefinition(colName))
						ExportCollection20(colName, xVars);

				return xDoc;
			} //Export()
			/// <summary>
			/// Accepts a name when it and some limit entry match as a case-sensitive prefix in
			/// either direction, so ancestors of a limited path pass as well as descendants. With
			/// the limit "news.items", both "news" and "news.items.5" are accepted, but "blog" is
			/// not. Without a limit every name passes.
			/// </summary>
			protected bool IsInLimitDefinition(string varName)
			{
				if (limitToVars == null) return true;
				foreach (string name in limitToVars)
				{
					if (Strings.StartsWith_ext(name, varName, Case.Senzitive)) return true;
					if (Strings.StartsWith_ext(varName, name, Case.Senzitive)) return true;
				}
				return false;
			} //IsInLimitDefinition

			protected void ExportCollection20(string colName, XmlElement xParent)
			{
				// The collection is loaded without a language. A collection type that disallows
				// export produces no element at all.
				Collection col = Collection.Get(Language.Empty, colName);
				if (!col.colType.IsExportAllowed)
					return;

				// Tree-ordered collections are reloaded in tree form. ExportVariable20 writes
				// parentId only for items whose tree info is loaded.
				if (col.colType.defaultOrderType == DefaultOrderType.Tree)
					col = Collection.GetTree(Language.Empty, colName);

				XmlElement xCol = xParent.OwnerDocument.CreateElement("Collection");
				xCol.SetAttribute("name", colName);
				xCol.SetAttribute("type", col.itemType.name);

				// Items is created at the first item, so an empty collection yields a Collection
				// element with no Items child. If items exist but the limit filters out every one,
				// an empty Items element is still written.
				XmlElement xItems = null;
				foreach (Variable var in col)
				{
					if (xItems == null)
					{
						xItems = xParent.OwnerDocument.CreateElement("Items");
						xCol.AppendChild(xItems);
					} // first item
					if (IsInLimitDefinition(var.name))
						ExportVariable20(var, xItems);
				} //foreach

				xParent.AppendChild(xCol);
			} //ExportCollection

			/// <summary>
			/// Writes one Variable element with name, coded id, type, an optional language and
			/// parent, and the creation and change times. The element is appended before its fields
			/// are written, and then each exportable field is written into it.
			/// </summary>
			protected void ExportVariable20(Variable v, XmlElement xParent)
			{
				XmlElement xVar = xParent.OwnerDocument.CreateElement("Variable");
				xVar.SetAttribute("name", v.name);
				xVar.SetAttribute("id", VarIdUtils.CodeInt(v.id));
				xVar.SetAttribute("type", v.varType.name);
				if (v.lang != Language.Empty)
					xVar.SetAttribute("lang", v.lang.name);
				if (!v.treeInfo.IsNotLoaded)
				{
					if (v.treeInfo.parentId != -1)
						xVar.SetAttribute("parentId", VarIdUtils.CodeInt(v.treeInfo.parentId));
				}
				xVar.SetAttribute("created", XmlUtils.FormatCzDateTime(v.timeCreated));
				xVar.SetAttribute("changed", XmlUtils.FormatCzDateTime(v.timeChanged));
				xParent.AppendChild(xVar);


				foreach (CmsFieldType fType in v.varType)
				{
					if (!fType.IsExportAllowed) continue;

					if (fType.isFieldType)
					{
						if (fType.isImg)
						{
							// In 2.1, image fields of collection items pass an extra "img"
							// argument. In 2.2, every image field uses the 2.2 coder.
							if (version == ExiVersion.Ver21 && fType.typeName == CmsFieldTypeName.ImgColItem)
								v.ExportField20(fType, ImgInfo.ImgExportCoder21, xVar, "img");
							else if (version == ExiVersion.Ver21)
								v.ExportField20(fType, ImgInfo.ImgExportCoder21, xVar);
							else if (version == ExiVersion.Ver22)
								v.ExportField20(fType, ImgInfo.ImgExportCoder22, xVar);
						} else if (fType.typeName == CmsFieldTypeName.File ||
							fType.typeName == CmsFieldTypeName.FileColItem)
						{
							// In 2.1, file fields of collection items pass an extra "file"
							// argument. In 2.2, every file field uses the 2.2 coder.
							if (version == ExiVersion.Ver21 && fType.typeName == CmsFieldTypeName.FileColItem)
								v.ExportField20(fType, FileInfo.FileExportCoder21, xVar, "file");
							else if (version == ExiVersion.Ver21)
								v.ExportField20(fType, FileInfo.FileExportCoder21, xVar);
							else if (version == ExiVersion.Ver22)
								v.ExportField20(fType, FileInfo.FileExportCoder22, xVar);
						} else
						{ 
							if (fType.typeName == CmsFieldTypeName.Decimal)
							{
								// In 2.1, decimals are parsed and re-encoded with Encode21, and a
								// value that parses to null is written as an empty string; the
								// continue skips the default coder. In 2.2, decimals fall through
								// to LangValues.DefaultCoder.
								if (version == ExiVersion.Ver20 || version == ExiVersion.Ver21)
								{
									LangValues.LangValueCoder dvac = delegate(System.Xml.XmlTextWriter w,
										CmsFieldType ffType, string value)
									{
										decimal? n = JellyPot.CmsFieldTypes.DecimalType.Parse(value);
										string strVal = (n == null) ? "" :
											CmsFieldTypes.DecimalType.Encode21(n.Value);
										LangValues.DefaultCoder(w, ffType, strVal);
									};
									v.ExportField20(fType, dvac, xVar);
									continue;
								}
							} // decimal

							v.ExportField20(fType, LangValues.DefaultCoder, xVar);
						}
					} else if (fType.isCollectionCoreType)
					{
						// A nested collection field recurses into ExportCollection20 under this
						// Variable element, using a name joined from the variable name and the
						// field name.
						ExportCollection20(PathUtils.JoinVF(v.name, fType.fieldName), xVar);
					}
				} // prostredi - field types

				return;

			} //ExportVariable
		} //XmlExporter
		#endregion


	} //ExportUtils
}
