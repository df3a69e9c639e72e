/*
 * Represents a typed CMS variable and resolves variable names to it. A variable holds its path,
 * its site-configured type, its field values per language keyed by field name, its database id and
 * the collection it belongs to. Names go through Get, which parses a path and asks GetType to walk
 * it against the site configuration. GetType either returns a concrete CmsVarType or a redirect: a
 * ReferencedVarType rewrites the name and Get loops, while compounded, system and
 * collection-property types build their variable directly. Concrete variables come from the
 * variable XML document via GetInternal or GetFromDb, which parse values and cache the result in
 * DataCacheManager. XmlCode and the export methods write values back to XML, and Save hands the
 * variable to VarDbUtils.
 */
namespace Bet.JellyPot {
    using System.Collections.Generic;
    using System;
    using System.Xml;

    using GalviRen;
    using Bet.JellyPot.CmsFieldTypes;
    using Bet.JellyPot.Crates;
    using static Bet.JellyPot.SiteRootElements;

    /// <summary>
    /// Keeps one variable's values, with an id of -1 until it is stored; Complete later assigns the
    /// real id and rebuilds a non-root path around it. Many properties depend on _parentCol and
    /// fall back to fixed values when the variable is not bound to a collection.
    /// </summary>
    [Serializable]
    public class Variable {

        // SOTORE VARIABLE PATH
        protected VarPath _path;

        // STORE VARIABLE TYPE
        protected CmsVarType _varType;

        // STORE VARIABLE VALUES
        protected Dictionary<string, LangValues> _values;

        // STORED VARIBALE ID
        protected int _id;

        /// <summary>
        /// Copies every value field of vSrc that this variable can hold. A field is skipped when
        /// the local type answers with an empty type, when the two types are not of the same
        /// family, when the local field is media, or when the source has no stored value for it.
        /// Values go through the internal SetFieldValue overload, which stores a new LangValues
        /// built from the source's and never throws.
        /// </summary>
        public void CopyValuesFrom(Variable vSrc) {

            foreach (CmsFieldType childType in vSrc.varType) {

                // Only value fields carry entries in _values, so collection fields of the source
                // are skipped here.
                if (!childType.isFieldType) continue;

                // The lookup is by the source's field name, so fields are matched by name and then
                // checked for compatible types.
                CmsFieldType localChildType = varType[childType.fieldName];
                if (localChildType.isEmptyType
                        || !localChildType.IsSameFamily(childType.typeName)
                        || localChildType.isMedia) {
                    continue;
                }

                if (!vSrc._values.ContainsKey(childType.fieldName)) {
                    continue;
                }

                this.SetFieldValue(childType.fieldName, vSrc._values[childType.fieldName]);
            }
        }

        /// <summary>
        /// The full dotted name comes from the path, so after Complete renames a non-root path this
        /// value changes too.
        /// </summary>
        public virtual string name {
            get { return _path.fullVarName; }
        }

        /// <summary>
        /// Path of type of this variable (only parent collections and named variables in path)
        /// </summary>
        public virtual string typePath { get { return _path.typePath; } }

        /// <summary>
        /// Exposes the path object itself, which GetFromDb compares by fullVarName to confirm that
        /// a cached or loaded variable sits at the requested path.
        /// </summary>
        public VarPath varPath { get { return _path; } }

        /// <summary>
        /// Unique variable id used in database
        /// </summary>
        public virtual int id { get { return _id; } }

        /// <summary>
        /// Unique id in string form - code from decimal #id
        /// </summary>
        public string sid { get { return VarIdUtils.CodeInt(this.id); } }

        /// <summary>
        /// Index of variable in parent collection - first index = 0
        /// </summary>
        public virtual int idx {
            // Returns -1 for an unbound variable; the "itr" pseudo-field adds one to this, so it
            // yields 0 in that case and 1 for the first item.
            get {
                if (_parentCol == null) return -1;
                return _parentCol.IdToIdx(id);
            }
        }

        internal bool isEmptyVariable {
            // -1 is the value set by the base constructor and 0 comes from database lookups that
            // found no id, so both count as a variable that was never saved.
            get { return _id == 0 || _id == -1; }
        }

        public virtual string parentName {
            get {
                return _path.parentVariable;
            }
        }

        public virtual bool isRootVariable {
            get { return _path.isRoot; }
        }

        /// <summary>
        /// Variable collection full name e.g. collectionName.varName.collectionName.. 
        /// </summary>
        public virtual string parentColName {
            get {
                return _path.parentCollection;
            }
        }

        /// <summary>
        /// Variable parent collection containing it
        /// </summary>
        internal Collection parentCollection {
            get { return _parentCol; }
        }

        /// <summary>
        /// Returns var type defined in website
        /// </summary>
        public virtual CmsVarType varType {
            get { return _varType; }
        }

        /// <summary>
        /// Position in tree collection, parent, level
        /// </summary>
        public TreeInfo treeInfo {
            get {
                // An unbound variable gets a default TreeInfo, so the treeParent and treeLevel
                // pseudo-fields still answer with that struct's defaults instead of throwing.
                if (_parentCol == null) return new TreeInfo();
                return _parentCol.treeInfo(id);
            }
        }

        /// <summary>
        /// Ranking in treeordered collection
        /// </summary>
        public int rank {
            get {
                // Unbound variables report rank 0 rather than asking a collection.
                if (_parentCol == null) return 0;
                return _parentCol.rank(id);
            }
        }

        public virtual Language lang { get { return _lang; } }
        /// <summary>
        /// Set by the constructors and overwritten by ParseValues from the "lang" attribute of the
        /// loaded XML, or set to Language.Empty when that attribute is absent.
        /// </summary>
        protected Language _lang;

        /// <summary>
        /// Variable time created
        /// </summary>
        public System.DateTime timeCreated { get; protected set; }

        /// <summary>
        /// Variable time last changed
        /// </summary>
        public System.DateTime timeChanged { get; protected set; }

        /// <summary>
        /// Returns variable field.
        /// </summary>
        /// <param name="fieldName">Name of field</param>
        /// <returns>Variable field</returns>
        /// <exception cref="CmsVariableNameException">If variable doesnt contain field or field isnt simple value.</exception>
        public IField GetField(string fieldName) {
            // The one-argument form throws CmsVariableNameException when the field is missing or
            // is a collection.
            return GetField(fieldName, NotFoundMode.Exception);
        }

        /// <summary>
        /// Returns variable field.
        /// </summary>
        /// <param name="fieldName">Name of field</param>
        /// <param name="nfMode">Return EmptyField or throw exception when field not found.</param>
        /// <returns>Variable field</returns>
        /// <exception cref="CmsVariableNameException">If nfMode is NotFoundMode.Exception and variable doesnt contain field or field isnt simple value.</exception>
        public virtual IField GetField(string fieldName, NotFoundMode nfMode) {

            // Pseudo-fields are checked first and compared case-insensitively, so a configured
            // field with one of these names can never be read through GetField.
            if (Strings.Compare(fieldName, "id", Case.Insenzitive)) {
                return Field.GetNew(IdType.GetNew(), LangValues.FromString(LangDepend.None, id.ToString()));
            }

            if (Strings.Compare(fieldName, "sid", Case.Insenzitive)) {
                // An unsaved variable (id -1) or one with id 0 yields "0" here, while the "id"
                // pseudo-field would give "-1" for the same unsaved variable.
                string sidval = id <= 0 ? "0" : VarIdUtils.CodeInt(id);
                return Field.GetNew(IdType.GetNew(), LangValues.FromString(LangDepend.None, sidval));
            }

            if (Strings.Compare(fieldName, "idx", Case.Insenzitive)) {
                return Field.GetNew(IdType.GetNew(), LangValues.FromString(LangDepend.None, idx.ToString()));
            }

            if (Strings.Compare(fieldName, "itr", Case.Insenzitive)) {
                // One-based position: the item at idx 2 yields "3", and an unbound variable (idx
                // -1) yields "0".
                return Field.GetNew(IdType.GetNew(), LangValues.FromString(LangDepend.None, (idx + 1).ToString()));
            }

            if (Strings.Compare(fieldName, "varName", Case.Insenzitive)) {
                // The full variable name is passed through PathUtils.PrelozNaTecky before being
                // returned as an id-string field.
                return Field.GetNew(IdStringType.GetNew(), LangValues.FromString(LangDepend.None, PathUtils.PrelozNaTecky(name)));
            }

            if (Strings.Compare(fieldName, "timeChanged", Case.Insenzitive)) {
                // Timestamps are returned as strings produced by DateTimeType.Encode, wrapped in a
                // non-language-dependent value.
                return Field.GetNew(DateTimeType.GetNew(), LangValues.FromString(LangDepend.None, DateTimeType.Encode(timeChanged)));
            }

            if (Strings.Compare(fieldName, "timeCreated", Case.Insenzitive)) {
                return Field.GetNew(DateTimeType.GetNew(), LangValues.FromString(LangDepend.None, DateTimeType.Encode(timeCreated)));
            }

            if (Strings.Compare(fieldName, "rank", Case.Insenzitive)) {
                return Field.GetNew(IdType.GetNew(), LangValues.FromString(LangDepend.None, rank.ToString()));
            }

            if (Strings.Compare(fieldName, "treeParent", Case.Insenzitive)) {
                // Both tree pseudo-fields read the TreeInfo the parent collection computes for
                // this id.
                return Field.GetNew(IdType.GetNew(), LangValues.FromString(LangDepend.None, treeInfo.parentId.ToString()));
            }

            if (Strings.Compare(fieldName, "treeLevel", Case.Insenzitive)) {
                return Field.GetNew(IdType.GetNew(), LangValues.FromString(LangDepend.None, treeInfo.level.ToString()));
            }

            {
                // Typed lookup: an empty type means the field is not configured, and collection
                // fields are refused because they have no value here. In both cases EmptyEval
                // returns Field.EmptyField instead of throwing.
                CmsFieldType cType = _varType[fieldName];
                if (cType.isEmptyType) {

                    if (nfMode == NotFoundMode.EmptyEval) return Field.EmptyField;
                    throw new CmsVariableNameException("Variable {0} dont contains field named {1}.", name, fieldName);
                }

                if (cType.isCollectionCoreType) {
                    if (nfMode == NotFoundMode.EmptyEval) return Field.EmptyField;
                    throw new CmsVariableNameException("IField {1} of variable {0} isnt field but collection.", name, fieldName);
                }

                // Compounded field types build their own field from the name and do not use
                // _values.
                if (cType is ICompoudedFieldType) {
                    return ((ICompoudedFieldType)cType).GetField(fieldName);
                }


                // A configured field that was never set reads as an empty string that is not
                // language-dependent, so callers always get a field object for a known name.
                LangValues lv = _values.ContainsKey(fieldName) ? _values[fieldName] : LangValues.FromString(LangDepend.None, "");

                return Field.GetNew(_varType[fieldName], lv);
            }
        }

        /// <summary>
        /// Returns variable field.
        /// </summary>
        /// <param name="fieldName">Name of field</param>
        /// <returns>Variable field</returns>
        /// <exception cref="CmsVariableNameException">If variable cannot find path to complex field.</exception>
        public IField GetFieldComplex(string fieldName) {

            // Looks the name up directly first, in EmptyEval mode, so an unknown plain name
            // returns the empty field instead of throwing.
            IField field = GetField(fieldName, NotFoundMode.EmptyEval);

            // A dotted name that did not resolve is joined to this variable's name and split again
            // into a variable path and a final field name. The variable is then resolved with Get,
            // which lets fields of variables reached through this one be read.
            if (field.Type.isEmptyType && fieldName.IndexOf(".") > -1) {

                string[] pathSplit = PathUtils.SplitVF(PathUtils.JoinVF(this.name, fieldName));
                field = Get(pathSplit[0]).GetField(pathSplit[1], NotFoundMode.EmptyEval);
            }

            return field;
        }

        /// <summary>
        /// Returns typed variable collection stored in variable field.
        /// Collection is initialized by reference from database or directly.
        /// </summary>
        /// <param name="lang">Language identification in which variables of collection are necessary.</param>
        /// <param name="fieldName">Name of collection field.</param>
        /// <returns>Collection variable field.</returns>
        /// <exception cref="CmsVariableNameException">If variable doesnt contain field or field isnt collection.</exception>
        public virtual Collection GetCollection(
                Language lang, string fieldName) {


            // Unknown names and non-collection fields throw before any loading is attempted.
            CmsFieldType fieldType = _varType[fieldName];
            if (fieldType.isEmptyType)
                throw new CmsVariableNameException("Variable {0} dont contains collection named {1}.", this.name, fieldName);
            if (!fieldType.isCollectionType)
                throw new CmsVariableNameException("Collection {1} of variable {0} isnt collection but field.", this.name, fieldName);


            // A reference collection is found by its type from this variable's field value. Any
            // other collection is loaded from the database at a path derived from this variable's
            // path and the field name.
            if (fieldType is ReferenceCollectionType) {
                ReferenceCollectionType colType = (ReferenceCollectionType)fieldType;
                Collection col = colType.GetTargetCollection(lang, this.GetField(fieldName), this);
                return col;
            }
            else {
                VarPath cVarPath = VarPath.ConvertToFieldPath(_path, fieldName);
                Collection col = null;
                col = Collection.GetFromDb((ICmsCollectionType)fieldType, cVarPath, lang, null, (int[])null);
                return col;
            }
        }

        /// <summary>
        /// Sets value of field of variable.
        /// If field is language dependent lang parameter should be specified.
        /// </summary>
        /// <param name="lang">Language of field</param>
        /// <param name="fieldName">Name of field</param>
        /// <param name="value">Content of set value</param>
        /// <exception cref="CmsArgumentException">Variable doesnt contains field, field isnt value or field lang dependent while wrong lang is set.</exception>
        public virtual void SetFieldValue(Language lang, string fieldName, string value) {

            CmsFieldType fieldType = _varType[fieldName];
            if (fieldType.isFieldType) {
                // Language-dependent fields need a language that LangUtils knows; Language.Empty
                // gets its own message so callers can tell a missing language from an unknown one.
                if (fieldType.langDepend != LangDepend.None && !LangUtils.isLangDefined(lang.name)) {
                    if (lang == Language.Empty) throw new CmsArgumentException("Lang must be specified to set value of langDepend field.");
                    else throw new CmsArgumentException("Language " + lang.name + " is not defined.");
                }
                LangValues lv;
                // Reusing the stored LangValues keeps the values of other languages. A new one is
                // created with the field's own language dependency so that SetValue applies the
                // right rule.
                if (_values.ContainsKey(fieldName)) lv = _values[fieldName];
                else lv = LangValues.FromString(fieldType.langDepend, "");

                lv.SetValue(lang, value);
                // Writing back under the field name stores a newly created LangValues and replaces
                // any earlier entry.
                _values[fieldName] = lv;
                return;
            }
            else if (fieldType.isEmptyType) {
                throw new CmsArgumentException("Variable *" + this.name + "* doesnt contain field *" + fieldName + "*.");
            }
            // Reached for configured fields that are neither values nor missing, such as
            // collections.
            throw new CmsArgumentException("Value of field *" + fieldName + "* of variable *" + this.name + "* cannot be set. (The field is not value type.)");
        }

        /// <summary>
        /// Unlike the public overload, this one takes whole LangValues, does no language checks and
        /// silently ignores names that are not value fields; CopyValuesFrom relies on that to skip
        /// mismatches.
        /// </summary>
        internal void SetFieldValue(string fieldName, LangValues lv) {
            CmsFieldType fieldType = _varType[fieldName];
            if (fieldType.isFieldType) {
                _values[fieldName] = new LangValues(lv);
            }
        }

        /// <summary>
        /// Called once the database has assigned an id. A non-root path is rebuilt as parent
        /// collection plus the new id, so name and sid then identify the stored item; a root path
        /// keeps its name.
        /// </summary>
        internal void Complete(int id) {
            this._id = id;
            if (!isRootVariable) {
                this._path = VarPath.ParseVariableName(PathUtils.JoinCI(varPath.parentCollection, id));
            }
        }

        /// <summary>
        /// Binding decides what idx, rank and treeInfo report; until this is called they fall back
        /// to -1, 0 and a default TreeInfo.
        /// </summary>
        internal void BindToCollection(Collection col) {
            this._parentCol = col;
        }


        // STORE PARENT COLLECTION
        protected Collection _parentCol;


        /// <summary>
        /// Copies both timestamps from a parsed record. GetInternal and GetFromDb call this before
        /// ParseValues.
        /// </summary>
        protected void ParseVariableTime(TimeCreatedChanged t) {
            this.timeCreated = t.timeCreated;
            this.timeChanged = t.timeChanged;
        }

        /// <summary>
        /// Wrapper whose only way in is the implicit conversion from XmlElement, so callers such as
        /// GetInternal can pass an XmlElement straight to ParseValues. A null element converts to a
        /// wrapper holding null, which ParseValues checks for.
        /// </summary>
        protected internal class XmlValuesElement {

            public XmlElement xEl { get; private set; }

            private XmlValuesElement(XmlElement x) {
                this.xEl = x;
            }

            public static implicit operator XmlValuesElement(XmlElement xmlValues) {
                return new XmlValuesElement(xmlValues);
            }
        }

        protected void ParseValues(XmlValuesElement xData) {

            // Accepts both a null wrapper and a wrapper around a null element, leaving values and
            // language untouched.
            if (xData == null || xData.xEl == null) return;
            if (xData.xEl.Attributes["lang"] != null) _lang = new Language(xData.xEl.Attributes["lang"].Value);
            else _lang = Language.Empty;

            // Only child elements named "Field" are read. The configured type of the named field
            // chooses the parser: images and the two file types use their own value parsers, other
            // value fields use the default parse, and any field matching none of these branches is
            // skipped.
            foreach (XmlNode rootNode in xData.xEl.ChildNodes) {
                if (rootNode is XmlElement) {
                    if (rootNode.Name.Equals("Field")) {
                        string fieldName = XmlUtils.Attribute(rootNode, "name");

                        CmsFieldType ftype = _varType[fieldName];
                        if (ftype.isImg) {
                            _values[fieldName] = LangValues.Parse(ftype.langDepend, rootNode, ImgDbUtils.ImgParser);
                        }
                        else if (ftype.typeName == CmsFieldTypeName.File || ftype.typeName == CmsFieldTypeName.FileColItem) {
                            _values[fieldName] = LangValues.Parse(ftype.langDepend, rootNode, FileDbUtils.FileParser);
                        }
                        else if (ftype.isFieldType) {
                            _values[fieldName] = LangValues.Parse(ftype.langDepend, rootNode);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Saves to database. Only for database variables - only root variables, collection items.
        /// </summary>
        /// <exception cref="Exception">If saving faults.</exception>
        public virtual void Save() {
            // Saves outside a transaction with parentId 0 and lets the stored times be updated.
            Save(Tran.Empty, 0, false);
        }

        /// <summary>
        /// Saves to database. Only for database variables - only root variables, collection items.
        /// </summary>
        /// <param name="parentId">New parent collection id.</param>
        /// <exception cref="Exception">If saving faults.</exception>
        public virtual void Save(int parentId) {
            Save(Tran.Empty, parentId, false);
        }

        /// <summary>
        /// The Resave overloads pass true so VarDbUtils keeps the existing created and changed
        /// times.
        /// </summary>
        internal void Resave() {
            Save(Tran.Empty, 0, true);
        }

        internal void Resave(ITran tran) {
            Save(tran, 0, true);
        }

        internal void Resave(int parentId) {
            Save(Tran.Empty, parentId, true);
        }

        /// <summary>
        /// Adds this variable as a root entry with a requested id and given timestamps, and does
        /// not look at whether it already has an id.
        /// </summary>
        internal void Import(int preferredId, TimeCreatedChanged t) {
            VarDbUtils.AddRootVariable(Tran.Empty, this, 0, preferredId, t);
        }

        /// <summary>
        /// Any id of 0 or less means the variable was never stored, so it is added as a root
        /// variable and parentId and preserveVarTimes are not used; otherwise the existing entry is
        /// updated.
        /// </summary>
        protected void Save(ITran tran, int parentId, bool preserveVarTimes) {
            if (this.id <= 0) {
                VarDbUtils.AddRootVariable(tran, this, 0, -1, null);
            }
            else {
                VarDbUtils.SaveVariable(tran, this, parentId, preserveVarTimes);
            }
        }

        /// <summary>
        /// Builds a standalone "VariableData" document with a lang attribute only for a non-empty
        /// language. The fields are then filled in by the ref overload and the whole document is
        /// returned as a string.
        /// </summary>
        internal string XmlCode() {
            XmlDocument xDoc = new XmlDocument();
            XmlElement root = xDoc.CreateElement("VariableData");
            if (this.lang != Language.Empty) {
                root.SetAttribute("lang", this.lang.name);
            }
            xDoc.AppendChild(root);
            XmlCode(ref root);
            return xDoc.OuterXml;
        }

        /// <summary>
        /// Merges the values into el rather than rebuilding it. For each value field of the type,
        /// the existing Field child with that name is updated, a new child is appended when there
        /// is none, and an existing child is removed when the value is absent or encodes to an
        /// empty string. Children for names not in the type are left as they are.
        /// </summary>
        internal void XmlCode(ref XmlElement el) {
            foreach (CmsFieldType fType in _varType) {
                if (!fType.isFieldType) continue;
                string content = null;
                // The XPath is built by inserting the field name into an attribute predicate.
                XmlElement fieldOfType = (XmlElement)el.SelectSingleNode(
                                        string.Format("Field[@name=\"{0}\"]", fType.fieldName)
                                        );
                if (_values.ContainsKey(fType.fieldName)) {
                    // The same coder choice as in ParseValues is used, so images and files go out
                    // through the coders that match their parsers.
                    if (fType.isImg) {
                        content = _values[fType.fieldName].xmlCode(fType, ImgDbUtils.ImgCoder);
                    }
                    else if (fType.typeName == CmsFieldTypeName.File || fType.typeName == CmsFieldTypeName.FileColItem) {
                        content = _values[fType.fieldName].xmlCode(fType, FileDbUtils.FileCoder);
                    }
                    else {
                        content = _values[fType.fieldName].xmlCode(fType);
                    }
                }
                if (content != null && content != "") {
                    if (fieldOfType == null) {
                        fieldOfType = el.OwnerDocument.CreateElement("Field");
                        fieldOfType.SetAttribute("name", fType.fieldName);
                        el.AppendChild(fieldOfType);
                    }
                    fieldOfType.SetAttribute("type", fType.typeName.ToString());
                    fieldOfType.InnerXml = content;
                }
                else {
                    if (fieldOfType != null) {
                        el.RemoveChild(fieldOfType);
                    }
                }
            }
        }

        /// <summary>
        /// Exports under the field's own configured name.
        /// </summary>
        internal void ExportField20(CmsFieldType fType, LangValues.LangValueCoder dlgCoder, XmlElement parentElement) {
            ExportField20(fType, dlgCoder, parentElement, fType.fieldName);
        }

        /// <summary>
        /// The value is read under fType.fieldName but the element is written under fieldName, so a
        /// field can be exported under another name. Unlike XmlCode, this always appends a new
        /// element and never replaces an existing one.
        /// </summary>
        internal void ExportField20(CmsFieldType fType, LangValues.LangValueCoder dlgCoder, XmlElement parentElement, string fieldName) {
            // is value set
            if (!this._values.ContainsKey(fType.fieldName)) return;

            // get xml code
            string content = _values[fType.fieldName].xmlCodeForExport20(fType, dlgCoder);

            // add content if needed
            if (content != null && content != "") {
                XmlElement fieldOfType = parentElement.OwnerDocument.CreateElement("Field");
                fieldOfType.SetAttribute("name", fieldName);
                fieldOfType.SetAttribute("type", fType.typeName.ToString());
                fieldOfType.InnerXml = content;
                parentElement.AppendChild(fieldOfType);
            }
        }

        /// <summary>
        /// Same as ExportField20 but for a single language.
        /// </summary>
        internal void LangExportField20(Language lang, CmsFieldType fType, LangValues.LangValueCoder dlgCoder, XmlElement parentElement) {
            LangExportField20(lang, fType, dlgCoder, parentElement, fType.fieldName);
        }

        /// <summary>
        /// The chosen language's value is wrapped as a non-language-dependent LangValues before
        /// encoding, so the output holds only that one value.
        /// </summary>
        internal void LangExportField20(Language lang, CmsFieldType fType, LangValues.LangValueCoder dlgCoder, XmlElement parentElement, string fieldName) {
            // is value set
            if (!this._values.ContainsKey(fType.fieldName)) return;

            // get xml code
            string content = LangValues.FromString(LangDepend.None, _values[fType.fieldName].GetValue(lang)).xmlCodeForExport20(fType, dlgCoder);

            // add content if needed
            if (content != null && content != "") {
                XmlElement fieldOfType = parentElement.OwnerDocument.CreateElement("Field");
                fieldOfType.SetAttribute("name", fieldName);
                fieldOfType.SetAttribute("type", fType.typeName.ToString());
                fieldOfType.InnerXml = content;
                parentElement.AppendChild(fieldOfType);
            }
        }

        /// <summary>
        /// Root variables cannot be deleted and throw; other variables are removed by parent
        /// collection name and id.
        /// </summary>
        public void Delete() {
            if (isRootVariable) throw new Exception("Root promennou nelze mazat.");
            VarDbUtils.DeleteVariable(this.parentColName, this.id);
        }

        /// <summary>
        /// Every other constructor except the copying one starts here; the id -1 marks the variable
        /// as unsaved until Complete or a database load sets it.
        /// </summary>
        protected Variable(Language lang, CmsVarType vType, VarPath vPath) {
            this._lang = lang;
            this._varType = vType;
            this._path = vPath;
            this._values = new Dictionary<string, LangValues>();
            this._id = -1;
        }

        internal Variable(CmsVarType vType, VarPath vPath)
            : this(Language.Empty, vType, vPath) {
        }

        /// <summary>
        /// Builds a fresh collection item. Every field with a non-empty DefaultValue is set in
        /// LangUtils.DefaultLang through the public setter, so the same field and language checks
        /// apply.
        /// </summary>
        internal Variable(Language lang, CmsVarType vType, VarPath vPath, Collection parentCol)
            : this(lang, vType, vPath) {
            _parentCol = parentCol;

            // create default values
            foreach (CmsFieldType field in _varType) {
                string val = field.DefaultValue;
                if (val != "") {
                    SetFieldValue(LangUtils.DefaultLang, field.fieldName, val);
                }
            }
        }

        /// <summary>
        /// Builds a variable from stored data: the id and collection are set first, then the
        /// timestamps and values are parsed.
        /// </summary>
        internal Variable(CmsVarType vType, VarPath vPath, XmlValuesElement xmlValues, Collection col, int id, TimeCreatedChanged t)
            : this(Language.Empty, vType, vPath) {

            this._parentCol = col;
            this._id = id;

            ParseVariableTime(t);
            ParseValues(xmlValues);
        }

        /// <summary>
        /// Rebinds an existing variable to another collection. The same _values dictionary instance
        /// is assigned, so value changes through either object are seen by both.
        /// </summary>
        internal Variable(Variable v, Collection parentCol) {
            this._varType = v._varType;
            this._path = v._path;
            this._parentCol = parentCol;
            this._id = v._id;
            this._values = v._values;
            this._lang = v._lang;
            this.timeCreated = v.timeCreated;
            this.timeChanged = v.timeChanged;
        }


        /// <summary>
        /// Returns existing non-empty variable from database.
        /// </summary>
        /// <param name="id">Variable id.</param>
        /// <returns>Database variable.</returns>
        /// <exception cref="CmsVariableNotFoundException">If variable doesnt exists in database.</exception>
        public static Variable GetById(int id) {
            // All GetById overloads go through GetInternal; the string forms first turn sid into
            // an int with VarIdUtils.DecodeInt.
            return GetInternal(id, NotFoundMode.Exception);
        }

        /// <summary>
        /// Returns existing non-empty variable from database.
        /// </summary>
        /// <param name="id">Variable id.</param>
        /// <param name="nfMode">The method behaviour when variable is not found.</param>
        /// <returns>Database variable.</returns>
        /// <exception cref="CmsVariableNotFoundException">If nfMode equals NotFoundMode.Exception and variable doesnt exists in database.</exception>
        public static Variable GetById(int id, NotFoundMode nfMode) {
            return GetInternal(id, nfMode);
        }

        /// <summary>
        /// Returns existing non-empty variable from database.
        /// </summary>
        /// <param name="sid">Decoded variable id.</param>
        /// <returns>Database variable.</returns>
        /// <exception cref="CmsVariableNotFoundException">If variable doesnt exists in database.</exception>
        public static Variable GetById(string sid) {
            int id = VarIdUtils.DecodeInt(sid);
            return GetInternal(id, NotFoundMode.Exception);
        }

        /// <summary>
        /// Returns existing non-empty variable from database.
        /// </summary>
        /// <param name="sid">Decoded variable id.</param>
        /// <param name="nfMode">The method behaviour when variable is not found.</param>
        /// <returns>Database variable.</returns>
        /// <exception cref="CmsVariableNotFoundException">If nfMode equals NotFoundMode.Exception and variable doesnt exists in database.</exception>
        public static Variable GetById(string sid, NotFoundMode nfMode) {
            int id = VarIdUtils.DecodeInt(sid);
            return GetInternal(id, nfMode);
        }

        /// <summary>
        /// Ids below 1 are rejected at once. Otherwise the cache is tried, then the variable
        /// document is searched for a Variable element whose id attribute equals the coded id. The
        /// stored name is parsed and typed; a CmsVariableNameException from GetType is swallowed,
        /// so an entry whose path no longer fits the configuration counts as not found. A found
        /// variable is parsed and cached.
        /// </summary>
        protected static Variable GetInternal(int id, NotFoundMode nfMode) {
            if (id < 1) {
                // With id 0 or -1, EmptyEval returns null instead of throwing.
                if (nfMode == NotFoundMode.EmptyEval) return null;
                throw new CmsVariableNotFoundException("Proměnná id = {0} neexistuje.", id);
            }

            Variable refv = DataCacheManager.GetVariable(id);
            if (refv != null) return refv;

            string sid = VarIdUtils.CodeInt(id);

            XmlDocument varDoc = VarDbUtils.GetVarXDoc();
            XmlElement varElementById = (XmlElement)varDoc.DocumentElement
                .SelectSingleNode(string.Format("/JellyPotData/Variables//Variable[@id=\"{0}\"]", sid));

            if (varElementById == null) {
                if (nfMode == NotFoundMode.EmptyEval) return null;
                throw new CmsVariableNotFoundException("Proměnná id = {0} neexistuje.", sid);
            }

            string varName = XmlUtils.Attribute(varElementById, "name");
            VarPath vPath2 = VarPath.ParseVariableName(varName);

            Language lang = Language.Get(XmlUtils.Attribute(varElementById, "lang"));

            CmsVarType vType = null;
            try {
                IVarType var = GetType(vPath2, varName);
                if (var is CmsVarType) vType = (CmsVarType)var;
            }
            catch (CmsVariableNameException) { }

            if (vType == null) {
                if (nfMode == NotFoundMode.EmptyEval) return null;
                throw new CmsVariableNotFoundException("Proměnná id = {0} nalezená v databázi odkazuje na již neexistující cestu *{1}*.",
                                                        sid, varName);
            }

            // Built without a parent collection, so idx, rank and treeInfo report their unbound
            // values until the variable is bound.
            Variable aVar = new Variable(lang, vType, vPath2);
            aVar._id = id;
            aVar.ParseVariableTime(TimeCreatedChanged.Parse(varElementById));
            aVar.ParseValues(varElementById);

            DataCacheManager.SaveVariable(aVar);

            return aVar;
        }


        /// <summary>
        /// Resolves a name in a loop. A ReferencedVarType rewrites name and starts over,
        /// compounded, system and collection-property types return their own variable at once, and
        /// a concrete CmsVarType is filled first from vPath.Absolutize and otherwise from
        /// GetFromDb.
        /// </summary>
        public static Variable Get(string name) {
            Variable var = null;
            while (var == null) {
                VarPath vPath = VarPath.ParseVariableName(name);

                // type resolve
                CmsVarType vType = null;
                IVarType var2 = GetType(vPath, name);

                if (var2 is CmsVarType) vType = (CmsVarType)var2;
                else if (var2 is CompoundedVarType) {
                    CompoundedVarType comvType = (CompoundedVarType)var2;
                    // A compounded variable is built by the field type from the base variable and
                    // its field value.
                    Variable basev = Get(comvType.varName);
                    IField basef = basev.GetField(comvType.fieldName);
                    return var = ((ICompoundedType)basev.varType[comvType.fieldName]).GetCompoundedVariable(basev, basef);
                }
                else if (var2 is ReferencedVarType) {
                    name = ((ReferencedVarType)var2).varName;
                    continue;
                }
                else if (var2 is SysVarType) {
                    SysVarType sysVarVarType = (SysVarType)var2;
                    return var = SysVarFieldType.Get(sysVarVarType);
                }
                else if (var2 is ColPropertiesVarType) {
                    return var = ColPropertyFieldType.GetInnerVar((ColPropertiesVarType)var2); 
                }
                else throw new WrongImplementationException("Ex 362");

                {
                    // When Absolutize yields a variable, it is returned without any database
                    // lookup.
                    Variable retv = vPath.Absolutize();
                    if (retv != null) return retv;
                }

                if (var == null) var = GetFromDb(vType, vPath);
                if (var == null) continue;

                return var;
            }
            return var;
        }

        // throws exception if type is not defined in CMS
        internal static IVarType GetType(VarPath vPath, string errName) {
            if (vPath == null) {
                throw new CmsVariableNameException("Proměnná ** není v konfigurační souboru definována (požadovaná proměnná: **).");
            }

            // An empty collection path yields null instead of a type.
            if (vPath.Count == 0 && vPath.isCollectionPath) {
                return null;
            }

            CmsVarType vType = null;
            IRootElement rootType = SiteConfigCacheObject.GetRootObject(vPath[0].fieldName);
            if (vPath.isCollectionPath) {
                if (rootType is RootCollectionElement) {
                    vType = rootType.type;
                }
                else if (rootType is RootFileCollectionElement) {
                    // A file collection on its own resolves to its own type; with a further
                    // segment it becomes a compounded variable of the first two segments.
                    if (vPath.Count == 1) {
                        return rootType.type;
                    }
                    return new CompoundedVarType(vPath[0].fullName, vPath[1].fullName);
                }
                else if (rootType is RootSpammerElement) {
                    vType = rootType.type;
                }
                else {
                    throw new CmsVariableNameException("Kolekce *{0}* není v konfigurační souboru definována (požadovaná proměnná: *{1}*).",
                                                        vPath[0].fieldName, errName);
                }
            }
            else {

                if (rootType is RootVarElement) {
                    vType = rootType.type;
                }
                else if (rootType is RootCollectionElement && vPath.Count == 1) {
                    return new ColPropertiesVarType(vPath[0].fieldName); 
                }
                else if (Strings.Compare(vPath[0].fieldName, "jelly", Case.Senzitive)) {
                    if (vPath.Count > 1) {
                        throw new CmsVariableNameException("Proměnná *{0}* není v konfiguračním souboru definována.", errName);
                    }
                    return new SysVarType(SysVarName.Jelly);
                }
                else {
                    throw new CmsVariableNameException("Proměnná *{0}* není v konfigurační souboru definována (požadovaná proměnná: *{1}*).",
                                                        vPath[0].fullName, errName);
                }
            }

            // The field type is looked up before the name checks, so reference and collection
            // fields are handled first. The navigation names this, parent, treeParent, prev and
            // next are only reached when the segment is neither.
            for (int i = 1; i < vPath.Count; i++) {
                CmsFieldType t = vType[vPath[i].fieldName];

                // Resolves the variable up to the previous segment, reads the reference field and
                // gets its target. The remaining segments are appended to the target's name, so
                // Get continues from the target variable.
                if (t is ReferenceType) {
                    string unTil = vPath.nameUntil(i - 1);
                    string from = vPath.nameFrom(i + 1);

                    // fill relation
                    Variable baseV = Variable.Get(unTil);
                    IField basef = baseV.GetField(vPath[i].fullName);
                    Variable targetV = ((ReferenceType)t).GetTargetVariable(basef, baseV);

                    from = PathUtils.JoinVF(targetV.name, from);
                    return new ReferencedVarType(from);
                }
                else if (t is ReferenceCollectionType) {
                    string unTil = vPath.nameUntil(i - 1);
                    string from = vPath.nameFrom(i + 1);
                    PathPart p = vPath[i];

                    Variable baseV = Variable.Get(unTil);
                    Collection targetCol = baseV.GetCollection(Language.Empty, p.fieldName);

                    Variable targetV = null;
                    if (p.idxType == PathPart.IdxType.Index) {
                        if (0 <= p.id && p.id < targetCol.Count) targetV = targetCol.GetByIndex(p.id);
                    }
                    else if (p.idxType == PathPart.IdxType.ID) {
                        targetV = targetCol.GetById(p.id);
                    }

                    if (targetV == null) {
                        targetV = targetCol.GetEmptyVariable(Language.Empty);
                    }

                    from = PathUtils.JoinVF(targetV.name, from);
                    return new ReferencedVarType(from);
                }
                else if (t.isCollectionType) {

                    // A collection segment without an index is valid only as the last segment,
                    // where it addresses the collection's properties.
                    if (vPath[i].idxType == PathPart.IdxType.NotSpecified) {
                        if (i == vPath.Count - 1) {
                            string name = vPath.nameColUntil(i);
                            return new ColPropertiesVarType(name);
                        }
                        else {
                            throw new CmsVariableNameException("U proměnné *{0}* chybí index (požadovaná proměnná: *{1}*).",
                                                        vPath.nameUntil(i), errName);
                        }
                    }

                    // An id of -1 marks an index or sid that could not be parsed.
                    if (vPath[i].id == -1) {
                        throw new CmsVariableNameException("U proměnné *{0}* je uveden nesmyslný index či nesmyslné sid (požadovaná proměnná: *{1}*).",
                                                            vPath.nameUntil(i), errName);
                    }

                    // Later segments are resolved against the collection's item type.
                    ICmsCollectionType cType = (ICmsCollectionType)t;
                    vType = cType.itemType;


                }
                else if (Strings.Compare(vPath[i].fieldName, "this", Case.Senzitive)) {

                    // "this" is dropped: the parts before and after it are joined again.
                    string unTil = vPath.nameUntil(i - 1);
                    string from = vPath.nameFrom(i + 1);
                    return new ReferencedVarType(PathUtils.JoinVF(unTil, from));
                }
                else if (Strings.Compare(vPath[i].fieldName, "parent", Case.Senzitive)) {

                    // "parent" drops itself and the segment before it, keeping segments up to i-2
                    // and everything after it.
                    string unTil = vPath.nameUntil(i - 2);
                    string from = vPath.nameFrom(i + 1);
                    return new ReferencedVarType(PathUtils.JoinVF(unTil, from));
                }
                else if (Strings.Compare(vPath[i].fieldName, "treeParent", Case.Senzitive)) {

                    // Finds the tree parent of the variable up to the previous segment.
                    Variable vv = Get(vPath.nameUntil(i - 1));
                    if (vv != null) {
                        vv = VarUtils.GetTreeParent(vv);
                    }

                    // With no tree parent, the path points at item id 0 of the same collection,
                    // which GetFromDb answers with an empty variable because the variable id is
                    // not positive.
                    if (vv == null) {
                        int col = 0;
                        string tag = PathUtils.JoinCI(vPath.nameColUntil(i - 1), col);
                        string from = vPath.nameFrom(i + 1);
                        return new ReferencedVarType(PathUtils.JoinVF(tag, from));
                    }

                    string unTil = vv.name;
                    string from2 = vPath.nameFrom(i + 1);
                    return new ReferencedVarType(PathUtils.JoinVF(unTil, from2));
                }
                else if (Strings.Compare(vPath[i].fieldName, "prev", Case.Senzitive)) {

                    // prev and next ask the collection for the neighbour of the id given in the
                    // previous segment and rebuild the path with that id.
                    Collection col = Collection.Get(Language.Empty, vPath.nameColUntil(i - 1));
                    int prevId = col.GetPrevVar(vPath[i - 1].id);
                    string tag = PathUtils.JoinCI(vPath.nameColUntil(i - 1), prevId);
                    string from = vPath.nameFrom(i + 1);
                    return new ReferencedVarType(PathUtils.JoinVF(tag, from));
                }
                else if (Strings.Compare(vPath[i].fieldName, "next", Case.Senzitive)) {

                    Collection col = Collection.Get(Language.Empty, vPath.nameColUntil(i - 1));
                    int nextId = col.GetNextVar(vPath[i - 1].id);
                    string tag = PathUtils.JoinCI(vPath.nameColUntil(i - 1), nextId);
                    string from = vPath.nameFrom(i + 1);
                    return new ReferencedVarType(PathUtils.JoinVF(tag, from));
                }
                else if (t is ICompoundedType && i == vPath.Count - 1) {

                    return new CompoundedVarType(vPath.nameUntil(i - 1), vPath[i].fullName);
                }

                else {
                    throw new CmsVariableNameException("Proměnná *{0}* nemá požadovnou kolekci *{1}* (požadovaná proměnná: *{2}*)",
                                                        vPath.nameUntil(i - 1), vPath[i].fieldName, errName);
                }
            }

            // Reached only when every segment descended through indexed collections, so this is
            // the type of the last item addressed.
            return vType;
        }

        /// <summary>
        /// Returns empty variable by name or references in name.
        /// </summary>
        /// <exception cref="CmsVariableNameException">Variable name isnt coresponding to website config</exception>
        /// <exception cref="System.ArgumentNullException">name is null</exception>
        internal static Variable GetEmptyDefault(string name) {
            // A null name throws ArgumentNullException and an empty name throws
            // CmsVariableNameException.
            if (name == null) {
                throw new ArgumentNullException("name");
            }

            if (name.Equals("")) {
                throw new CmsVariableNameException();
            }

            VarPath vPath = VarPath.ParseVariableName(name);

            // allFilled is true when the first segment is not a configured Var, and it is passed
            // to CopyAsEmptyVarPath to build the path of an empty variable.
            XmlElement fRouteEl = (XmlElement)SiteConfig.Current.GetNode("/Vars//Var[@name=\"{0}\"]", vPath[0].fieldName);
            bool allFilled = fRouteEl == null;

            vPath = VarPath.CopyAsEmptyVarPath(vPath, allFilled);

            // Only a concrete CmsVarType can become an empty variable; every redirect type throws.
            IVarType iVType = Variable.GetType(vPath, name);
            if (!(iVType is CmsVarType)) {
                throw new CmsVariableNameException();
            }

            CmsVarType vType = (CmsVarType)iVType;

            Variable v = new Variable(Language.Empty, vType, vPath);
            return v;
        }

        /// <summary>
        /// Always returns a variable and falls back to an empty one of the requested type and path.
        /// A non-root path with no positive id never reaches the database.
        /// </summary>
        internal static Variable GetFromDb(CmsVarType vType, VarPath vPath) {
            Variable emptyv = new Variable(Language.Empty, vType, vPath);
            if (!vPath.isRoot && vPath.variableId <= 0) return emptyv;

            if (!vPath.isRoot) {
                
                // The id alone is not trusted: the loaded variable must have the same type name
                // and full path as requested, otherwise the empty variable is returned.
                Variable v = GetInternal(vPath.variableId, NotFoundMode.EmptyEval);
                if (v == null || v.varType.name != vType.name || v.varPath.fullVarName != vPath.fullVarName) v = null;

                return v ?? emptyv;
            }
            else {
                // Root variables are cached by name, so a hit skips the XML search.
                Variable retv = DataCacheManager.GetRootVariable(vPath.fullVarName);
                if (retv != null) {
                    return retv;
                }
            }

            XmlDocument globDoc = VarDbUtils.GetVarXDoc();
            if (globDoc == null) {
                return emptyv;
            }

            // Root variables are found by name anywhere under Variables, and the empty variable is
            // filled in place so its type and path stay as requested.
            XmlElement varElementByName = (XmlElement)globDoc.DocumentElement.SelectSingleNode(
                    string.Format("/JellyPotData/Variables//Variable[@name=\"{0}\"]", emptyv.name)
                );

            if (varElementByName == null) {
                return emptyv;
            }

            emptyv._id = VarIdUtils.DecodeInt(XmlUtils.Attribute(varElementByName, "id"));
            emptyv._lang = Language.Get(XmlUtils.Attribute(varElementByName, "lang"));

            emptyv.ParseVariableTime(TimeCreatedChanged.Parse(varElementByName));
            emptyv.ParseValues(varElementByName);

            // Only variables actually found in the document reach the root cache; empty fallbacks
            // are not cached.
            DataCacheManager.SaveRootVariable(emptyv);

            return emptyv;
        }

        /// <summary>
        /// Splits a full name into a variable path and a field name, resolves the variable with Get
        /// and reads the field with the throwing GetField.
        /// </summary>
        public static IField GetVarField(string name) {
            string[] pathSplit = PathUtils.SplitVF(name);
            Variable v = Get(pathSplit[0]);
            return v.GetField(pathSplit[1]);
        }

        /// <summary>
        /// The last entry is passed through ToLower, so the stored name is "orderfield".
        /// </summary>
        internal static string[] unallowedFieldNames = new string[] {"jelly", "jellycolproperties", "id", "sid", "idx", "itr", "varName", "prev", "next", "this", "none", "asc",
                    "desc", "count", "parent", "parentid", "treeparent", "treeparentid",
                    "treeprev", "treenext", "treechilds", "rank", "arg", "currlang", "orderField".ToLower()};
        internal static string[] relativeFieldNames = new string[] { "prev", "next", "this", "none", "parent", "treeparent", "treeprev", "treenext", "treechilds"};
        /// <summary>
        /// Each of these names is answered by GetField before typed fields are looked up.
        /// </summary>
        internal static string[] internalFieldNames = new string[] { "id", "sid", "idx", "itr", "varName", "rank", "treeLevel", "timeCreated", "timeChanged" };
    }
}
