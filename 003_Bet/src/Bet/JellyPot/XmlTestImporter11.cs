/*
 * Validates an XML data file against the configured variables and collections, and collects every
 * problem in an ErrCol instead of stopping at the first. Import walks the top-level Variable and
 * Collection elements. ImportRootVariable, ImportCollection and ImportCollectionItem recurse
 * through nested Collection and Variable elements and pass each variable's fields to
 * ImportVariableFileds, which writes plain values through SetFieldValue. Parent links, references
 * and reference collections may point at variables that appear later in the file. They are
 * therefore queued in _zapisy and checked only at the end of Import, against the ids recorded in
 * _jmena.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Xml;
using GalviRen;

namespace Bet.JellyPot
{
    internal class XmlTestImporter11 : IXmlImporter
    {
        /// <summary>
        /// Problems are added here and the import carries on, so callers read isNoErrs or errs
        /// after Import to learn the outcome.
        /// </summary>
        protected ErrCol _errs;
        /// <summary>
        /// Checks that need the whole file to be read first; VyridZpozdeneZapisy resolves them
        /// after the walk.
        /// </summary>
        protected List<ZpozdenyZapis> _zapisy;
        /// <summary>
        /// Id, name and type of each variable imported so far; both IsVarExists overloads scan it
        /// linearly.
        /// </summary>
        protected List<NazevPromenne> _jmena;
        /// <summary>
        /// Entries are full names, so a nested collection is stored as its owner's name joined with
        /// the collection name by PathUtils.JoinVF.
        /// </summary>
        protected List<string> _cols; // jmena jiz importovanych kolekci
        public bool isNoErrs { get { return _errs.isNoErrs; } }
        public ErrCol errs { get { return _errs; } }

        /// <summary>
        /// Registration does not reject duplicates; callers test IsVarExists first and only report
        /// a repeat, then register anyway.
        /// </summary>
        protected void ZapisNazevPromenne(int varID, string varName, string varType)
        {
            NazevPromenne np = new NazevPromenne();
            np.varId = varID;
            np.varName = varName;
            np.varType = varType;
            _jmena.Add(np);
        }

        /// <summary>
        /// Queues a check that oldParentId matches some imported variable id; -1 is refused because
        /// ImportCollectionItem uses -1 to mean no parentId attribute.
        /// </summary>
        protected void ZapisParent(int newVarId, int oldParentId)
        {
            if (newVarId == -1)
                throw new ArgumentException("Hodnota -1 není platné ID proměnné.", "newVarId");

            ZpozdenyZapis z = new ZpozdenyZapis();
            z.zapisType = ZpozdenyZapis.ZapisType.TreeParent;
            z.variableID = newVarId;
            z.field = "treeparent";
            z.value = oldParentId;
            _zapisy.Add(z);
        }

        /// <summary>
        /// refId is the number taken from the second segment of a Reference field's text in
        /// ImportVariableFileds.
        /// </summary>
        protected void ZapisReferenci(int varId, string fieldName, int refId)
        {
            if (varId == -1)
                throw new ArgumentException("Hodnota -1 není platné ID proměnné.", "newVarId");
            
            ZpozdenyZapis z = new ZpozdenyZapis();
            z.zapisType = ZpozdenyZapis.ZapisType.Reference;
            z.variableID = varId;
            z.field = fieldName;
            z.value = refId;
            _zapisy.Add(z);
        }

        /// <summary>
        /// One queued entry covers all ids of the reference collection; an empty array yields no
        /// errors later.
        /// </summary>
        protected void ZapisRefCollection(int newVarId, string fieldName, int[] oldRefId)
        {
            if (newVarId == -1)
                throw new ArgumentException("Hodnota -1 není platné ID proměnné.", "newVarId");

            ZpozdenyZapis z = new ZpozdenyZapis();
            z.zapisType = ZpozdenyZapis.ZapisType.ReferenceCol;
            z.variableID = newVarId;
            z.field = fieldName;
            z.refValues = oldRefId;
            _zapisy.Add(z);
        }

        /// <summary>
        /// Returns on the first match, so repeated ids in the file do not affect the result.
        /// </summary>
        protected bool IsVarExists(int varId)
        {
            foreach (NazevPromenne n in _jmena)
                if (n.varId == varId)
                    return true;
            
            return false;
        }

        /// <summary>
        /// Names are compared with plain string equality, so the comparison is case-sensitive.
        /// </summary>
        protected bool IsVarExists(string varName)
        {
            foreach (NazevPromenne n in _jmena)
                if (n.varName == varName)
                    return true;
            
            return false;
        }
        
        /// <summary>
        /// Runs after every variable is registered, so a reference to a variable declared later in
        /// the file still resolves. Each unresolved id adds one error and nothing is written back.
        /// Example: a Reference entry with value 7 when no registered variable has id 7 yields one
        /// error naming the field and 7.
        /// </summary>
        protected void VyridZpozdeneZapisy()
        {
            foreach (ZpozdenyZapis z in _zapisy)
            {
                if (z.zapisType == ZpozdenyZapis.ZapisType.TreeParent)
                {
                    if (!IsVarExists(z.value))
                        _errs.Add("Promenna id={0} odkazuje v atributu parent na neexistujici promennou {1}.", z.variableID, z.value);
                }
                else if (z.zapisType == ZpozdenyZapis.ZapisType.Reference)
                {
                    if (!IsVarExists(z.value))
                        _errs.Add("Promenna id={0} v referenci v poli {1} odkazuje na neexistujici promennou {2}.", z.variableID, z.field, z.value);
                }
                else if (z.zapisType == ZpozdenyZapis.ZapisType.ReferenceCol)
                {
                    List<string> missing = new List<string>();
                    // Each id is checked on its own, so three missing ids in one collection give
                    // three errors.
                    foreach (int refId in z.refValues)
                    {
                        if (!IsVarExists(refId))
                            _errs.Add("Promenna id={0} v refkolekci v poli {1} odkazuje na neexistujici promennou {2}.", z.variableID, z.field, refId);
                    }
                }
            }
        }

        /// <summary>
        /// The lists are never cleared afterwards, so a second Import on the same instance sees the
        /// names, collections and errors of the first.
        /// </summary>
        public XmlTestImporter11()
        {
            _errs = new ErrCol();
            _jmena = new List<NazevPromenne>();
            _zapisy = new List<ZpozdenyZapis>();
            _cols = new List<string>();
        }

        /// <summary>
        /// Only element children named Variable or Collection are handled; comments, text and other
        /// elements are skipped without an error. The deferred checks must come last, after every
        /// variable is registered.
        /// </summary>
        public void Import(XmlDocument xDoc)
        {
            foreach (XmlNode item in xDoc.DocumentElement.ChildNodes)
            {
                if (item.NodeType == System.Xml.XmlNodeType.Element)
                {
                    if (item.Name == "Variable")
                        ImportRootVariable((XmlElement)item);
                    else if (item.Name == "Collection")
                        ImportCollection(null, (XmlElement)item);
                }
            }

            VyridZpozdeneZapisy();
        }

        protected void ImportRootVariable(XmlElement x)
        {
            string varName = x.Attribute("name");
            string varType = x.Attribute("typeName");
            int varId = x.Attribute("id").ToInt();

            Variable v = null;
            // A rejected name throws CmsVariableNameException; swallowing it leaves v null, so it
            // takes the same error path as an unknown name.
            try
            {
                v = Variable.Get(varName);
            }
            catch (CmsVariableNameException)
            {
            }

            if (v == null)
            {
                _errs.Add("Root promenna *{0}* pouziva nedefinovane jmeno.", varName);
                return;
            }

            // A non-root variable at top level is reported, and its fields and nested collections
            // are skipped.
            if (!v.varPath.isRoot)
            {
                _errs.Add("Promenna *{0}* musí být uvedena v rámci své kolekce.", varName);
                return;
            }

            // A type mismatch is only reported and import continues. CmsVarType.Get separates an
            // unknown type name from a known but different type, which gives the two distinct
            // messages.
            if (v.varType.name != varType)
            {
                CmsVarType ot = CmsVarType.Get(varType);
                if (ot == null)
                    _errs.Add("Root promenna *{0}* odkazuje na nedefinovany typ *{1}*.", varName, varType);
                else
                    _errs.Add("Root promenna *{0}*, neshoda typu: v datech *{1}*, v site.config *{2}*.", varName, varType, v.varType.name);
            }

            // Fields are written before the duplicate check, so a repeated root variable has its
            // fields set again.
            ImportVariableFileds(v, x);

            if (IsVarExists(varName))
                _errs.Add("Root promenna *{0}* je v souboru uvedena vicekrat.", varName);
            
            // Registered even when repeated, so deferred checks that use this id still resolve.
            ZapisNazevPromenne(varId, varName, varType);

            // Nested collections are walked after registration, with v as their owner.
            foreach (XmlNode item in x.ChildNodes)
            	if (item.NodeType == System.Xml.XmlNodeType.Element && item.Name == "Collection")
                    ImportCollection(v, (XmlElement)item);
        }

        protected void ImportCollection(Variable v, XmlElement x)
        {
            Collection cv = null;
            string colName = x.Attribute("name");
            string varType = x.Attribute("typeName");

            // Set before the lookup, so the error message below has a name even when the lookup
            // throws.
            string fullName = null;
            try
            {
                // A null v means a top-level collection looked up by its bare name; otherwise the
                // collection is looked up on its owning variable.
                if (v == null)
                {
                    fullName = colName;
                    cv = Collection.Get(Language.Empty, colName);
                }
                else
                {
                    fullName = PathUtils.JoinVF(v.name, colName);
                    cv = v.GetCollection(Language.Empty, colName);
                }
            }
            catch (CmsVariableNameException)
            {
            }

            if (cv == null)
            {
                _errs.Add("Kolekce *{0}* pouziva nedefinovane jmeno.", fullName);
                return;
            }

            // The root check applies only to top-level collections; a collection under a variable
            // is not checked this way.
            if (v == null && !cv.colPath.isRoot)
            {
                _errs.Add("Kolekce *{0}* musí být uvedena v rámci promněnné.", fullName);
                return;
            }

            // As with variables, a type mismatch is reported but the items are still imported.
            if (cv.itemType.name != varType)
            {
                CmsVarType ot = CmsVarType.Get(varType);
                if (ot == null)
                    _errs.Add("Kolekce *{0}* odkazuje na nedefinovany typ *{1}*.", fullName, varType);
                else
                    _errs.Add("Kolekce *{0}*, neshoda typu: v datech *{1}*, v site.config *{2}*.", fullName, varType, cv.itemType.name);
            }

            if (_cols.Contains(cv.colName))
                _errs.Add("Kolekce *{0}* je v souboru uvedena vicekrat.", fullName);

            // Recorded even when reported as a repeat.
            _cols.Add(fullName);

            foreach (XmlNode item in x.ChildNodes)
                if (item.NodeType == System.Xml.XmlNodeType.Element && item.Name == "Variable")
                    ImportCollectionItem(cv, (XmlElement)item);
        }

        protected void ImportCollectionItem(Collection col, XmlElement x)
        {
            int varId = x.Attribute("id").ToInt();
            string varName = x.Attribute("name");
            string varType = x.Attribute("typeName");
            string langString = x.Attribute("lang");

            Language lang = new Language(langString);
            // The item is created in the lang attribute's language and given the file's id before
            // any validation, so an item rejected below has still been created.
            Variable v = col.GetEmptyVariable(lang);
            v.Complete(varId); //tady se se nastavi i id novych polozek

            // ParseVariableName gives the parent collection and id encoded in the name. Both must
            // match the surrounding collection and the id attribute, otherwise the item is
            // reported and its fields and children are skipped.
            VarPath path = VarPath.ParseVariableName(varName);
            if (col.colName != path.parentCollection)
            {
                _errs.Add("Proměnná *{0}* uvedená v rámci kolekce *{1}* používá nesprávné jméno.", varName, col.colName);
                return;
            }

            if (path.variableId != varId)
            {
                _errs.Add("U proměnné *{0}* nesouhlasí hodnota atributu id={1}.", varName, varId);
                return;
            }

            // Reported without returning, so an item with a wrong type is still imported.
            if (col.itemType.name != varType)
            {
                _errs.Add("Proměnná *{0}* má uveden chybný typ, který nesouhlasí s typem nadřízené kolekce."
                    , varName);
            }

            ImportVariableFileds(v, x);

            if (IsVarExists(v.name))
                _errs.Add("Promenna *{0}* je v souboru uvedena vicekrat.", v.name);
            
            // Registered under v.name, the name the Variable reports, not the name attribute.
            ZapisNazevPromenne(varId, v.name, varType);

            foreach (XmlNode item in x.ChildNodes)
                if (item.NodeType == System.Xml.XmlNodeType.Element && item.Name == "Collection")
                    ImportCollection(v, (XmlElement)item);

            // parentId is optional; the parent check is queued only when the attribute gives a
            // value other than -1.
            int parent = x.Attribute("parentId").ToInt(-1);
            if (parent != -1)
                ZapisParent(v.id, parent);
        }

        /// <summary>
        /// Handles only Field and RefCollection children; nested Collection and Variable elements
        /// are left to the callers.
        /// </summary>
        protected void ImportVariableFileds(Variable v, XmlElement x)
        {
            foreach (XmlNode item in x.ChildNodes)
            {
                if (item.NodeType == System.Xml.XmlNodeType.Element)
                {
                    if (item.Name == "Field")
                    {
                        string type = item.Attribute("type");
                        // File fields go to ImportFile. SimpleImg and Img fields both go to the
                        // same ImportImg overload.
                        if (type == "File")
                        {
                            ImportFile((XmlElement)item, v, item.Attribute("name"));
                        }
                        else if (type == "SimpleImg")
                        {
                            ImportImg((XmlElement)item, v, item.Attribute("name"));
                        }
                        else if (type == "Img")
                        {
                            ImportImg((XmlElement)item, v, item.Attribute("name"));
                        }
                        else if (type == "Reference")
                        {
                            // The text is split with PathUtils.SplitCI and its second part is
                            // taken as the target id. Empty text queues no check, but the field
                            // type is still tested below.
                            string[] parts = PathUtils.SplitCI(item.InnerText);
                            if (item.InnerText != "")
                            {
                                int id = Conv.ToInt(parts[1]);
                                ZapisReferenci(v.id, item.Attribute("name"), id);
                            }

                            //test typing
                            CmsFieldType ft = v.varType[item.Attribute("name")];
                            CmsFieldTypes.ReferenceType rt = ft as CmsFieldTypes.ReferenceType;
                            if (rt == null)
                                _errs.Add("Pole *{1}* v proměnné *{0}* není v site.config typu Reference.", v.name, item.Attribute("name"));
                        }
                        else
                        {
                            ImportField((XmlElement)item, v);
                        }
                    }
                    else if (item.Name == "RefCollection")
                    {
                        List<int> reIdOrders = new List<int>();
                        List<string> reNames = new List<string>();
                        foreach (XmlNode node in item.ChildNodes)
                            if (node.NodeType == System.Xml.XmlNodeType.Element
                            && node.Name == "Item")
                            {
                                // Only Item ids greater than zero are kept; the -1 fallback passed
                                // to Conv.ToInt falls outside that range and is dropped.
                                int reIdOrder = Conv.ToInt(node.Attribute("id"), -1);
                                if (reIdOrder > 0)
                                {
                                    reIdOrders.Add(reIdOrder);
                                    reNames.Add(node.InnerText);
                                }
                            }

                        // Queued even when no Item qualified, which leaves an empty id array.
                        ZapisRefCollection(v.id, item.Attribute("name"), reIdOrders.ToArray());
                    }
                }
            }
        }

        /// <summary>
        /// LangValues.Parse reads the element according to the field's langDepend flag, and one
        /// value is set for each language it returns.
        /// </summary>
        protected void ImportField(XmlElement x, Variable v)
        {
            string fieldName = x.Attribute("name");
            IField f = v.GetField(fieldName);

            LangValues vals = LangValues.Parse(v.varType[fieldName].langDepend, x);
            foreach (Language lang in vals.GetLangs())
                v.SetFieldValue(lang, fieldName, vals.GetValue(lang));
        }

        protected bool ImportFile(XmlElement x2, Variable v, string fieldName)
        {
            return true;
        }

        /// <summary>
        /// Empties the named collection first. Then, for each FileItem, it creates an item in that
        /// element's language, adds it only when ImportFile returns true, and imports the item's
        /// own fields.
        /// </summary>
        protected void ImportFileCollection(XmlElement x2, Variable v1, string fieldName)
        {
            Collection col = v1.GetCollection(Language.Empty, fieldName);
            col.DeleteAllItems();
            foreach (XmlNode item in x2.ChildNodes)
            {
                if (item.NodeType == System.Xml.XmlNodeType.Element && item.Name == "FileItem")
                {
                    Language lang = new Language(item.Attribute("lang"));
                    Variable v2 = col.GetEmptyVariable(lang);
                    bool ins = ImportFile((XmlElement)item, v2, "item");
                    if (ins)
                        col.Add(v2);
                    ImportVariableFileds(v2, (XmlElement)item);
                }
            }
        }

        /// <summary>
        /// Uses the variable's own typePath, and the same name for both the field and the internal
        /// field.
        /// </summary>
        protected bool ImportImg(XmlElement x2, Variable v2, string fieldName)
        {
            return ImportImg(x2, v2, v2.typePath, fieldName, fieldName);
        }

        protected bool ImportImg(XmlElement x2, Variable v, string typePath, string fieldName, string internalFieldName)
        {
            return true;
        }

        /// <summary>
        /// Same pattern for ImgItem children, using the collection's type path and "item" as the
        /// internal field name. Here fields are imported before the item is added.
        /// </summary>
        protected void ImportImgCollection(XmlElement x2, Variable v1, string fieldName)
        {
            Collection col = v1.GetCollection(Language.Empty, fieldName);
            col.DeleteAllItems();
            foreach (XmlNode item in x2.ChildNodes)
            {
                if (item.NodeType == System.Xml.XmlNodeType.Element && item.Name == "ImgItem")
                {
                    Language lang = new Language(item.Attribute("lang"));
                    Variable v2 = col.GetEmptyVariable(lang);
                    bool ins = ImportImg((XmlElement)item, v2, col.colPath.typePath, fieldName, "item");
                    ImportVariableFileds(v2, (XmlElement)item);
                    if (ins)
                        col.Add(v2);
                }
            }
        }

        /// <summary>
        /// Record of one imported variable, searched by both IsVarExists overloads.
        /// </summary>
        protected class NazevPromenne
        {
            public int varId;
            public string varName;
            public string varType;
        }

        /// <summary>
        /// One deferred check. value is read for TreeParent and Reference entries, and refValues
        /// only for ReferenceCol entries.
        /// </summary>
        protected class ZpozdenyZapis
        {
            public ZpozdenyZapis.ZapisType zapisType;
            public int variableID;
            public string field;
            public int value;
            public int[] refValues;

            public enum ZapisType
            {
                TreeParent,
                Reference,
                ReferenceCol
            }
        }
    }
}
