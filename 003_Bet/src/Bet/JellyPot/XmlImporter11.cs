/*
 * Imports an XML export into CMS variables and collections in two passes. Import walks the
 * top-level Variable and Collection elements. Each variable or collection item is found or
 * created, its plain fields, files and images are written at once, and its XML id is mapped to its
 * new id in _jmena. References, reference collections and tree parents may point at items that
 * appear later in the document, so they are queued in _zapisy. VyridZpozdeneZapisy resolves them
 * only after the whole document has been read. Nested Collection elements recurse through
 * ImportCollection and ImportCollectionItem.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Reflection;
using System.IO;
using GalviRen;

namespace Bet.JellyPot
{
    class XmlImporter11 : IXmlImporter
    {
        /// <summary>
        /// One mapping entry: the id an item had in the XML, and the id and name it received in
        /// this system.
        /// </summary>
        protected class NazevPromenne
        {         
            public int oldVarId;
            public int newVarId;
            public string newVarName;

            public NazevPromenne()
            {                
            }
        }

        /// <summary>
        /// A queued write for the variable with new id variableID. When field is "treeparent",
        /// oldValue is an XML parent id. Otherwise field names a reference field:
        /// oldValue/oldVarName are used for a single reference, and oldValues/oldVarNames for a
        /// reference collection.
        /// </summary>
        protected class ZpozdenyZapis
        {
            public int variableID;
            public string field;
            public int oldValue;
            public string oldVarName;
            public int[] oldValues;
            public string[] oldVarNames;

            public ZpozdenyZapis()
            {
            }
        }


        /// <summary>
        /// Exposed through isNoErrs and errs; the code shown here never adds to it.
        /// </summary>
        protected ErrCol _errs;
        public bool isNoErrs { get { return _errs.isNoErrs; } }
        public ErrCol errs { get { return _errs; } }


        /// <summary>
        /// Set to true by Import; when true, an old id with no mapping is kept as is instead of
        /// being dropped.
        /// </summary>
        protected bool _allowExternReferences;
        /// <summary>
        /// Filled while the XML is read and consumed only by VyridZpozdeneZapisy.
        /// </summary>
        protected List<ZpozdenyZapis> _zapisy;
        /// <summary>
        /// Keyed by the id from the XML, not by the new id.
        /// </summary>
        protected Dictionary<int, NazevPromenne> _jmena;

        /// <summary>
        /// A duplicate old id throws here, which aborts the import after earlier items have already
        /// been saved.
        /// </summary>
        protected void ZapisNazevPromenne(int oldVarId, int newVarId, string newVarName)
        {
            if (_jmena.ContainsKey(oldVarId))
                throw new ArgumentException(string.Format("Promenna *{0}* je zapisována dvakrát.", oldVarId));

            var np = new NazevPromenne();
            np.oldVarId = oldVarId;
            np.newVarId = newVarId;
            np.newVarName = newVarName;

            _jmena[oldVarId] = np;
        }

        protected void ZapisParent(int newVarId, int oldParentId)
        {
            // -1 is what GetNewVarId returns for an unmapped id, so it can never be a real target.
            if (newVarId == -1) throw new ArgumentException("Hodnota -1 není platné ID proměnné.", "newVarId");

            // Queued rather than applied, because the parent may only be imported later in the
            // document.
            var z = new ZpozdenyZapis();
            z.variableID = newVarId;
            z.field = "treeparent";
            z.oldValue = oldParentId;

            _zapisy.Add(z);
           
        }

        /// <summary>
        /// Queued, because the referenced item may not be imported yet; only oldRefId is used when
        /// the write is resolved.
        /// </summary>
        protected void ZapisReferenci(int newVarId, string fieldName, int oldRefId, string oldRefName)
        {
            if (newVarId == -1) throw new ArgumentException("Hodnota -1 není platné ID proměnné.", "newVarId");

            var z = new ZpozdenyZapis();
            z.variableID = newVarId;
            z.field = fieldName;
            z.oldValue = oldRefId;
            z.oldVarName = oldRefName;

            _zapisy.Add(z);
        }

        /// <summary>
        /// oldRefId and oldRefNames are parallel arrays built by ImportVariableFields.
        /// </summary>
        protected void ZapisRefCollection(int newVarId, string fieldName, int[] oldRefId, string[] oldRefNames)
        {
            if (newVarId == -1) throw new ArgumentException("Hodnota -1 není platné ID proměnné.", "newVarId");

            var z = new ZpozdenyZapis();
            z.variableID = newVarId;
            z.field = fieldName;
            z.oldValues = oldRefId;
            z.oldVarNames = oldRefNames;

            _zapisy.Add(z);
        }

        /// <summary>
        /// Returns -1 for any old id not (yet) recorded; callers treat -1 as unresolved.
        /// </summary>
        protected int GetNewVarId(int oldVarId)
        {
            if (!_jmena.ContainsKey(oldVarId))
                return -1;

            return _jmena[oldVarId].newVarId;
        }

        protected string GetNewVarName(int oldVarId)
        {
            if (!_jmena.ContainsKey(oldVarId))
                return "";

            var np = _jmena[oldVarId];
            return np.newVarName;
        }

        /// <summary>
        /// Reverse lookup by a linear scan over all mappings; it is used only to build an error
        /// message. Returns -1 when there is no match.
        /// </summary>
        protected int GetOldId(int newVarId)
        {
            foreach (var item in _jmena.Values)
            {
                if (item.newVarId == newVarId)
                    return item.oldVarId;
            }
            return -1;
        }


        /// <summary>
        /// Requires _jmena to be complete, so it must run after every element has been imported.
        /// Writes are applied in the order they were queued.
        /// </summary>
        protected void VyridZpozdeneZapisy()
        {
            foreach (var z in _zapisy)
            {
                Variable v;
                try { v = Variable.GetById(z.variableID); }
                catch (Exception ex)
                {
                    // The error message reports the old id so the failing item can be found in the
                    // XML.
                    int oldId = GetOldId(z.variableID);
                    throw new ArgumentException(string.Format("Neexituje promenna {0} (puvodni jmeno {1}).", z.variableID, oldId), ex);
                }

                if (z.field == "treeparent")
                {
                    int parentId = GetNewVarId(z.oldValue);
                    // A parent not present in this import is skipped silently and the item keeps
                    // its current parent.
                    if (parentId != -1)
                        v.Resave(parentId);
                }
                else
                {
                    // The field type comes from the variable's type. Types other than Reference
                    // and RefCollection leave the queued write unapplied.
                    CmsFieldType cT = v.varType[z.field];

                    if (cT.typeName == CmsFieldTypeName.Reference)
                    {
                        int refId = GetNewVarId(z.oldValue);

                        // Example: a reference to old id 57 that is absent from the file has no
                        // mapping; with extern references allowed, refId becomes 57 and points at
                        // that id in this system.
                        if (_allowExternReferences && refId == -1)
                            refId = z.oldValue;


                        // A non-positive id writes nothing, so the field keeps whatever value it
                        // already had.
                        if (refId > 0)
                        {
                            string val = VarIdUtils.CodeInt(refId);
                            v.SetFieldValue(Language.Empty, z.field, val);
                            v.Resave();
                        }
                    }
                    else if (cT.typeName == CmsFieldTypeName.RefCollection)
                    {
                        // Example: oldValues {12, 40}, where 12 maps to 305 and 40 is unmapped.
                        // With extern references allowed, the result is CodeInt(305) and
                        // CodeInt(40) joined by ", ". Ids that remain non-positive are dropped,
                        // and the field is overwritten even when the list ends up empty.
                        List<string> refIds = new List<string>();
                        for (int i = 0; i < z.oldValues.Length; i++)
                        {
                            int oldRefId = z.oldValues[i];
                            int newRefId = GetNewVarId(oldRefId);

                            if (_allowExternReferences && newRefId == -1)
                                newRefId = oldRefId;

                            if (newRefId > 0)
                            {
                                string val = VarIdUtils.CodeInt(newRefId);
                                refIds.Add(val);
                            }
                        }

                        v.SetFieldValue(Language.Empty, z.field, Strings.Join(", ", refIds.ToArray()));
                        v.Resave();
                    }
                }
            }//foreach
        }

        /// <summary>
        /// Starts with an empty mapping and an empty queue; the state is kept on the instance
        /// across Import calls.
        /// </summary>
        public XmlImporter11()
        {
            _errs = new ErrCol();
            _jmena = new Dictionary<int, NazevPromenne>();
            _zapisy = new List<ZpozdenyZapis>();
        }

        public void Import(XmlDocument xDoc)
        {
            // External references are always enabled for this importer.
            _allowExternReferences = true;

            foreach (XmlNode x in xDoc.DocumentElement.ChildNodes)
            {
                // Only Variable and Collection elements are read; other nodes such as text and
                // comments are ignored.
                if (x.NodeType == XmlNodeType.Element)
                {
                    if (x.Name == "Variable")
                        ImportVariable((XmlElement)x);
                    else if (x.Name == "Collection")
                        ImportCollection(null, (XmlElement)x);
                }
            }

            // Runs last, so that forward references can resolve against items imported later in
            // the document.
            VyridZpozdeneZapisy();
        }


        /// <summary>
        /// Looks the variable up by name and creates it from the old id and the XML timestamps only
        /// when it does not exist. An existing variable keeps its id, but its fields are
        /// overwritten from the XML.
        /// </summary>
        protected void ImportVariable(XmlElement x)
        {
            string name = XmlUtils.Attribute(x, "name");
            int oldId = Conv.ToInt(XmlUtils.Attribute(x, "id"));

            Variable v = Variable.Get(name);
            if (v.id == -1)
            {
                //jen pokud neexistuje
                v.Import(oldId, TimeCreatedChanged.ParseForImport(x));
                // Fetched again by name so that v carries the created variable's id, which the
                // mapping below needs.
                v = Variable.Get(name);
            }

            ImportVariableFields(v, x);
            v.Resave();

            // Recorded after Resave, so that v.id is the final id.
            ZapisNazevPromenne(oldId, v.id, v.name);

            //plus potomci kolekce
            foreach (XmlNode xN in x.ChildNodes)
            {
                if (xN.NodeType == XmlNodeType.Element && xN.Name == "Collection")
                    ImportCollection(v, (XmlElement)xN);
            }//foreach
        }

        /// <summary>
        /// With v null, the top-level collection is looked up by name; otherwise the collection
        /// owned by v is used.
        /// </summary>
        protected void ImportCollection(Variable v, XmlElement x)
        {
            Collection col = null;
            string colName = XmlUtils.Attribute(x, "name");

            if (v == null)
            {
                try { col = Collection.Get(Language.Empty, colName); }
                catch (CmsVariableNameException) { }
            }
            else
            {
                try { col = v.GetCollection(Language.Empty, colName); }
                catch (CmsVariableNameException) { }
            }

            // A collection name that raises CmsVariableNameException leaves col null, and the
            // whole element is skipped silently.
            if (col == null)
                return;

            // Existing items are removed first, so the collection ends up holding only the items
            // in the XML.
            col.DeleteAllItems();

            foreach (XmlNode xN in x.ChildNodes)
            {
                if (xN.NodeType == XmlNodeType.Element && xN.Name == "Variable")
                    ImportCollectionItem(col, (XmlElement)xN);
            }//foreach
        }


        /// <summary>
        /// Each item is created fresh in col with its own language and imported with its old id and
        /// timestamps. Its fields are then written and its id mapping is recorded.
        /// </summary>
        protected void ImportCollectionItem(Collection col, XmlElement x)
        {
            int oldId = Conv.ToInt(XmlUtils.Attribute(x, "id"));
            Language lang = new Language(XmlUtils.Attribute(x, "lang"));

            Variable v = col.GetEmptyVariable(lang);
            col.Import(v, oldId, TimeCreatedChanged.ParseForImport(x));

            ImportVariableFields(v, x);
            v.Resave();

            ZapisNazevPromenne(oldId, v.id, v.name);

            //plus potomci kolekce
            foreach (XmlNode xN in x.ChildNodes)
            {
                if (xN.NodeType == XmlNodeType.Element && xN.Name == "Collection")
                    ImportCollection(v, (XmlElement)xN);
            }//foreach

            // The parent link is queued last, after nested collections; when parentId gives -1, no
            // parent link is queued.
            int newParent = Conv.ToInt(XmlUtils.Attribute(x, "parentId"), -1);
            if (newParent != -1)
                ZapisParent(v.id, newParent);
        }


        /// <summary>
        /// Dispatches on the element name and, for Field, on its type attribute. File and image
        /// fields go straight to their stores, Reference and RefCollection are queued, and any
        /// other Field type goes to ImportField. Collection children are left to the callers.
        /// </summary>
        protected void ImportVariableFields(Variable v, XmlElement x)
        {
            //zpracuj vlastni fieldy
            foreach (XmlNode xN in x.ChildNodes)
            {
                if (xN.NodeType == XmlNodeType.Element)
                {
                    if (xN.Name == "Field")
                    {
                        string fldType = XmlUtils.Attribute(xN, "type");

                        if (fldType == "File")
                            ImportFile((XmlElement)xN, v, XmlUtils.Attribute(xN, "name"));
                        else if (fldType == "SimpleImg")
                            ImportImg((XmlElement)xN, v, XmlUtils.Attribute(xN, "name"));
                        else if (fldType == "Img")
                            ImportImg((XmlElement)xN, v, XmlUtils.Attribute(xN, "name"));
                        else if (fldType == "Reference")
                        {
                            // The second part of the split text is taken as the old referenced id,
                            // and the whole text is kept as its name.
                            string[] idAndName = PathUtils.SplitCIint(xN.InnerText);
                            int refId = Conv.ToInt(idAndName[1]);
                            ZapisReferenci(v.id, XmlUtils.Attribute(xN, "name"), refId, xN.InnerText);
                        }
                        else
                            ImportField((XmlElement)xN, v);
                    }
                    else if (xN.Name == "RefCollection")
                    {
                        List<int> ids = new List<int>();
                        List<string> names = new List<string>();

                        foreach (XmlNode xRefId in xN.ChildNodes)
                        {
                            if (xRefId.NodeType == XmlNodeType.Element && xRefId.Name == "Item")
                            {
                                // Items whose id is missing or not positive are skipped, which
                                // keeps ids and names aligned.
                                int refId = Conv.ToInt(XmlUtils.Attribute(xRefId, "id"), -1);
                                if (refId > 0)
                                {
                                    ids.Add(refId);
                                    names.Add(xRefId.InnerText);
                                }
                            }
                        }

                        ZapisRefCollection(v.id, XmlUtils.Attribute(xN, "name"), ids.ToArray(), names.ToArray());
                    }
                    else if (xN.Name == "FileCollection")
                        ImportFileCollection((XmlElement)xN, v, XmlUtils.Attribute(xN, "name"));
                    else if (xN.Name == "ImgCollection")
                        ImportImgCollection((XmlElement)xN, v, XmlUtils.Attribute(xN, "name"));
                }
            }
        }

        /// <summary>
        /// Converts a raw value from the XML before it is stored.
        /// </summary>
        protected delegate string ExiValueConverter(string s);


        /// <summary>
        /// Writes each language's value of an ordinary field. The value is reparsed first when the
        /// variable's field is Decimal.
        /// </summary>
        protected void ImportField(XmlElement x, Variable v)
        {
            string fName = XmlUtils.Attribute(x, "name");
            IField iFld = v.GetField(fName, NotFoundMode.ReturnNull);
            ExiValueConverter valueConverter = null;

            if (iFld != null && iFld.Type.typeName == CmsFieldTypeName.Decimal)
            {
                valueConverter = delegate(string s)
                {
                    // An empty decimal value is stored as an empty string instead of being parsed.
                    if (Strings.IsNullOrEmpty(s)) return "";
                    var d = Bet.JellyPot.CmsFieldTypes.DecimalType.Parse21(s);

                    return Bet.JellyPot.CmsFieldTypes.DecimalType.Encode(d);
                };
            }

            // The field's langDepend flag decides how the language values are read from the
            // element.
            var langValues = LangValues.Parse(v.varType[fName].langDepend, x);

            foreach (var lang in langValues.GetLangs())
            {
                if (valueConverter == null)
                    v.SetFieldValue(lang, fName, langValues.GetValue(lang));
                else
                    v.SetFieldValue(lang, fName, valueConverter(langValues.GetValue(lang)));
            }
        }


        /// <summary>
        /// Adds a file record for each File child, using its old id, path info, client name and
        /// alt. The new file id is written into the field for that child's language, so a later
        /// child with the same language overwrites an earlier one. Returns true when at least one
        /// File element was found.
        /// </summary>
        protected bool ImportFile(XmlElement x2, Variable v, string fieldName)
        {
            bool vsechnyJazyky = false;

            foreach (XmlNode x3 in x2.ChildNodes)
            {
                if (x3.NodeType == XmlNodeType.Element && x3.Name == "File")
                {
                    PathInfo pi = PathInfo.GetForFile11(XmlUtils.Attribute(x3, "namedPath"), XmlUtils.Attribute(x3, "path"));

                    int newFileId = FileDbUtils.Add(
                        Conv.ToInt(XmlUtils.Attribute(x3, "id")),
                        fieldName,
                        pi,
                        XmlUtils.Attribute(x3, "clientName"),
                        XmlUtils.Attribute(x3, "alt")
                    );

                    Language lang = Language.Get(XmlUtils.Attribute(x3, "lang"));
                    v.SetFieldValue(lang, fieldName, newFileId.ToString());
                    vsechnyJazyky = true;
                }
            }

            return vsechnyJazyky;
        }

        /// <summary>
        /// Clears the collection, then creates an item per FileItem element. The item's file is
        /// stored in its "item" field.
        /// </summary>
        protected void ImportFileCollection(XmlElement x2, Variable v1, string fieldName)
        {
            var col = v1.GetCollection(Language.Empty, fieldName);
            col.DeleteAllItems();

            foreach (XmlNode x in x2.ChildNodes)
            {
                if (x.NodeType == XmlNodeType.Element && x.Name == "FileItem")
                {
                    var lang = new Language(XmlUtils.Attribute(x, "lang"));
                    var eV = col.GetEmptyVariable(lang);

                    bool vsechnyJazyky = ImportFile((XmlElement)x, eV, "item");
                    // Only items that contained a file are added to the collection. The item's
                    // other fields are imported after it has been added.
                    if (vsechnyJazyky)
                        col.Add(eV);

                    ImportVariableFields(eV, (XmlElement)x);
                }
            }
        }

        /// <summary>
        /// Like ImportFile, but for each Img child it also saves every Size child with its size
        /// name, path info, width, height and origRatio flag under the new image id.
        /// </summary>
        protected bool ImportImg(XmlElement x2, Variable v, string fieldName)
        {
            bool vsechnyJazyky = false;

            foreach (XmlNode x3 in x2.ChildNodes)
            {
                if (x3.NodeType == XmlNodeType.Element && x3.Name == "Img")
                {
                    int newImgId = ImgDbUtils.Add(
                        Conv.ToInt(XmlUtils.Attribute(x3, "id")),
                        fieldName,
                        XmlUtils.Attribute(x3, "clientName"),
                        XmlUtils.Attribute(x3, "alt"),
                        XmlUtils.Attribute(x3, "linkUrl")
                    );

                    foreach (XmlNode x4 in x3.ChildNodes)
                    {
                        if (x4.NodeType == XmlNodeType.Element && x4.Name == "Size")
                        {
                            PathInfo pi = PathInfo.GetForImg11(XmlUtils.Attribute(x4, "namedPath"), XmlUtils.Attribute(x4, "path"));

                            bool origRatio = Conv.ToBool(XmlUtils.Attribute(x4, "origRatio"));

                            ImgDbUtils.SaveSize(newImgId, XmlUtils.Attribute(x4, "sizeName"), pi, Conv.ToInt(XmlUtils.Attribute(x4, "w")), Conv.ToInt(XmlUtils.Attribute(x4, "h")), origRatio);
                        }
                    }

                    Language lang = Language.Get(XmlUtils.Attribute(x3, "lang"));
                    v.SetFieldValue(lang, fieldName, newImgId.ToString());
                    vsechnyJazyky = true;
                }
            }

            return vsechnyJazyky;
        }

        /// <summary>
        /// Same as ImportFileCollection for ImgItem elements, except that the item's fields are
        /// imported before the item is added.
        /// </summary>
        protected void ImportImgCollection(XmlElement x2, Variable v1, string fieldName)
        {
            var col = v1.GetCollection(Language.Empty, fieldName);
            col.DeleteAllItems();

            foreach (XmlNode x in x2.ChildNodes)
            {
                if (x.NodeType == XmlNodeType.Element && x.Name == "ImgItem")
                {
                    var lang = new Language(XmlUtils.Attribute(x, "lang"));
                    var eV = col.GetEmptyVariable(lang);

                    bool vsechnyJazyky = ImportImg((XmlElement)x, eV, "item");
                    ImportVariableFields(eV, (XmlElement)x);

                    // Items without any Img element are not added.
                    if (vsechnyJazyky)
                        col.Add(eV);
                }
            }
        }
    }
}
