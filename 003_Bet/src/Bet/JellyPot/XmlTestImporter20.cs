/*
 * Checks an XML export of version 2.0 to 2.2 against the variables and collections defined in
 * site.config, collecting every problem into an error collection instead of stopping at the first
 * one. Import walks the children of the root's Variables element, handing root variables and
 * collections to recursive handlers that descend through Items and nested Collection elements.
 * Each variable's Field elements are dispatched by their type attribute: plain fields are written
 * into the variable, while file and image fields are only checked, and references are queued.
 * Parent links and references may point to variables that appear later in the file, so they are
 * stored in _zapisy and checked only after the whole document has filled _jmena with the XML IDs
 * it contains. No state is reset between calls, so a second Import on the same instance would see
 * the first document's IDs as duplicates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using GalviRen;

namespace Bet.JellyPot
{
    /// <summary>
    /// Umožňuje načíst XML a naimportovat ho do systému.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Importuje soubory verze 2.0 až 2.2.
    /// </para>
    /// </remarks>
    internal class XmlTestImporter20 : IXmlImporter
    {
        #region Pomocné (privátní) struktury.

        // Obsahuje informaci o zapsané proměnné. Záznamy uchovává dictionary _jmena.
        protected class NazevPromenne
        {
            /// <summary>
            /// Key under which the record is stored in _jmena: the id attribute from the XML, not
            /// the ID assigned in the system.
            /// </summary>
            public string oldVarSId;  // ID proměnné ze souboru XML.
            /// <summary>
            /// Root variables store their site.config type name here; collection items store the
            /// collection's item type name, whatever type the XML stated.
            /// </summary>
            public string varType;
        }

        // Obsahuje informaci o zpožděném zápisu do proměnné. Záznamy uchovává List _zapisy.
        protected class ZpozdenyZapis
        {
            /// <summary>
            /// TreeParent comes from a parentId attribute, Reference from a Reference field holding
            /// one ID, and ReferenceCol from a RefCollection field holding a comma-separated list.
            /// </summary>
            public enum ZapisType { TreeParent, Reference, ReferenceCol };
            public ZapisType zapisType;
            /// <summary>
            /// Holds the system ID of the imported variable (v.id), which is used only to identify
            /// the variable in error messages.
            /// </summary>
            public int variableID;      // id proměnné ve které je zapisováno
            public string  field;
            /// <summary>
            /// Filled for TreeParent and Reference records; ReferenceCol records leave it null and
            /// use oldValues.
            /// </summary>
            public string oldValue;
            /// <summary>
            /// Filled only for ReferenceCol records; VyridZpozdeneZapisy iterates it only for that
            /// kind.
            /// </summary>
            public string[] oldValues;
        }
        #endregion

        /// <summary>
        /// Shared by every import step; isNoErrs reads it, so callers should query it only after
        /// Import returns.
        /// </summary>
        protected ErrCol _errs;

        /// <summary>Kolekce s chybovými hlášeními.</summary>
        public ErrCol errs
        {
            get { return _errs; }
        }

        /// <summary>
        /// Filled during the walk and read only by VyridZpozdeneZapisy at the end of Import.
        /// </summary>
        protected List<ZpozdenyZapis> _zapisy;
        /// <summary>
        /// Both the duplicate-ID check and the final reference check rely on this dictionary.
        /// </summary>
        protected Dictionary<string, NazevPromenne> _jmena;     // _jmena[oldVarSId]
        /// <summary>
        /// Names are recorded even when they repeat, so each further occurrence adds another error.
        /// </summary>
        protected List<string> _rootVarNames;   // Slouží pro kontrolu chyby, kdy je root variable uvedena víckrát.
        /// <summary>
        /// Holds collection names, so a collection that appears more than once anywhere in the
        /// document is reported.
        /// </summary>
        protected List<string> _cols;           // Slouží pro kontrolu chyby, kdy je kolekce uvedena víckrát.

        /// <summary>Vrací true, nedošlo-li k chybě.</summary>
        public bool isNoErrs
        {
            get { return _errs.isNoErrs; }
        }

        #region XmlImporter

        /// <summary>Verze importu určuje, na kterou verzi importoru je volání směrováno.</summary>
        public ExiVersion version { get; protected set; }

        /// <summary>
        /// The indexer overwrites an existing entry; duplicates do not reach here because both
        /// callers return earlier when IsVarExists finds the ID.
        /// </summary>
        protected void ZapisNazevPromenne(string oldVarSId, string varType)
        {
            var x = new NazevPromenne();
            x.oldVarSId = oldVarSId;
            x.varType = varType;

            _jmena[oldVarSId] = x;
        }

        /// <summary>
        /// The parent ID is not checked here because the parent may be declared later in the
        /// document.
        /// </summary>
        protected void ZapisParent(int newVarId, string oldParentSId)
        {
            var zp = new ZpozdenyZapis();
            zp.zapisType = ZpozdenyZapis.ZapisType.TreeParent;
            zp.variableID = newVarId;
            zp.field = "treeparent";
            zp.oldValue = oldParentSId;
            _zapisy.Add(zp);
            // Všechny odkazy zkontrolujeme až nakonec, poté, co máme k dispozici úplný slovník ID proměnných.
        }

        /// <summary>
        /// Called only for non-empty Reference fields, so an empty reference is never queued or
        /// checked.
        /// </summary>
        protected void ZapisReferenci(int varId, string fieldName, string refId)
        {
            var zp = new ZpozdenyZapis();
            zp.zapisType = ZpozdenyZapis.ZapisType.Reference;
            zp.variableID = varId;
            zp.field = fieldName;
            zp.oldValue = refId;
            _zapisy.Add(zp);
            // Všechny odkazy zkontrolujeme až nakonec, poté, co máme k dispozici úplný slovník ID proměnných.
        }

        /// <summary>
        /// Each ID in the array is checked on its own later, and each missing one produces a
        /// separate error.
        /// </summary>
        protected void ZapisRefCollection(int newVarId, string fieldName, string[] oldRefId)
        {
            var zp = new ZpozdenyZapis();
            zp.zapisType = ZpozdenyZapis.ZapisType.ReferenceCol;
            zp.variableID = newVarId;
            zp.field = fieldName;
            zp.oldValues = oldRefId;
            _zapisy.Add(zp);
            // Všechny odkazy zkontrolujeme až nakonec, poté, co máme k dispozici úplný slovník ID proměnných.
        }

        /// <summary>
        /// Compares against XML IDs registered so far; during the walk this covers only earlier
        /// variables, which is why reference checks wait until the end.
        /// </summary>
        protected bool IsVarExists(string oldVarSId)
        {
            return _jmena.ContainsKey(oldVarSId);
        }

        /// <summary>
        /// Zkontroluje zpožděné zápisy a ohlásí odkazy na neexistující proměnné.
        /// </summary>
        protected void VyridZpozdeneZapisy()
        {
            // By this point every variable that passed validation has been registered, so any ID
            // still missing either never appeared in the file or belonged to a variable that was
            // rejected.
            foreach (ZpozdenyZapis zp in _zapisy) {
                if (zp.zapisType == ZpozdenyZapis.ZapisType.TreeParent) {
                    // V atributu 'parent' je uvedena proměnná, která neexistuje.
                    if (!IsVarExists(zp.oldValue)) {
                        _errs.Add(ErrType.Data, "Promenna id={0} odkazuje v atributu parent na neexistujici promennou {1}.", zp.variableID, zp.oldValue);
                    }
                }
                else if (zp.zapisType == ZpozdenyZapis.ZapisType.Reference) {
                    if (!IsVarExists(zp.oldValue)) {
                        _errs.Add(ErrType.Data, "Promenna id={0} v referenci v poli {1} odkazuje na neexistujici promennou {2}.",
                            zp.variableID, zp.field, zp.oldValue);
                    }
                }
                else if (zp.zapisType == ZpozdenyZapis.ZapisType.ReferenceCol) {
                    foreach (var refid in zp.oldValues) {
                        if (!IsVarExists(refid)) {
                            _errs.Add(ErrType.Data, "Promenna id={0} v refkolekci v poli {1} odkazuje na neexistujici promennou {2}.",
                                zp.variableID, zp.field, refid);
                        }
                    }
                }
            }
        }

        /// <summary>Vytvoří importer pro zadanou verzi.</summary>
        /// <param name="version">Verze, pro kterou je XML generován.</param>
        public XmlTestImporter20(ExiVersion version)
        {
            // Only versions 2.0, 2.1 and 2.2 are accepted; ImportFile uses the exact version to
            // choose which file attribute to require.
            if (version!=ExiVersion.Ver20 && version != ExiVersion.Ver21 && version != ExiVersion.Ver22) {
                throw new ArgumentException("Nepodporovana verze importu");
            }

            this.version = version;
            _errs = new ErrCol();
            _jmena = new Dictionary<string, NazevPromenne>();
            _zapisy = new List<ZpozdenyZapis>();
            _rootVarNames = new List<string>();
            _cols = new List<string>();
        }

        /// <summary>Importuje dokument.</summary>
        public void Import(XmlDocument xDoc)
        {
            // Ohlásím proměnné, které nejsou umístěny mezi elementy Item.
            var nl = xDoc.SelectNodes("//Collection/Variable");
            // Collection items must sit inside an Items element, because ImportCollection selects
            // only ./Items/Variable; variables placed directly under Collection are reported here
            // and otherwise ignored.
            foreach (XmlNode xError in nl) {
                _errs.Add(ErrType.Data, "Proměnná *{0}* není umístěna mezi elementy *Item*", XmlUtils.Attribute(xError, "name"));
            }

            // SelectSingleNode returns null when the root has no Variables child, and reading
            // ChildNodes then throws instead of adding an error.
            XmlNodeList nls = xDoc.SelectSingleNode("/*/Variables").ChildNodes;
            foreach (XmlNode x in nls) {
                // Text, whitespace and comment nodes are skipped, and elements with any other name
                // are ignored without an error.
                if (x.NodeType == XmlNodeType.Element) {
                    if (x.Name == "Variable") {
                        ImportRootVariable((XmlElement)x);
                    }
                    else if (x.Name == "Collection") {
                        // Passing null as the owning variable means ImportCollection accepts only
                        // root collections at this level.
                        ImportCollection(null, (XmlElement)x);
                    }
                }
            }

            // Must run last, after every variable in the document has been registered in _jmena.
            VyridZpozdeneZapisy();
        }

        /// <summary>Importuje proměnnou uvedenou mimo kolekci.</summary>
        protected void ImportRootVariable(XmlElement x)
        {
            // Načtu základní atributy proměnné.
            string varName = XmlUtils.Attribute(x, "name");
            // An empty type attribute disables the type check below.
            string varType = XmlUtils.Attribute(x, "type");
            // Serves as the key in _jmena and as the target of parentId, Reference and
            // RefCollection values elsewhere in the file.
            string varID = XmlUtils.Attribute(x, "id");

            // A duplicate ID rejects the whole element, including its fields and nested
            // collections.
            if (IsVarExists(varID)) {
                // Duplicitní ID, proměnnou neimportuji.
                var xe = _errs.Add(ErrType.Data, "Proměnná *{0}* používá duplicitní ID.", varName);
                xe.details = string.Format("ID: *{0}*", varID);
                // Returning before ZapisNazevPromenne keeps the first variable's record in _jmena.
                return;
            }

            // Chybu, kdy se proměnná se stejným jménem vyskytne vícekrát, otestujeme zde
            // a i při opětovném výskytu ji nadále importujeme.
            if (_rootVarNames.Contains(varName)) {
                // A repeated name is only reported; the variable is still imported, so its fields
                // are written again.
                _errs.Add(ErrType.Data, "Proměnná *{0}* je definována vícekrát.", varName);
            }
            _rootVarNames.Add(varName);

            Variable v = null;
            try {
                // An unknown name can surface either as this exception or as a null result; both
                // are reported by the check below.
                v = Variable.Get(varName);
            }
            catch (CmsVariableNameException) {
                // Proměnná neexistuje, ohlásí se níže.
            }

            if (v == null) {
                // Nenašli jsme proměnnou.
                _errs.Add(ErrType.Data, "Proměnná *{0}* není v site.config definována.", varName);
                return;
            }

            // A variable that belongs to a collection must be given as an item of that collection,
            // not at the top level.
            if (!v.varPath.isRoot) {
                _errs.Add(ErrType.Data, "Proměnná *{0}* je uvedena mimo kolekci, do níž náleží.", varName);
                return;
            }

            // A mismatch is recoverable: the message differs depending on whether the stated type
            // exists at all, but import continues using the site.config type.
            if (varType != "" && varType != v.varType.name) {
                CmsVarType vt = CmsVarType.Get(varType);
                if (vt == null) {
                    var xe = _errs.Add(ErrType.RecoverableData, "Proměnná *{0}* má uveden nedefinovaný typ.", varName);
                    xe.details = string.Format("uvedený typ: *{0}*", varType);
                }
                else {
                    var xe = _errs.Add(ErrType.RecoverableData, "Proměnná *{0}* používá jiný typ, než je uveden v site.config.", varName);
                    xe.details = string.Format("uvedený typ proměnné: *{0}*, typ v site.config: *{1}*", varType, v.varType.name);
                }
            }

            // Projdu nalezenou proměnnou.
            ImportVariableFileds(v, x);

            // Registration happens only after all checks pass, so rejected variables leave
            // references to them unresolved.
            ZapisNazevPromenne(varID, v.varType.name);

            // Importuji kolekce do proměnné.
            foreach (XmlNode xCol in x.ChildNodes) {
                // Nested collections receive v as owner, which lets ImportCollection check that a
                // non-root collection belongs to this variable's type.
                if (xCol.NodeType == XmlNodeType.Element && xCol.Name == "Collection") {
                    ImportCollection(v, (XmlElement)xCol);
                }
            }
        }

        /// <summary>
        /// Validates one Collection element and imports its items; v is the owning variable, or
        /// null at the top level.
        /// </summary>
        protected void ImportCollection(Variable v, XmlElement x)
        {
            Collection col = null;
            string colName = XmlUtils.Attribute(x, "name");
            string colType = XmlUtils.Attribute(x, "type");

            // A repeated collection name is only reported; its items are still processed.
            if (_cols.Contains(colName)) {
                _errs.Add(ErrType.Data, "Kolekce *{0}* je uvedena vícekrát.", colName);
            }
            _cols.Add(colName);

            try {
                // Looked up with Language.Empty; the language of individual items comes from each
                // item's lang attribute.
                col = col = Collection.Get(Language.Empty, colName);
            }
            catch (CmsVariableNameException) {
                // Kolekce neexistuje, ohlásí se níže.
            }

            // Both an exception and a null result end up here and skip the collection with all of
            // its items.
            if (col == null) {
                _errs.Add(ErrType.Data, "Kolekce *{0}* není v site.config definována.", colName);
                return;
            }

            // Neimportuji, není-li kolekce root a není uvedena v odpovídající proměnné.
            if (!col.isRootCollection) {
                // A non-root collection needs an owning variable whose type path equals the
                // collection's type path; at the top level v is null, so every non-root collection
                // is rejected there.
                if (v == null || col.colPath.typePath != v.varPath.typePath) {
                    _errs.Add(ErrType.Data, "Kolekce *{0}* musí být uvedena v rámci odpovídající proměnné.", colName);
                    return;
                }
            }

            // Kontroluji shodu typu kolekce v XML se schématem. Neshoda typu znamená warning.
            if (colType != "" && colType != col.itemType.name) {
                CmsVarType vt = CmsVarType.Get(colType);
                if (vt == null) {
                    var xe = _errs.Add(ErrType.RecoverableData, "Kolekce *{0}* má uveden neexistující typ.",
                        colName);
                    xe.details = string.Format("uvedený typ: *{0}*", colType);
                }
                else {
                    var xe = _errs.Add(ErrType.RecoverableData, "Kolekce *{0}* používá jiný typ, než je uveden v site.config.", colName);
                    xe.details = string.Format("uvedený typ kolekce: *{0}*, typ v site.config: *{1}*", colType, col.itemType.name);
                }
            }


            // Only Variable elements under an Items child are imported; other children are
            // ignored.
            foreach (XmlNode xe in x.SelectNodes("./Items/Variable")) {
                if (xe.NodeType == XmlNodeType.Element && xe.Name == "Variable") {
                    ImportCollectionItem(col, (XmlElement)xe);
                }
            }
        }

        /// <summary>
        /// Validates one collection item, creates an empty variable for it in the collection,
        /// writes its fields and recurses into its own collections.
        /// </summary>
        protected void ImportCollectionItem(Collection col, XmlElement x)
        {
            string varName = XmlUtils.Attribute(x, "name");
            string varType = XmlUtils.Attribute(x, "type");
            string varID = XmlUtils.Attribute(x, "id");
            Language lang = new Language(XmlUtils.Attribute(x, "lang"));

            // Duplicate IDs are rejected before anything is created in the collection.
            if (IsVarExists(varID)) {
                // Duplicitní ID, proměnnou neimportuji.
                var xe = _errs.Add(ErrType.Data, "Proměnná *{0}* používá duplicitní ID.", varName);
                xe.details = string.Format("ID: *{0}*", varID);
                return;
            }

            VarPath vName = VarPath.ParseVariableName(varName);
            // The item's name must parse to a type path equal to the collection's type path joined
            // with its field name; otherwise it is reported as being outside its collection and
            // skipped.
            if (PathUtils.JoinVF(col.colPath.typePath, col.colPath.fieldName) != vName.typePath) {
                _errs.Add(ErrType.Data, "Proměnná *{0}* je uvedena mimo kolekci, do níž náleží.", varName);
                return;
            }

            // Unlike root variables there is no empty-string exemption, so an item without a type
            // attribute is also reported as a recoverable mismatch.
            if (col.itemType.name != varType) {
                var xe = _errs.Add(ErrType.RecoverableData, "Proměnná *{0}* má uveden chybný typ.", varName);
                xe.details = string.Format("očekávaný typ: *{0}*, uvedený typ: *{1}*", col.itemType.name, varType);
            }

            // The variable is created before the language checks below, which only add errors and
            // do not stop the import.
            Variable v = col.GetEmptyVariable(lang);
            if (x.HasAttribute("parentId")) {
                // The new system ID is queued with the XML parent ID; the link is verified only in
                // VyridZpozdeneZapisy.
                ZapisParent(v.id, XmlUtils.Attribute(x, "parentId"));
            }

            // A missing language on an item of a language-dependent collection is a data error; an
            // unnecessary lang on a language-independent one is only recoverable.
            if (col.colType.langDepend == LangDepend.Items && lang == Language.Empty) {
                _errs.Add(ErrType.Data, "Proměnná *{0}* kolekce *{1}* je jazykově závislá, ale v chybí informace, k jakému jazyku patří!",
                    varName, col.colName);
            }
            if (col.colType.langDepend == LangDepend.NotLangDepend && lang != Language.Empty) {
                _errs.Add(ErrType.RecoverableData, "Proměnná *{0}* kolekce *{1}* má zbytečný atribut *lang*!", varName, col.colName);
            }

            // Zapíšu pole do proměnné.
            ImportVariableFileds(v, x);

            // The collection's item type is recorded here, not the type stated in the XML.
            ZapisNazevPromenne(varID, col.itemType.name);

            // Importuji kolekce proměnné.
            foreach (XmlNode xcol in x.ChildNodes) {
                if (xcol.NodeType == XmlNodeType.Element && xcol.Name == "Collection") {
                    ImportCollection(v, (XmlElement)xcol);
                }
            }
        }

        /// <summary>Zapíše do instance 'v' atributy z importovaného exi souboru.</summary>
        protected void ImportVariableFileds(Variable v, XmlElement x)
        {
            // The type attribute selects the handler: File and FileColItem go to ImportFile;
            // SimpleImg, ImgColItem and Img go to ImportImg; Reference and RefCollection are
            // queued; any other value is written as a plain field.
            foreach (XmlNode xe2 in x.ChildNodes) {
                if (xe2.NodeType == XmlNodeType.Element && xe2.Name == "Field") {
                    string type = XmlUtils.Attribute(xe2, "type");

                    if (type == "File" || type == "FileColItem") {
                        ImportFile((XmlElement)xe2, v, XmlUtils.Attribute(xe2, "name"));
                    }
                    else if (type == "SimpleImg" || type == "ImgColItem") {
                        ImportImg((XmlElement)xe2, v, XmlUtils.Attribute(xe2, "name"));
                    }
                    else if (type == "Img") {
                        ImportImg((XmlElement)xe2, v, XmlUtils.Attribute(xe2, "name"));
                    }
                    else if (type == "Reference") {
                        var refs = PathUtils.SplitCI(xe2.InnerText);

                        // Empty inner text queues nothing, but the site.config field type below is
                        // checked either way.
                        if (xe2.InnerText != "") {
                            ZapisReferenci(v.id, XmlUtils.Attribute(xe2, "name"), xe2.InnerText);
                        }

                        // The site.config field must be a ReferenceType; if it is not, a data
                        // error is added, though any non-empty reference has already been queued.
                        CmsFieldType vf = v.varType[XmlUtils.Attribute(xe2, "name")];
                        var reft = vf as Bet.JellyPot.CmsFieldTypes.ReferenceType;
                        if (reft == null) {
                            _errs.Add(ErrType.Data, "Pole *{1}* v proměnné *{0}* není v site.config typu Reference.",
                                v.name, XmlUtils.Attribute(xe2, "name"));
                        }
                    }
                    else if (type == "RefCollection") {
                        var refs = Strings.SplitAndTrim(xe2.InnerText, ",");
                        // The comma-separated IDs are trimmed and queued as one record, checked
                        // individually later.
                        ZapisRefCollection(v.id, XmlUtils.Attribute(xe2, "name"), refs);
                    }
                    else {
                        ImportField((XmlElement)xe2, v);
                    }
                }
            }
        }

        /// <summary>Importuje data do jednoho fieldu.</summary>
        protected void ImportField(XmlElement x, Variable v)
        {
            string fieldName = XmlUtils.Attribute(x, "name");
            string fieldType = XmlUtils.Attribute(x, "type");

            // With NotFoundMode.Null a missing field is detected through fi.Type.isEmptyType
            // below.
            IField fi = v.GetField(fieldName, NotFoundMode.Null);

            var alangs = x.SelectNodes("./Lang");

            if (fi.Type.isEmptyType) {
                _errs.Add(ErrType.Data, "Proměnná *{0}* neobsahuje pole *{1}*.", v.name, fieldName);
                return;
            }
            // Types are compared by name; a type of the same family yields a recoverable error and
            // any other mismatch a data error, but the values are written in both cases.
            if (fi.Type.typeName.ToString() != fieldType) {
                if (fi.Type.IsSameFamily(fieldType)) {
                    _errs.Add(ErrType.RecoverableData, "Proměnná *{0}* má jiný typ ({1}), typu *{2}* ze Site.config je však datově podobný.",
                        v.name, fieldType, fi.Type.typeName);
                }
                else {
                    _errs.Add(ErrType.Data, "Proměnná *{0}* má jiný typ ({1}) oproti typu *{2}* ze Site.config."
                        + " Data nemusí být korektně načtena, nebo do budoucna nemusí jít korektně editovat.",
                        v.name, fieldType, fi.Type.typeName);
                }
            }

            // Failure means a Fatal error has been recorded and the field's values are not
            // written.
            if (!CheckLangs(fi, alangs, v)) {
                return;
            }

            // Values are parsed according to the site.config language dependence, not the XML
            // layout, and each parsed language is then written.
            var vals = LangValues.Parse(v.varType[fieldName].langDepend, x);

            foreach (var xlang in vals.GetLangs()) {
                v.SetFieldValue(xlang, fieldName, vals.GetValue(xlang));
            }
        }

        private bool CheckLangs(IField f, XmlNodeList langs, Variable v)
        {
            // Applies only to a language-independent field that still has Lang elements: with a
            // default-language element it is a data warning and import continues; without one it
            // is fatal and the caller stops.
            if (f.Type.langDepend == LangDepend.NotLangDepend && langs.Count != 0) {
                bool bdefLang = false;
                foreach (XmlElement xlang in langs) {
                    if (XmlUtils.Attribute(xlang, "name") == LangUtils.DefaultLang.name) {
                        bdefLang = true;
                    }
                }
                if (!bdefLang) {
                    _errs.Add(ErrType.Fatal, " Pole *{1}* v proměnné *{0}* je jazykově nezávislé."
                        + " V exportním souboru v tomto poli smí být jen jazykově nezávislá hodnota, nebo pole musí obsahovat element s defaultním jazykem.",
                        v.name, f.Type.typeName);
                    return false;
                }
                else {
                    _errs.Add(ErrType.Data, "V exportním souboru jsou v proměnné *{0}* v poli *{1}* uvedené verze pro více jazyků,"
                        + " toto poli již  ale není jazykově závislé.", v.name, f.Type.typeName);
                }
            }

            return true;
        }

        /// <summary>
        /// Zkontroluje import souboru pro File a FileItem.
        /// </summary>
        /// <param name="x2"></param>
        /// <param name="v"></param>
        /// <param name="fieldName"></param>
        protected bool ImportFile(XmlElement x2, Variable v, string fieldName)
        {
            // Only checks the File elements and writes nothing to v; the result is false only when
            // CheckLangs fails.
            IField f = v.GetField(fieldName, NotFoundMode.Null);
            var alangs = x2.SelectNodes("./Lang");

            if (!CheckLangs(f, alangs, v)) {
                return false;
            }

            // Zkontroluji korektnost importu.
            foreach (XmlNode x3 in x2.SelectNodes(".//File")) {
                if (x3.NodeType == XmlNodeType.Element) {
                    if (XmlUtils.Attribute(x3, "path") == "") {
                        _errs.Add(ErrType.Data, "U souboru *{0}* v promenne *{1}* chybi atribut path", XmlUtils.Attribute(x2, "name"), v.name);
                    }
                    // Version 2.2 requires originalName, while 2.0 and 2.1 require clientName; a
                    // missing path or name adds an error but the method still returns true.
                    if (XmlUtils.Attribute(x3, version == ExiVersion.Ver22 ? "originalName" : "clientName") == "") {
                        _errs.Add(ErrType.Data, "U souboru *{0}* v promenne *{1}* chybi atribut clientName", XmlUtils.Attribute(x2, "name"), v.name);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Empties the collection first, then creates one item per FileItem element; an item is
        /// added only when ImportFile succeeds, though its fields are imported either way.
        /// </summary>
        protected void ImportFileCollection(XmlElement x2, Variable v1, string fieldName)
        {
            Collection col = v1.GetCollection(Language.Empty, fieldName);
            col.DeleteAllItems();

            foreach (XmlNode x in x2.ChildNodes) {
                if (x.NodeType == XmlNodeType.Element && x.Name == "FileItem") {
                    Language lang = new Language(XmlUtils.Attribute(x, "lang"));
                    Variable v2 = col.GetEmptyVariable(lang);
                    bool imp = ImportFile((XmlElement)x, v2, "item");
                    if (imp) {
                        col.Add(v2);
                    }
                    ImportVariableFileds(v2, (XmlElement)x);
                }
            }
        }

        /// <summary>
        /// Passes the variable's own type path and uses the field name as the internal name as
        /// well.
        /// </summary>
        protected bool ImportImg(XmlElement x2, Variable v2, string fieldName)
        {
            return ImportImg(x2, v2, v2.typePath, fieldName, fieldName);
        }

        protected bool ImportImg(XmlElement x2, Variable v, string typePath, string fieldName, string internalFieldName)
        {
            IField f = v.GetField(fieldName, NotFoundMode.Null);
            var alangs = x2.SelectNodes("./Lang");

            if (!CheckLangs(f, alangs, v)) {
                return false;
            }

            // Every Img descendant is checked; each element child of an Img, one per size, must
            // have a non-empty path.
            foreach (XmlNode x3 in x2.SelectNodes(".//Img")) {
                if (x3.NodeType == XmlNodeType.Element) {
                    foreach (XmlNode x4 in x3.ChildNodes) {
                        if (x4.NodeType == XmlNodeType.Element &&
                            XmlUtils.Attribute(x4, "path") == "") {
                            _errs.Add(ErrType.Data, "U obrazku *{0}* u velikosti *{1}* v promenne *{2}* chybi atribut path",
                                XmlUtils.Attribute(x2, "name"), XmlUtils.Attribute(x4, "name"),v.name);
                        }
                    }
                }
            }

            // As with ImportFile, missing paths only add errors; false comes only from a failed
            // CheckLangs.
            return true;
        }

        /// <summary>
        /// Same flow as ImportFileCollection but for ImgItem elements; here an item's fields are
        /// imported before the decision whether to add it.
        /// </summary>
        protected void ImportImgCollection(XmlElement x2, Variable v1, string fieldName)
        {
            // Importuji.
            Collection col = v1.GetCollection(Language.Empty, fieldName);
            col.DeleteAllItems();

            foreach (XmlNode x in x2.ChildNodes) {
                if (x.NodeType == XmlNodeType.Element && x.Name == "ImgItem") {
                    Language lang = new Language(XmlUtils.Attribute(x, "lang"));
                    Variable v22 = col.GetEmptyVariable(lang);
                    bool imp = ImportImg((XmlElement)x, v22, col.colPath.typePath, fieldName, "item");
                    ImportVariableFileds(v22, (XmlElement)x);

                    if (imp) {
                        col.Add(v22);
                    }
                    
                }
            }
        }
        
        #endregion
    }
}
