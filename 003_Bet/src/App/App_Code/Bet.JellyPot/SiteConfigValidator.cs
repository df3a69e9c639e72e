/*
 * Validates the site configuration XML (SiteConfig.Current) and collects error messages in the
 * inherited errs collection, plus "outer" problems through AddOuterErr. Verify runs the structural
 * checks first: type and field names and their attributes, variables under Vars, user group sets,
 * languages and formats. When any of these recorded an error it stops; otherwise it runs
 * Main_Softs, whose checks resolve collections, variables and types through CMS runtime objects
 * (Variable, Collection, CmsVarType). Main_Softs also stops after its reference-source check if
 * errs is not empty. VerifyAgainstAddInsConfig is a separate entry point that checks only the
 * TinyMCE settings of TinyText fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using GalviRen;
using Bet.JellyPot;
using System.Text.RegularExpressions;
using System.Globalization;
using System.IO;
using Bet.JellyPot.CmsFieldTypes;
using Bet.JellyPot.ImgResizing;

namespace Bet.JellyPot
{
    /// <summary>
    /// Provadi verifikaci site.config
    /// </summary>
    internal class SiteConfigValidator : AConfigValidator
    {
        /// <summary>
        /// Runs the checks that resolve configured paths into live CMS objects, so it expects the
        /// structure checks in Verify to have passed. Reference sources are checked first because
        /// MainS_RefColDefaultOrder later passes a reference's source path to Collection.Get and
        /// reads itemType from the result without checking it.
        /// </summary>
        protected void Main_Softs()
        {
            // poradi by melo byt zachovano

            MainS_ReferencesSource();
            // errs holds nothing on entry from Verify, so this return fires when a reference
            // points at a missing collection or method. The remaining steps would otherwise
            // resolve paths that are already known to be broken.
            if (errs.Count > 0) return;
            
            // The remaining three steps only add messages, so their relative order affects only
            // the order of the messages.
            MainS_Collections();
            MainS_RefColDefaultOrder();
            MainS_RefItemFormats();
            MainS_UrlSlugs();
        }

        /// <summary>
        /// Builds, for every collection, the item paths against which the fields named in its
        /// itemFormat are resolved, and checks its defaultOrder. A collection under Vars yields one
        /// path of the form "name(0)". A collection inside a type yields one path per entry of
        /// CmsVarType.GetAllPosiblePaths for the owning type, each with ".name(0)" appended. For a
        /// type reachable at P with collection "tags", that gives "P.tags(0)".
        /// </summary>
        protected void MainS_Collections()
        {
            // The "//" axis also picks up collections nested at any depth below Vars, for example
            // inside Group elements.
            foreach (XmlElement el in SiteConfig.Current.GetNodes("/Vars//Collection"))
            {
                string colName = XmlUtils.Attribute(el, "name");
                // The "(0)" suffix becomes part of the path passed to Variable.Get in
                // VerifyItemFormatValue, together with each field named in itemFormat.
                string[] allPath = new string[] { String.Format("{0}(0)", XmlUtils.Attribute(el, "name")) };

                VerifyOrderAttribute(el, colName);
                VerifyItemFormatValue(el, allPath, colName);
            }

            foreach (XmlElement el in SiteConfig.Current.GetNodes("/Types/Type/Collection"))
            {
                // colName has the form "Type.collection" and only labels error messages.
                string colName = String.Format("{0}.{1}",XmlUtils.Attribute(el.ParentNode, "name"), XmlUtils.Attribute(el, "name"));
                // The array returned here is rewritten in place by the following loop, so each
                // entry ends up being the collection's item path under one possible location of
                // the type.
                string[] allPath = CmsVarType.GetAllPosiblePaths(XmlUtils.Attribute(el.ParentNode, "name"));

                for (int i = 0; i < allPath.Length; i++)
                    allPath[i] = String.Format("{0}.{1}(0)", allPath[i], XmlUtils.Attribute(el, "name"));

                VerifyOrderAttribute(el, colName);
                VerifyItemFormatValue(el, allPath, colName);
            }
        }

        /// <summary>
        /// Runs the itemFormat check for every Reference and ReferenceCollection, using the
        /// collection the reference draws from. sourceCol is used when present, otherwise
        /// targetCol. A path starting with a dot is relative to the owning type and is joined onto
        /// every possible path of that type. Any other path is taken as absolute.
        /// </summary>
        protected void MainS_RefItemFormats()
        {
            // Both element kinds go into one list so that a single loop handles them in the same
            // way.
            List<XmlNode> refEls = new List<XmlNode>();
            foreach (XmlNode refEl in SiteConfig.Current.GetNodes("/Types/Type/Reference"))
                refEls.Add(refEl);
            foreach (XmlNode refEl in SiteConfig.Current.GetNodes("/Types/Type/ReferenceCollection"))
                refEls.Add(refEl);

            foreach (XmlNode refEl in refEls)
            {
                string colNameRel = XmlUtils.Attribute(refEl, "sourceCol");
                if (colNameRel == "")
                    colNameRel = XmlUtils.Attribute(refEl, "targetCol");

                string typeName = XmlUtils.Attribute(refEl.ParentNode, "name");
                string[] allPath;

                // colNameRel already starts with the dot, so none is inserted. For example,
                // ".tags" under possible path P becomes "P.tags(0)". An absolute "news" becomes
                // "news(0)".
                if (colNameRel.StartsWith("."))
                {
                    allPath = CmsVarType.GetAllPosiblePaths(typeName);
                    for (int i = 0; i < allPath.Length; i++)
                        allPath[i] = String.Format("{0}{1}(0)", allPath[i], colNameRel);
                }
                else
                    allPath = new string[] { String.Format("{0}(0)", colNameRel) };

                // refName has the form "Type.reference" and only labels messages.
                string refName = String.Format("{0}.{1}", XmlUtils.Attribute(refEl.ParentNode, "name"), XmlUtils.Attribute(refEl, "name"));
                VerifyItemFormatValue(refEl, allPath, refName);
            }
        }

        /// <summary>
        /// Checks that each field placeholder in the element's itemFormat resolves against every
        /// path in allPath, and that an img format starts with an image field of the item type. An
        /// empty attribute means there is nothing to check. A placeholder starting with a dot gets
        /// one error and ends the placeholder scan. The first path on which a placeholder fails
        /// gets one error, and that placeholder's remaining paths are skipped.
        /// </summary>
        protected void VerifyItemFormatValue(XmlNode n, string[] allPath, string colName)
        {
            string value = XmlUtils.Attribute(n, "itemFormat");
            if (value == "")
                return;
        
            // A value without braces is treated as a single placeholder, so "title" is checked as
            // "{title}".
            if (value.IndexOf("{") == -1)
                value = "{" + value + "}";

            // VarUtils.reItemFormat captures each placeholder's field path in its "pole" group.
            // Literal text between placeholders is not inspected here.
            foreach (Match m in VarUtils.reItemFormat.Matches(value))
            {
                string path = m.Groups["pole"].Value;

                if (path.StartsWith("."))
                {
                    errs.Add("Název pole *{0}* uvedeného v atributu itemType v *{1}* nesmí začínat tečkou.", path, colName);
                    // break leaves the loop over all matches, so placeholders after a dotted one
                    // are not checked at all.
                    break;
                }

                // From the code below, parts[0] is appended to the item path to reach the variable
                // that owns the field. parts[1], after losing its leading dot, names the field on
                // that variable.
                string[] parts = PathUtils.SplitVF("." + path);
                // exists is set before the path loop and changes only where a variable resolves. A
                // path whose variable does not resolve therefore keeps the result of the previous
                // path, or false on the first path.
                bool exists = false;

                foreach (string pathPer in allPath)
                {
                    Variable varParent = null;
                    // A CmsVariableNameException leaves varParent null, which counts as "not
                    // found" when this is the first path.
                    try { varParent = Variable.Get(String.Format("{0}{1}", pathPer, parts[0])); }
                    catch (CmsVariableNameException) { }
                    if (varParent != null)
                    {
                        string shortName = Strings.RemovePrefix(parts[1], ".", Case.Senzitive);
                        // NotFoundMode.ReturnNull is requested for the lookup, and the field
                        // counts as existing when its type is not the empty type.
                        IField col = varParent.GetField(shortName, NotFoundMode.ReturnNull);
                        exists = !col.Type.isEmptyType;
                    }

                    if (!exists)
                    {
                        errs.Add("Pole *{0}* uvedené v atributu itemFormat v *{1}* neexistuje.", path, colName);
                        break;
                    }
                }
            }

            // validace itemFormat a itemFormatType

            string itemFormatType = XmlUtils.Attribute(n, "itemFormatType");
            // For the img format type, the first "|"-separated part must name an Img or SimpleImg
            // field of the type given in itemType. For "{photo}|{title}", the braces are trimmed
            // from "{photo}" and /Types/Type[@name=itemType]/Img[@name="photo"] is looked up, then
            // the SimpleImg variant. value may have been wrapped in braces above, and Trim removes
            // them again here.
            if (itemFormatType == "img")
            {
                string[] parts = Strings.SplitAndTrim(value, "|");
                parts[0] = parts[0].Trim(new char[] { '{', '}' });
                if (SiteConfig.Current.GetNode(String.Format(
                    "/Types/Type[@name=\"{0}\"]/Img[@name=\"{1}\"]",
                    XmlUtils.Attribute(n, "itemType"), parts[0])) == null
                    && SiteConfig.Current.GetNode(String.Format(
                    "/Types/Type[@name=\"{0}\"]/SimpleImg[@name=\"{1}\"]",
                    XmlUtils.Attribute(n, "itemType"), parts[0])) == null)
                {
                    errs.Add(String.Format("První pole *{0}* v atributu itemFormat v kolekci *{1}* musí odkazovat na Img nebo SimpleImg tohoto typu - itemFormatType je nastaven na img.", parts[0], colName));
                }
            }

        }

        /// <summary>
        /// Checks the defaultOrder of each ReferenceCollection against the item type of its source.
        /// An empty value and the exact value "custom" are skipped. With a source collection path,
        /// the item type comes from the collection that Collection.Get returns for Language.Empty.
        /// With a sourceMethod, the type named in sourceVarType is used.
        /// </summary>
        protected void MainS_RefColDefaultOrder()
        {
            foreach (XmlNode refEl in SiteConfig.Current.GetNodes("/Types/Type/ReferenceCollection"))
            {
                string defaultOrder = XmlUtils.Attribute(refEl, "defaultOrder");
                // The comparison with "custom" is case-sensitive, so other spellings go through
                // the full order check below.
                if ((defaultOrder == "") || (Strings.Compare(defaultOrder, "custom", Case.Senzitive)))
                    continue;

                string colNameRel = XmlUtils.Attribute(refEl, "sourceCol");            
                if (colNameRel == "")
                    colNameRel = XmlUtils.Attribute(refEl, "targetCol");

                string refType = XmlUtils.Attribute(refEl, "sourceMethod");
                string typeName = XmlUtils.Attribute(refEl.ParentNode, "name");

                string refName = String.Format("{0}.{1}", XmlUtils.Attribute(refEl.ParentNode, "name"), XmlUtils.Attribute(refEl, "name"));

                if (colNameRel != "")
                {
                    string[] allPath;

                    if (colNameRel.StartsWith(".")) // relativni cesta
                    {
                        allPath = CmsVarType.GetAllPosiblePaths(typeName);
                        for (int i = 0; i < allPath.Length; i++)
                            allPath[i] = String.Format("{0}{1}", allPath[i], colNameRel);
                    }
                    else // absolutni cesta
                        allPath = new string[] { colNameRel };

                    // use only first
                    if (allPath.Length > 0) 
                    {
                        // Only the first possible path is resolved. The item type of that one
                        // collection decides which fields may appear in the order.
                        Collection col = Collection.Get(Language.Empty, allPath[0]);
                        VerifyOrderAttribute(defaultOrder, col.itemType.name, refName);
                    }
                    
                }

                // jde o zpetnou referenci, atribut contains urcuje jakeho typu warianty ma referenceCollection obsahovat
                if (refType != "") 
                    VerifyOrderAttribute(defaultOrder, XmlUtils.Attribute(refEl, "sourceVarType"), refName);
            }
        }


        /// <summary>
        /// Element overload used for collections: takes defaultOrder and itemType from the element
        /// and does nothing when defaultOrder is empty. The bool result of the string overload is
        /// discarded.
        /// </summary>
        protected void VerifyOrderAttribute(XmlElement x, string colName)
        {
            string defOrder = XmlUtils.Attribute(x, "defaultOrder");
            if (defOrder == "")
                return;

            string typeName = XmlUtils.Attribute(x, "itemType");

            VerifyOrderAttribute(defOrder, typeName, colName);
        }

        /// <summary>
        /// Parses defaultOrder into an Order and checks each field against the type. "custom" and
        /// "tree" mark user ordering, and "orderField" is accepted without lookup. Any other field
        /// must be a child element of the type with that name and be sortable according to
        /// CmsVarType. User ordering must be the only field, and tree may not be descending.
        /// Returns false on any error; VerifyCollection uses this result to decide whether to build
        /// the Order at all.
        /// </summary>
        protected bool VerifyOrderAttribute(string defaultOrder, String typeName, string colName)
        {
            bool ok = true;

            Order order = ""; // smazat warning
            try
            {
                // The string-to-Order conversion happens in this assignment, and a syntax error
                // surfaces as the ArgumentException caught below. The check then stops with false,
                // because no field list exists to inspect.
                order = defaultOrder;
            }
            catch (ArgumentException)
            {
                errs.Add("Výchozí třídění (atribut defaultOrder) elementu *{0}* není syntakticky správně zadáno.", colName);
                return false;
            }


            bool customOrder = false;

            foreach (OrderField of in order)
            {
                // Field names are compared case-sensitively here, so only the lower-case keywords
                // get the special meaning.
                if (of.fieldName == "custom")
                    customOrder = true;

                else if (of.fieldName == "tree")
                {
                    // stromové třídění
                    customOrder = true;
                }

                else if (of.fieldName != "orderField")
                {
                    // The "*" step matches a child element of any kind with that name attribute,
                    // so Text, Img or Reference fields all count as existing.
                    XmlNode n = SiteConfig.Current.GetNode("/Types/Type[@name=\"{0}\"]/*[@name=\"{1}\"]", typeName, of.fieldName);
                    if (n == null)
                    {
                        errs.Add("Výchozí třídění (atribut defaultOrder) elementu *{0}* odkazuje na neexistující pole *{1}*.", colName, of.fieldName);
                        ok = false;
                    }
                    else
                    {
                        CmsVarType vt = CmsVarType.Get(typeName);
                        // Existence is confirmed by the XPath above before this indexer is used,
                        // so the indexer is not asked for a field missing from the type
                        // definition.
                        if (!vt[of.fieldName].isSortable)
                        {
                            errs.Add("Výchozí třídění (atribut defaultOrder) elementu *{0}* odkazuje na pole *{1}*, podle kterého nelze třídit.", colName, of.fieldName);
                            ok = false;
                        }
                    }
                }


            }

            // An order made of custom plus one other field has Count 2 and gets the combination
            // error. A descending tree gets the direction error. Both can be reported for the same
            // value.
            if (customOrder) // stromove razeni nebo uzivatelske razeni
            {
                if (order.Count > 1)
                {
                    errs.Add("Výchozí třídění (atribut defaultOrder) elementu *{0}*: uživatelské třídění (*custom* nebo *tree*) nelze kombinovat s jiným polem.", colName);
                    ok = false;
                }

                // Only the first field is inspected for direction. A tree in a later position is
                // already covered by the Count error above.
                if (Strings.Compare(order[0].fieldName, "tree"))
                {
                    if (order[0].direction == OrderDirection.Desc)
                    {
                        errs.Add("Výchozí třídění (atribut defaultOrder) elementu *{0}*: uživatelské stromové třídění (*tree*) nelze definovat sestupně (s pořadím *desc*).", colName);
                        ok = false;
                    }
                }
            }

            return ok;
        }


        /// <summary>
        /// Checks that every Reference and ReferenceCollection points at an existing source. With
        /// sourceCol or targetCol, AReferenceType.VerifyCollectionExists returns null or messages
        /// to add. With sourceMethod only, VerifyCollectionSourceExists returns an inner message,
        /// added to errs, and an outer one, sent through AddOuterErr. A reference with neither
        /// attribute is skipped here, because VerifyReference has already reported it.
        /// </summary>
        protected void MainS_ReferencesSource()
        {
            List<XmlNode> refEls = new List<XmlNode>();
            foreach (XmlNode refEl in SiteConfig.Current.GetNodes("/Types/Type/Reference"))
                refEls.Add(refEl);
            foreach (XmlNode refEl in SiteConfig.Current.GetNodes("/Types/Type/ReferenceCollection"))
                refEls.Add(refEl);

            foreach (XmlNode refEl in refEls)
            {
                if (refEl.NodeType != XmlNodeType.Element)
                   continue;

                // The element name, "Reference" or "ReferenceCollection", is passed on so the
                // helper can tell the two kinds apart.
                string typeRefName = refEl.Name;

                string colNameRel = XmlUtils.Attribute(refEl, "sourceCol");
                if (colNameRel == "")
                    colNameRel = XmlUtils.Attribute(refEl, "targetCol");

                string refType = XmlUtils.Attribute(refEl, "sourceMethod");
                string refMethodType = XmlUtils.Attribute(refEl, "sourceVarType");

                string typeName = XmlUtils.Attribute(refEl.ParentNode, "name");
                string refName = XmlUtils.Attribute(refEl, "name");

                string szErr = null;
                string szErr_ = null;

                // Unlike MainS_RefItemFormats, the raw relative or absolute path is handed to the
                // helper, which does its own resolution.
                if (colNameRel != "")
                {
                    string[] arr_szErr;
                    arr_szErr = AReferenceType.VerifyCollectionExists(typeRefName, typeName, refName, colNameRel);
                    if (arr_szErr != null)
                        errs.Add(arr_szErr);
                }

                else if (refType != "")
                {
                    AReferenceType.VerifyCollectionSourceExists(typeRefName, typeName, refName, refType, refMethodType, out szErr, out szErr_);

                    if (szErr != null) // pouze pokud je nastavena  inner chyba => existuje metoda, ale vraci nakej druh chyby
                        errs.Add(szErr);

                    if (szErr_ != null)
                        AddOuterErr(szErr_);

                }
                
            }
        }



        /// <summary>
        /// Checks the urlSlug pattern of every type whose value is neither "" nor "none". Each
        /// field placeholder matched by UrlRewriteUtils.rePatternField must not start with a dot
        /// and must resolve on every possible path of the type. Each placeholder is cut out of
        /// value, so only literal text remains for the disallowed-character check. For "{title}-x",
        /// "{title}" is checked as a field and "-x" as literal text.
        /// </summary>
        protected void MainS_UrlSlugs()
        {
            foreach (XmlNode type in SiteConfig.Current.GetNodes("/Types/Type"))
            {
                string urlSlug = XmlUtils.Attribute(type, "urlSlug");
                if ((urlSlug == "none") || (urlSlug == ""))
                    continue;

                string value = urlSlug;
                // As in VerifyItemFormatValue, a bare field name such as "title" is treated as
                // "{title}".
                if (value.IndexOf("{") == -1)
                    value = "{" + value + "}";
                string[] allPath = CmsVarType.GetAllPosiblePaths(XmlUtils.Attribute(type, "name"));

                foreach (Match m in UrlRewriteUtils.rePatternField.Matches(value))
                {
                    string path = m.Groups["pole"].Value;
                    // Removal happens before the dot check, so after a break the later
                    // placeholders stay in value and are tested below as literal text.
                    value = value.Replace(String.Format("{{{0}}}", path), "");

                    if (path.StartsWith("."))
                    {
                        errs.Add("Název pole *{0}* uvedeného v atributu urlSlug v typu *{1}* nesmí začínat tečkou.", path, XmlUtils.Attribute(type, "name"));
                        break;
                    }

                    string[] parts = PathUtils.SplitVF("." + path);
                    bool exists = false;

                    // exists carries over between paths in the same way as in
                    // VerifyItemFormatValue. The first path left at false records one error and
                    // stops this placeholder.
                    foreach (string pathPer in allPath)
                    {
                        Variable varParent = null;
                        // No "(0)" is added here, because the possible paths of a type already
                        // address an instance of that type.
                        try { varParent = Variable.Get(String.Format("{0}{1}", pathPer, parts[0])); }
                        catch (CmsVariableNameException) { }
                        if (varParent != null)
                            exists = !varParent.varType[Strings.RemovePrefix(parts[1], ".", Case.Senzitive)].isEmptyType;

                        if (!exists)
                        {
                            errs.Add("Pole *{0}* uvedené v atributu urlSlug v typu *{1}* neexistuje.", path, XmlUtils.Attribute(type, "name"));
                            break;
                        }
                    }

                }

                // The error message shows the original attribute value, not the leftover text that
                // failed.
                MatchCollection matches = UrlRewriteUtils.reUnvalidPatternChars.Matches(value);
                if (matches.Count > 0)
                    errs.Add("Hodnota atributu urlSlug *{1}* v typu *{0}* obsahuje nepovolené znaky.", XmlUtils.Attribute(type, "name"), XmlUtils.Attribute(type, "urlSlug"));
                
            }
        }

        /// <summary>
        /// Entry point separate from Verify. It sets skipOuterErrors for the AddOuterErr calls it
        /// triggers and runs only the TinyMCE checks.
        /// </summary>
        internal void VerifyAgainstAddInsConfig(bool skipOuterErrors)
        {
            this.skipOuterErrors = skipOuterErrors;

            Main_TinyConfig();
        }

        /// <summary>
        /// Field labels here use "Type/field", unlike the dotted names used elsewhere in this
        /// class.
        /// </summary>
        protected void Main_TinyConfig()
        {
            foreach (XmlElement el in SiteConfig.Current.GetNodes("/Types/Type/TinyText"))
            {
                string fName = String.Format("{0}/{1}", XmlUtils.Attribute(el.ParentNode, "name"), XmlUtils.Attribute(el, "name"));

                VerifyTinyStyle(el, fName);
                VerifyTinyConfig(el, fName);
            }
        }

        protected void VerifyTinyStyle(XmlElement x, string fName)
        {
            string tinyStyle = XmlUtils.Attribute(x, "tinyStyle");
            // A missing style file is reported through AddOuterErr rather than errs, as are the
            // other checks in this class that look for files on disk.
            if ((tinyStyle != "") && (!Tiny.IsExistStyleFile(tinyStyle)))
                AddOuterErr("Soubor se styly *{0}* pro editor TinyMCE určený v textovém poli *{1}* neexistuje.", tinyStyle, fName);
        }

        /// <summary>
        /// Interprets tinyConfig by its comma-separated part count. One part must name a
        /// configuration known to Tiny, reported in errs. Two parts mean the first is a JavaScript
        /// config file that must exist, reported as an outer error; the second part is not checked.
        /// Any other count is reported as unreadable, and an empty attribute skips the check.
        /// </summary>
        protected void VerifyTinyConfig(XmlElement x, string fName)
        {
            string tinyConfig = XmlUtils.Attribute(x, "tinyConfig");
            if (tinyConfig == "")
                return;

            string[] parts = Strings.Split_ext(tinyConfig, ",");
            if (parts.Length == 1)
            {
                if (!Tiny.IsConfigExists(parts[0]))
                    errs.Add("Atribut tinyConfig v poli {0} odkazuje na neexistující konfiguraci {1}.", fName, parts[0]);
                return;
            }

            if (parts.Length == 2)
            {
                if (!Tiny.IsExistJsConfigFile(parts[0]))
                    AddOuterErr("Atribut tinyConfig v poli {0} odkazuje na soubor {1}, který na disku neexistuje.", fName, parts[0]);
                return;
            }

            errs.Add("Obsah atributu tinyConfig v poli {0} není srozumitelný.", fName);
        }

        /// <summary>
        /// Checks group names and then sets. Set members are looked up through
        /// UserGroup.IsGroupDefined, not through the names collected here.
        /// </summary>
        protected void Main_VerifyGroupSets()
        {
            UserGroupSetsVerifyNames();
            UserGroupSetsVerify();
        }

        /// <summary>
        /// Group names must be unique without regard to case and must not match a system group
        /// name, also compared case-insensitively. Every repeat of a name adds its own message.
        /// Each UserGroup element needs a name attribute, because Attributes["name"] is read
        /// without a null check.
        /// </summary>
        protected void UserGroupSetsVerifyNames()
        {
            // jmena skupin musi byt unikatni
            HashSet<string> groupNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (XmlNode group in SiteConfig.Current.GetNodes("/UserGroupSets/UserGroup"))
                if (group.NodeType == XmlNodeType.Element)
                {
                    string groupName = group.Attributes["name"].Value;
                    if (groupNames.Contains(groupName))
                        errs.Add(String.Format("Jméno skupiny uživatelů {0} není jedinečné (UserGroup {0}).", groupName));
                    if (SysUserGroup.IsSysGroupName(groupName, Case.Insenzitive))
                        errs.Add(String.Format("Skupina uživatelů {0} používá název kolidující s názvem systémové skupiny (UserGroup {0}).", groupName));
                    groupNames.Add(groupName);
                }
        }

        /// <summary>
        /// Set names are unique without regard to case. Members are still checked for a set whose
        /// name is a duplicate.
        /// </summary>
        protected void UserGroupSetsVerify()
        {
            // jmena sad musi byt unikatni
            HashSet<string> setNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (XmlNode set in SiteConfig.Current.GetNodes("/UserGroupSets/Set"))
                if (set.NodeType == XmlNodeType.Element)
                {
                    string setName = set.Attributes["name"].Value;
                    if (setNames.Contains(setName))
                        errs.Add("Jméno sady skupiny uživatelů {0} není jedinečné (UserGroupSet {0}).", setName);
                    setNames.Add(setName);

                    UserGroupSetVerifyMembers((XmlElement)set, setName);
                }
        }

        /// <summary>
        /// Splits members on commas, trims each entry and requires it to be a defined user group.
        /// An undefined member that exactly matches a system group name (case-sensitive here) gets
        /// a message asking for a SysUserGroup declaration. Any other undefined member gets the
        /// generic message. For "editors, admins", each of the two names is checked on its own.
        /// </summary>
        protected void UserGroupSetVerifyMembers(XmlElement x, string gsetName)
        {
            string members = x.Attributes["members"].Value;
            foreach (string member in Strings.SplitAndTrim(members, ","))
            {
                if (UserGroup.IsGroupDefined(member))
                    continue;

                if (SysUserGroup.IsSysGroupName(member, Case.Senzitive))
                    errs.Add("Použití systémové skupiny *{0}* v rámci tagu Set je nutno deklarovat pomocí tagu SysUserGroup. (UserGroup *{0}* v Set *{1}*)", member, gsetName);
                else
                    errs.Add("Jméno skupiny {0} není definováno. (UserGroup *{0}* v Set *{1}*)", member, gsetName);
            }
        }

        /// <summary>
        /// All five checks read LangUtils.GetLangDefinitions. None of them depends on another's
        /// result, so each reports its own problems.
        /// </summary>
        protected void Main_Langs()
        {
            LangUniquity();
            LangDependecies();
            LangCheckTextFiles();
            LangCheckCultureName();
            LangCheckRelatedLangs();
        }

        /// <summary>
        /// Each language name must be unique without regard to case, must not be a reserved word
        /// and must match reLangName. "en" passes, "img" is reserved, and "Cz" fails the pattern.
        /// One name can collect all three errors.
        /// </summary>
        protected void LangUniquity()
        {
            HashSet<string> langNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (LangDefinition lang in LangUtils.GetLangDefinitions())
            {
                if (langNames.Contains(lang.name))
                    errs.Add("Jazyk *{0}* je definován vícekrát (jméno jazyka musí být jedinečné bez ohledu na velká /malá písmena).", lang.name);
                if (IsBadLangName(lang.name))
                    errs.Add("Jazyk *{0}* používá nepovolené jméno.", lang.name);
                if (!VerifyLangName(lang.name))
                    errs.Add("Jméno jazyka *{0}* obsahuje nepovolené znaky (povoleny jsou pouze malá písmena bez diakritiky, číslice a podtržítko, jméno musí začínat písmenem).", lang.name);
                langNames.Add(lang.name);
            }
        }

        /// <summary>
        /// Returns early when any language is defined. Otherwise every type field with langDepend
        /// "full" or "first" gets an error, since such fields need at least one language.
        /// </summary>
        protected void LangDependecies()
        {
            // jazykove zavisla pole vyzaduji definici alespon jednoho jazyka
            if (LangUtils.isAnyLang)
                return;

            foreach (XmlNode field in SiteConfig.Current.GetNodes("/Types/Type/*[@langDepend=\"full\"]"))
                errs.Add("Pole {0}/{1} je označeno jako jazykově závislé, ale žádný jazyk není definován.", field.ParentNode.Attributes["name"].Value, field.Attributes["name"].Value);

            foreach (XmlNode field in SiteConfig.Current.GetNodes("/Types/Type/*[@langDepend=\"first\"]"))
                errs.Add("Pole {0}/{1} je označeno jako jazykově závislé, ale žádný jazyk není definován.", field.ParentNode.Attributes["name"].Value, field.Attributes["name"].Value);
        }

        protected void LangCheckTextFiles()
        {
            // Loading each language's text file is the check itself. A CmsTextFileException
            // message is added to errs verbatim.
            foreach (LangDefinition lang in LangUtils.GetLangDefinitions())
            {
                try
                {
                    TextFile.LoadTextFile(lang.name);
                }
                catch (CmsTextFileException ex)
                {
                    errs.Add(ex.Message);
                }
            }
        }

        /// <summary>
        /// Every language needs a culture attribute that names a specific culture. An unknown name
        /// makes the CultureInfo constructor throw an ArgumentException (CultureNotFoundException
        /// derives from it). A neutral culture such as "cs" without a region is rejected, while
        /// "cs-CZ" passes.
        /// </summary>
        protected void LangCheckCultureName()
        {
            foreach (LangDefinition lang in LangUtils.GetLangDefinitions())
            {
                if (lang.cultureName == "")
                {
                    errs.Add("Jazyk *{0}* není běžný a proto musí mít určen atribut culture.", lang.name);
                    continue;
                }

                try
                {
                    CultureInfo ci = new CultureInfo(lang.cultureName);
                    if (ci.IsNeutralCulture)
                        errs.Add("Hodnotu *{1}* uvedenou v atributu culture tagu Language *{0}* nelze použít.\r\nOdpovídající regionální nastavení není naistalováno.", lang.name, ci.Name);
                }
                catch (ArgumentException)
                {
                    errs.Add("Hodnota *{1}* uvedená v atributu culture tagu Language *{0}* je chybná,\r\nneboť neodpovídá jménu žádného regionálního nastavení.", lang.name, lang.cultureName);
                }
            }
        }

        /// <summary>
        /// The set is seeded with every defined language name before relatedLangs are scanned. A
        /// related name that is also a defined language, or that appears twice across all
        /// relatedLangs, therefore gets the "appears more than once" error. For example, "sk"
        /// listing "cs" while "cs" is itself defined is reported. Each related name also goes
        /// through the reserved-word and pattern checks.
        /// </summary>
        protected void LangCheckRelatedLangs()
        {
            HashSet<string> langNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (LangDefinition lang in LangUtils.GetLangDefinitions())
                langNames.Add(lang.name);

            foreach (LangDefinition lang in LangUtils.GetLangDefinitions())
            {
                if (lang.relatedLangs == null)
                    continue;

                foreach (string related in lang.relatedLangs)
                {
                    if (IsBadLangName(related))
                        errs.Add("Jazyk *{0}* uvedený v atributu relatedLangs jazyka *{1}* používá nepovolené jméno.", related, lang.name);
                    if (!VerifyLangName(related))
                        errs.Add("Jméno jazyka *{0}* uvedené v atributu relatedLangs jazyka *{1}* obsahuje nepovolené znaky (povoleny jsou pouze malá písmena bez diakritiky, číslice a podtržítko, jméno musí začínat písmenem).", related, lang.name);
                    if (langNames.Contains(related))
                        errs.Add("Jméno jazyka *{0}* uvedené v atributu relatedLangs jazyka *{1}* se v definicích jazyků objevuje vícekrát.", related, lang.name);
                    langNames.Add(related);
                }
            }
        }

        protected bool VerifyLangName(string name)
        {
            // reLangName allows a lower-case letter followed by up to 24 lower-case letters,
            // digits or underscores, so names of 1 to 25 characters. "en_gb" passes and "1en"
            // fails.
            return reLangName.IsMatch(name);
        }

        protected bool IsBadLangName(string name)
        {
            // The name is lower-cased before the lookup, so "IMG" counts as reserved as well.
            string[] badNames = new string[] { "current", "file", "fileitem", "img", "size", "imgitem", "treeparent", "rc", "rcitem" };
            return Arr.Contains<string>(badNames, name.ToLower());
        }

        protected void Main_Formats()
        {
            FormatCheckCultureName();
        }

        /// <summary>
        /// Formats without a culture attribute are skipped; AttributeNull tells an absent attribute
        /// apart from an empty one. A present value must name a specific culture, with the same
        /// CultureInfo rules as for languages.
        /// </summary>
        protected void FormatCheckCultureName()
        {
            XmlNodeList formats = SiteConfig.Current.GetNodes("/Formats/Format");
            foreach (XmlNode format in formats)
            {
                string culture = XmlUtils.AttributeNull(format, "culture");
                if (culture == null)
                    continue;

                string formatName = XmlUtils.Attribute(format, "name");
                try
                {
                    CultureInfo ci = new CultureInfo(culture);
                    if (ci.IsNeutralCulture)
                        errs.Add("Hodnotu *{1}* uvedenou v atributu culture tagu Format *{0}* nelze použít.\r\nOdpovídající regionální nastavení není naistalováno.", formatName, culture);
                }
                catch (ArgumentException)
                {
                    errs.Add("Hodnota *{1}* uvedená v atributu culture tagu Format *{0}* je chybná,\r\nneboť neodpovídá jménu žádného regionálního nastavení.", formatName, culture);
                }
            }
        }



        /// <summary>
        /// Hands Cfg.Site to the base validator, which owns errs and the outer-error handling used
        /// throughout.
        /// </summary>
        internal SiteConfigValidator()
            : base(Cfg.Site)
        {
        }



        /// <summary>
        /// Stores skipOuterErrors for AddOuterErr and runs the structural checks in a fixed order.
        /// All of them run even when an earlier one fails, so one pass reports as many structural
        /// problems as possible.
        /// </summary>
        internal override void Verify(bool skipOuterErrors)
        {
            this.skipOuterErrors = skipOuterErrors;
            
            Main_VerifyTypeNames();
            Main_VerifyVarNames();
            Main_VerifyGroupSets();
            Main_Langs();
            Main_Formats();

            if (errs.Count > 0)
                return;
            
            // v predchozych validacich se kontroluje definice struktury CMS - nejprve je nutne je opravit
            // kontroli v nasledujici tride je vypnuta a vraci fatal error          
            Main_Softs();
        }

        /// <summary>
        /// Each type name must be allowed (see IsTypeNameAllowed) and unique without regard to
        /// case. Its fields and its custom editing control are then checked, even for a type whose
        /// name was rejected. Each Type element needs a name attribute.
        /// </summary>
        protected void Main_VerifyTypeNames()
        {
            // jmena typu musi byt unikatni
            HashSet<string> typeNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            HashSet<string> varNames = new HashSet<string>();
            XmlNodeList types = SiteConfig.Current.GetNodes("/Types/Type");
            foreach (XmlNode type in types)
                if (type.NodeType == XmlNodeType.Element)
                {
                    string typeName = type.Attributes["name"].Value;
                    if (!IsTypeNameAllowed(typeName))
                        errs.Add(String.Format("Typ *{0}* je pojmenován nepovoleným názvem.", typeName));
                    if (typeNames.Contains(typeName))
                        errs.Add(String.Format("Jméno Typu {0} není jedinečné.", typeName));
                    typeNames.Add(typeName);

                    VerifyFieldNames((XmlElement)type);

                    VerifyType_CustomTypeControl((XmlElement)type, typeName);
                }
        }

        /// <summary>
        /// Field names must be unique within the type without regard to case; SystemField elements
        /// are excluded. A duplicate is not also tested against the reserved names. Each field is
        /// then routed by element name to its specific check, and every field, listed or not, goes
        /// through Verify_Groups with the label "Pole". The label "Type.field" becomes the name
        /// used in messages.
        /// </summary>
        protected void VerifyFieldNames(XmlElement x)
        {
            // jmena poli musi byt unikatni
            HashSet<string> fieldNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            string tName = x.Attributes["name"].Value;
            foreach (XmlNode field in x.ChildNodes)
                if ((field.NodeType == XmlNodeType.Element) && (field.Name != "SystemField"))
                {
                    string fieldName = field.Attributes["name"].Value;
                    if (fieldNames.Contains(fieldName))
                        errs.Add(String.Format("Jméno pole {1}.{0} není jedinečné.", fieldName, tName));
                    else if (IsUnallowedFieldName(fieldName))
                        errs.Add("Pole {0}.{1} používá nepovolený název {1}.", tName, fieldName);
                    fieldNames.Add(fieldName);
                    string varName = tName + "." + fieldName;

                    if (field.Name == "Collection")
                        VerifyCollection((XmlElement)field, varName, false);
                    else if (field.Name == "Reference")
                        VerifyReference((XmlElement)field, tName, varName);
                    else if (field.Name == "ReferenceCollection")
                        VerifyReference((XmlElement)field, tName, varName);
                    else if (field.Name == "UserGroups")
                        VerifyUserGroupsElement((XmlElement)field, varName);
                    else if (field.Name == "File")
                        VerifyFile((XmlElement)field, varName);
                    else if (field.Name == "FileCollection")
                        VerifyFileCollection((XmlElement)field, varName, false);
                    else if (field.Name == "SimpleImg")
                        VerifySimpleImg((XmlElement)field, varName);
                    else if (field.Name == "Img")
                        VerifyImg((XmlElement)field, varName);
                    else if (field.Name == "ImgCollection")
                        VerifyImgCollection((XmlElement)field, varName);
                    else if (field.Name == "Date")
                        VerifyDate((XmlElement)field, varName);
                    else if (field.Name == "DateTime")
                        VerifyDateTime((XmlElement)field, varName);
                    else if (field.Name == "Text")
                        VerifyText((XmlElement)field, varName);
                    else if (field.Name == "TinyText")
                        VerifyTinyText((XmlElement)field, varName);
                    else if (field.Name == "CustomField")
                        VerifyCustomField((XmlElement)field, varName);

                    Verify_Groups((XmlElement)field, "Pole", tName + "." + fieldName);
                }
        }

        /// <summary>
        /// UserGroup.IsGroupsDefined returns the names from the attribute that are not defined
        /// groups. A non-empty result is reported as one message listing them, with typ opening the
        /// message. allowEditFor and denyEditFor are checked independently.
        /// </summary>
        protected void Verify_Groups(XmlElement x, string typ, string fieldName)
        {
            if (x.Attributes["allowEditFor"] != null)
            {
                string[] err = UserGroup.IsGroupsDefined(x.Attributes["allowEditFor"].Value);
                if (err.Length > 0)
                    errs.Add("{2} {0} v atributu allowEditFor odkazuje na neexistující skupiny ({1}).", fieldName, String.Join(", ", err), typ);
            }

            if (x.Attributes["denyEditFor"] != null)
            {
                string[] err = UserGroup.IsGroupsDefined(x.Attributes["denyEditFor"].Value);
                if (err.Length > 0)
                    errs.Add("{2} {0} v atributu denyEditFor odkazuje na neexistující skupiny ({1}).", fieldName, String.Join(", ", err), typ);
            }
        }

        /// <summary>
        /// Walks every element below Vars at any depth, so variables inside Group elements are
        /// included while Group itself is skipped. CustomWriter elements get their own check and
        /// stay out of the name rules. All other names must be unique across the whole Vars tree
        /// without regard to case, whatever their nesting. A duplicate skips the reserved-name
        /// test, and each element needs a name attribute.
        /// </summary>
        protected void Main_VerifyVarNames()
        {
            // jmena promennych musi byt unikatni
            HashSet<string> varNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            XmlNodeList vars = SiteConfig.Current.GetNodes("/Vars//*");
            foreach (XmlNode v in vars)
                if (v.NodeType == XmlNodeType.Element)
                {
                    if ((v.NodeType == XmlNodeType.Element) && (((XmlElement)v).Name == "Group"))
                        continue;

                    if ((v.NodeType == XmlNodeType.Element) && (((XmlElement)v).Name == "CustomWriter"))
                    {
                        VerifyCustomWriter((XmlElement)v);
                        continue;
                    }

                    // varType is only a label that opens the messages below. Element kinds not
                    // listed keep the generic label.
                    string varType = "Proměnná";
                    if (v.Name == "Collection")
                        varType = "Kolekce";
                    else if (v.Name == "FileCollection")
                        varType = "Kolekce souborů (FileCollection)";
                    else if (v.Name == "FileGallery")
                        varType = "Galerie souborů (FileGallery)";
                    else if (v.Name == "Custom")
                        varType = "Vlastní control (Custom)";
                    else if (v.Name == "Spammer")
                        varType = "Spammer";


                    string varName = v.Attributes["name"].Value;
                    if (varNames.Contains(varName))
                        errs.Add("{0} používá jméno {1}, které není jedinečné.", varType, varName);
                    else if (IsUnallowedFieldName(varName))
                        errs.Add("{0} používá nepovolený název {1}.", varType, varName);
                    varNames.Add(varName);

                    // FileGallery shares the FileCollection checks. Spammer and unlisted kinds get
                    // only the name checks above.
                    if (v.Name == "Var")
                        VerifyVariable((XmlElement)v, varName);
                    else if (v.Name == "Collection")
                        VerifyCollection((XmlElement)v, varName, true);
                    else if (v.Name == "FileCollection")
                        VerifyFileCollection((XmlElement)v, varName, true);
                    else if (v.Name == "FileGallery")
                        VerifyFileCollection((XmlElement)v, varName, true);
                    else if (v.Name == "Custom")
                        VerifyCustom((XmlElement)v, varName);
                }
        }

        /// <summary>
        /// The control value is appended directly to Glob.LocalAppPath to test that the file
        /// exists. Group attributes are checked whether or not control is set.
        /// </summary>
        protected void VerifyCustom(XmlElement x, string name)
        {
            string ctrlName = XmlUtils.Attribute(x, "control");
            if (ctrlName != "")
                if (!File.Exists(String.Format("{0}{1}", Glob.LocalAppPath, ctrlName)))
                    errs.Add("Vlastní control (Custom) {0} uvedený v definici proměnných, odkazuje na neexistující soubor {1}.", name, ctrlName);

            Verify_Groups(x, "Vlastní control (Custom)", name);
        }

        /// <summary>
        /// Exactly one of type and control must be set; both empty and both set give the same
        /// message. Only control is checked on disk.
        /// </summary>
        protected void VerifyCustomWriter(XmlElement x)
        {
            string type = XmlUtils.Attribute(x, "type");
            string ctrlName = XmlUtils.Attribute(x, "control");

            if ((type == "") && (ctrlName == ""))
                errs.Add("CustomWriter musí mít definovaný právě jeden z atributů type nebo control.");
            if ((type != "") && (ctrlName != ""))
                errs.Add("CustomWriter musí mít definovaný právě jeden z atributů type nebo control.");

            
            if (ctrlName != "")
                if (!File.Exists(String.Format("{0}{1}", Glob.LocalAppPath, ctrlName)))
                    errs.Add("Tag CustomWriter v atributu control odkazuje na neexistující soubor {0}.", ctrlName);
        }

        protected void VerifyType_CustomTypeControl(XmlElement x, string typeName)
        {
            string ctrlName = XmlUtils.Attribute(x, "control");
            // Same file test as in VerifyCustom: the control path is appended to
            // Glob.LocalAppPath.
            if (ctrlName != "")
                if (!File.Exists(String.Format("{0}{1}", Glob.LocalAppPath, ctrlName)))
                    errs.Add("Vlastní control {0} určený pro editaci typu {1} na disku neexistuje.", ctrlName, typeName);
        }

        protected void VerifyCustomField(XmlElement x, string fName)
        {
            string ctrlName = XmlUtils.Attribute(x, "control");
            if (ctrlName != "")
                if (!File.Exists(String.Format("{0}{1}", Glob.LocalAppPath, ctrlName)))
                    errs.Add("Pole {0} typu CustomField, odkazuje na neexistující soubor {1}.", fName, ctrlName);
        }

        /// <summary>
        /// Matches two or more consecutive slashes, such as in "files//img". VerifyPathFormat
        /// rejects any path containing such a run.
        /// </summary>
        private Regex pathRe = new Regex("//+", RegexOptions.Compiled);

        /// <summary>
        /// Checks a collection declared in Vars (asVar true) or inside a type. The item type must
        /// exist; otherwise nothing else is checked. categorizeBy is allowed only under Vars, must
        /// name a Reference field of the item type and cannot be combined with tree ordering.
        /// itemFormatType "img" forbids tree ordering and requires an itemFormat, and allowBulkAdd
        /// needs itemFormatType "img".
        /// </summary>
        protected void VerifyCollection(XmlElement x, string colName, bool asVar)
        {
            // The itemType attribute is required, because it is read without a null check.
            string typeName = x.Attributes["itemType"].Value;
            if (!IsTypeExists(typeName))
            {
                errs.Add("Prvek kolekce {0} má určen neexistující typ {1}.", colName, typeName);
                return;
            }

            // validace pro atributy defaultOrder
            Order order = Order.GetEmpty();
            // order remains empty when defaultOrder is absent or fails VerifyOrderAttribute. The
            // tree checks below then see Count 0 and add no further errors for an already rejected
            // value.
            if (XmlUtils.Attribute(x, "defaultOrder") != "")
            {
                bool ok = VerifyOrderAttribute(XmlUtils.Attribute(x, "defaultOrder"), typeName, colName);
                if (ok)
                    order = Order.Get(XmlUtils.Attribute(x, "defaultOrder"));
            }

            // validace allowEditFor, denyEditFor
            Verify_Groups(x, "Kolekce", colName);

            // validace categorizeBy (pouze v Vars)
            string categorizeBy = XmlUtils.Attribute(x, "categorizeBy");
            if (categorizeBy != "" && !asVar)
                errs.Add("Kolekce {0} je definovaná v rámci typu, proto nesmí mít uveden atribut categorizeBy (tento atribut smí mít uvedeny pouze kolekce definované v rámci tagu Vars).", colName);
            else if (categorizeBy != "" & asVar)
            {
                // The "*" step accepts a child of any element kind by name. The element name is
                // then compared with "Reference" to enforce the field kind.
                XmlNode n = SiteConfig.Current.GetNode("/Types/Type[@name=\"{0}\"]/*[@name=\"{1}\"]", typeName, categorizeBy);
                if (n == null)
                    errs.Add("Atribut categorizeBy kolekce {0} odkazuje na neexistující pole {1}/{2}.", colName, typeName, categorizeBy);
                else 
                    if (n.Name != "Reference")
                        errs.Add("Atribut categorizeBy kolekce {0} musí odkazovat na pole typu Reference.", colName);

                // nelze kombinovat s custom
                if (order.Count > 0)
                    if (Strings.Compare(order[0].fieldName, "tree"))
                        errs.Add("Atribut categorizeBy kolekce {0} nelze použít, pokud je kolekce tříděna jako strom.", colName);
            }

            // validace ItemFormatType=image
            if (XmlUtils.Attribute(x, "itemFormatType") == "img")
            {
                if (order.Count > 0)
                    if (Strings.Compare(order[0].fieldName, "tree"))
                        errs.Add("Kolekce {0} nesmí používat stromové třídění a zároveň definovat atribut itemFormatType=img.", colName);
                if (XmlUtils.Attribute(x, "itemFormat") == "")
                    errs.Add("Pokud kolekce {0} má uveden atribut itemFormatType=img, pak musí být uveden i neprázdný atribut itemFormat.", colName);
            }

            // validace bulk add
            if (Conv.ToBool(XmlUtils.Attribute(x, "allowBulkAdd"))
                && XmlUtils.Attribute(x, "itemFormatType") != "img")
                errs.Add("Povolit hromadné přidávání (allowBulkAdd=true) do kolekce *{0}* je možné jen tehdy, pokud atribut *itemFormatType* má hodnotu *img*.", colName);
                
        }

        /// <summary>
        /// The type attribute is required and must name a defined type. Group checks run only when
        /// it does.
        /// </summary>
        protected void VerifyVariable(XmlElement x, string varName)
        {
            string typeName = x.Attributes["type"].Value;
            if (!IsTypeExists(typeName))
            {
                errs.Add("Proměnná {0} má určen neexistující typ {1}.", varName, typeName);
                return;
            }

            Verify_Groups(x, "Proměnná", varName);
        }

        /// <summary>
        /// Enforces the reference source rules. sourceCol and targetCol are mutually exclusive, and
        /// afterwards targetCol stands in for sourceCol. Exactly one of a source collection and
        /// sourceMethod must be set. sourceMethod requires sourceVarType, a source collection
        /// forbids it, and any sourceVarType must name an existing type. For example, sourceMethod
        /// without sourceVarType gets the missing-type message, and sourceCol with sourceVarType
        /// gets the forbidden-attribute message.
        /// </summary>
        protected void VerifyReference(XmlElement x, string typeName, string fName)
        {
            string refType = x.Name;
            string sourceCol = XmlUtils.Attribute(x, "sourceCol");
            string targetCol = XmlUtils.Attribute(x, "targetCol");

            string contains = XmlUtils.Attribute(x, "sourceMethod");
            string refMethodType = XmlUtils.Attribute(x, "sourceVarType");

            // sourceCol muze byt "" jestlize je pouzit atribut sourceMethod
            if ((sourceCol != "") && (targetCol != ""))
                errs.Add("{0} {1} nemuze soucasne definovat atributy sourceCol a targetCol.", refType, fName);
            if (sourceCol == "")
                sourceCol = targetCol;

            if ((sourceCol != "") && (contains != ""))
                errs.Add("{0} {1} nemuze soucasne definovat atributy sourceCol a sourceMethod.", refType, fName);

            if ((sourceCol == "") && (contains == ""))
                errs.Add(String.Format("{0} {1} musi mit urcen prave jeden z atributu sourceCol nebo sourceMethod.", refType, fName));

            // pokud je myne pouzit sourceMethod, pak musi byt definovany sourceVarType
            if ((contains != "") && (refMethodType == ""))
                errs.Add(String.Format("{0} {1} zadana pomoci sourceMethod musi mit definovany atribut sourceVarType.", refType, fName));
            if ((sourceCol != "") && (refMethodType != ""))
                errs.Add(String.Format("{0} {1} zadana pomoci sourceCol nesmi mit definovany atribut sourceVarType.", refType, fName));

            if ((refMethodType != "") && (!IsTypeExists(refMethodType)))
                errs.Add("{0} {1} odkazuje v atributu sourceVarType na neexistující typ {2}.", refType, fName, refMethodType);
        }

        /// <summary>
        /// The set attribute is required and must name a defined group set. Each comma-separated,
        /// trimmed entry of defaultValue must equal, case-sensitively, the name of a group in that
        /// set. Every entry that is not found gets its own message.
        /// </summary>
        protected void VerifyUserGroupsElement(XmlElement x, string refName)
        {
            string set = x.Attributes["set"].Value;
            if (!UserGroup.IsSetDefined(set))
                errs.Add("UserGroups {0} odkazuje na neexistujici sadu skupin {1}.", refName, set);

            // defaultValue
            string defVal = XmlUtils.Attribute(x, "defaultValue");
            if (defVal != "")
            {
                UserGroup[] defArr = UserGroup.GetUserGroupSet(set);
                string[] defVl = Strings.SplitAndTrim(defVal, ",");
                foreach (string d in defVl) // vyhledani defaultValue v setu
                {
                    bool found = false;
                    foreach (UserGroup u in defArr)
                        if (u.name == d)
                        { found = true; break; }

                    if (found == false)
                        errs.Add("Atribut defaultValue tagu UserGroups {0} obsahuje skupinu {1}, která není členem zadané sady skupin {2}.", refName, d, set);
                }
            }

        }

        protected void VerifyFile(XmlElement x, string fName)
        {
            VerifySecurePath(x, fName, x.Name, false);
        }

        /// <summary>
        /// Also used for FileGallery. In RunMode.Regular, langDepend="full" is rejected in favour
        /// of the values the message names.
        /// </summary>
        protected void VerifyFileCollection(XmlElement x, string fName, bool asVar)
        {
            VerifySecurePath(x, fName, x.Name, asVar);

            if (Glob.runMode == RunMode.Regular && XmlUtils.Attribute(x, "langDepend") == "full")
                errs.Add("Pole FileCollection {0} používá nepovolenou hodnotu atributu langDepend=full. Nahraďte ji hodnotou values (stejný význam), příp. items (lepší, ale odlišný význam).", fName);
        }

        /// <summary>
        /// Applies the path rules and the admin size limits. maxAdminWidth fails below 0 and
        /// maxAdminHeight below 1, so "0" is accepted for the width but rejected for the height.
        /// Neither limit is checked when its attribute is absent.
        /// </summary>
        protected void VerifySimpleImg(XmlElement x, string fName)
        {
            VerifySecurePath(x, fName, "SimpleImg", false);

            if (x.HasAttribute("maxAdminWidth") && Conv.ToInt(XmlUtils.Attribute(x, "maxAdminWidth")) < 0)
                errs.Add("Atribut maxAdminWidth v poli {0} typu SimpleImg musí mít kladnou hodnotu.", fName);

            if (x.HasAttribute("maxAdminHeight") && Conv.ToInt(XmlUtils.Attribute(x, "maxAdminHeight")) < 1)
                errs.Add("Atribut maxAdminHeight v poli {0} typu SimpleImg musí mít kladnou hodnotu.", fName);
        }

        protected void VerifyImg(XmlElement x, string fName)
        {
            VerifySizes(x, fName, "Img");
        }

        /// <summary>
        /// Same size checks as Img, plus the langDepend="full" rule that FileCollection has in
        /// RunMode.Regular.
        /// </summary>
        protected void VerifyImgCollection(XmlElement x, string fName)
        {
            VerifySizes(x, fName, "ImgCollection");

            if (Glob.runMode == RunMode.Regular && XmlUtils.Attribute(x, "langDepend") == "full")
                errs.Add("Pole ImgCollection {0} používá nepovolenou hodnotu atributu langDepend=full. Nahraďte ji hodnotou values (stejný význam), příp. items (lepší, ale odlišný význam).", fName);
        }

        /// <summary>
        /// Treats every child element as a size definition, so each needs a name attribute. Size
        /// names must be unique within the field without regard to case. Each size is then checked
        /// for path rules, with elName as its type label, and for its dimensions, under the label
        /// "field/size".
        /// </summary>
        protected void VerifySizes(XmlElement x, string fName, string elName)
        {
            HashSet<string> allNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (XmlNode size in x.ChildNodes)
            {
                if (size.NodeType == XmlNodeType.Element)
                {
                    string sizeName = size.Attributes["name"].Value;
                    if (allNames.Contains(sizeName))
                        errs.Add("Element Size *{0}* v rámci definice typu {1} nemá jedinečný název.", sizeName, fName);
                    allNames.Add(sizeName);

                    VerifySecurePath((XmlElement)size, String.Format("{0}/{1}", fName, size.Attributes["name"].Value), elName, false);
                    VerifyImgSize((XmlElement)size, String.Format("{0}/{1}", fName, size.Attributes["name"].Value));
                }
            }
        }

        /// <summary>
        /// width and height are checked only when present. ResizeDefinition.IsSizeDefCorrect gives
        /// back the offending part in problVal, or null when it cannot name one, and the two cases
        /// produce different messages. resizeTo is read even when absent, and a result of -1 from
        /// ImgUtils.ReadResizeValue is the signal for an unreadable value.
        /// </summary>
        protected void VerifyImgSize(XmlElement x, string fName)
        {
            string problVal;
            if (x.HasAttribute("width"))
            {
                if (!ResizeDefinition.IsSizeDefCorrect(x.Attributes["width"].Value, out problVal))
                {
                    if (problVal != null)
                        errs.Add("Element Size *{0}* má v atributu *width* uvedenou chybnou hodnotu: {1}", fName, problVal);
                    else
                        errs.Add("Element Size *{0}* má v atributu *width* uvedenou nerozumitelnou hodnotu.", fName);
                }
            }

            if (x.HasAttribute("height"))
            {
                if (!ResizeDefinition.IsSizeDefCorrect(x.Attributes["height"].Value, out problVal))
                {
                    if (problVal != null)
                        errs.Add("Element Size *{0}* má v atributu *height* uvedenou chybnou hodnotu: {1}", fName, problVal);
                    else
                        errs.Add("Element Size *{0}* má v atributu *height* uvedenou nerozumitelnou hodnotu.", fName);
                }
            }

            double value = ImgUtils.ReadResizeValue(XmlUtils.Attribute(x, "resizeTo"));
            if (value == -1)
                errs.Add("Element Size *{0}* má uvedenu nesrozumitelnou hodnotu atributu resize (platne hodnoty jsou v rozsahu 1-800%).", fName);
        }


        protected static Regex reLangName = new Regex("^[a-z][a-z0-9_]{0,24}$", RegexOptions.Compiled);

        /// <summary>
        /// Checks the path and securePath attributes of files, images and sizes; they may not be
        /// set together. For securePath, the first "/"-separated, trimmed segment must name a
        /// SecurePath in runtime.config: "docs/public" looks up the name "docs". Both attributes
        /// are also checked by VerifyPathFormat, so a value can collect both errors.
        /// </summary>
        protected void VerifySecurePath(XmlElement x, string fName, string fType, bool asVar)
        {
            // fObject only switches the message wording between a variable and a field.
            string fObject = asVar ? "Proměnná" : "Pole";

            string path = XmlUtils.Attribute(x, "path");
            string securePath = XmlUtils.Attribute(x, "securePath");

            if ((path != "") && (securePath != ""))
                errs.Add("{0} *{1}* typu {2} nesmí mít uvedeny současně atributy path a securePath.", fObject, fName, fType);

            ErrCol pathErr;
            if (securePath != "")
            {
                string[] arrPaths = Strings.SplitAndTrim(securePath, "/");

                if (RuntimeConfig.Current.GetNode("/SecurePaths/SecurePath[@name=\"{0}\"]", arrPaths[0]) == null)
                    errs.Add("Zabezpečená cesta *{0}* nebyla v runtime.config nalezena ({3} *{1}* typu {2}).", securePath, fName, fType, fObject);

                // pathErr is a fresh ErrCol holding the single doubled-slash message, which is
                // merged into errs here.
                if (!VerifyPathFormat(securePath, fName, fType, true, out pathErr)) // atribut securepath= je neplatny format (pouze pri chybe 1x)
                {
                    errs.Add(pathErr);
                }
            }

            if (path != "")
            {
                if (!VerifyPathFormat(path, fName, fType, false, out pathErr)) // atribut path= je neplatny format  (pouze pri chybe 1x)
                {
                    errs.Add(pathErr);
                }
            }
        }

        protected void VerifyText(XmlElement x, string fName)
        {

        }

        protected void VerifyTinyText(XmlElement x, string fName)
        {
            // Reported in errs, not as an outer error, so it counts in Verify's decision to skip
            // Main_Softs.
            if (!Tiny.IsInstalled)
                errs.Add("Nelze použít pole typu *TinyText* pokud editor TinyMCE není instalován (pole *{0}* typu TinyText).", fName);
        }

        /// <summary>
        /// The check runs only when a defaultValue attribute exists.
        /// JPDateUtils.ValidateDefaultValue returns non-null for an unreadable value, and the
        /// message names the field but not the value.
        /// </summary>
        protected void VerifyDate(XmlElement x, string fName)
        {
            string defVal = XmlUtils.AttributeNull(x, "defaultValue");
            if (defVal != null)
            {
                string problemVal = JPDateUtils.ValidateDefaultValue(defVal);
                if (problemVal != null)
                    errs.Add("Nesrozumitelná výchozí hodnota pole *{0}* typu Date.", fName);
            }
        }

        protected void VerifyDateTime(XmlElement x, string fName)
        {
            // Same rule as VerifyDate, applied to DateTime fields.
            string defVal = XmlUtils.AttributeNull(x, "defaultValue");
            if (defVal != null)
            {
                string problemVal = JPDateUtils.ValidateDefaultValue(defVal);
                if (problemVal != null)
                    errs.Add("Nesrozumitelná výchozí hodnota pole *{0}* typu DateTime.", fName);
            }
        }

        protected bool IsUnallowedFieldName(string name)
        {
            // The name is lower-cased before the lookup, so a mixed-case name is reported only if
            // the reserved list stores that name in lower case.
            int index = Array.IndexOf<string>(Variable.unallowedFieldNames, name.ToLower());
            return index > -1;
        }

        /// <summary>
        /// Rejects "root" in any letter case and any name ending in "InnerVarType", also without
        /// regard to case. "Root" and "myInnerVarType" are both refused.
        /// </summary>
        protected bool IsTypeNameAllowed(string name)
        {
            bool allowed = true;

            string[] typRoot = new string[] { "root" };
            int fndRoot = Array.IndexOf<string>(typRoot, name.ToLower());

            bool fndInnerV = Strings.EndsWith_ext(name, "InnerVarType", Case.Insenzitive);
            allowed = allowed && (fndRoot == -1) && (!fndInnerV);
            return allowed;
        }

        protected bool IsTypeExists(string typeName)
        {
            // The XPath comparison is case-sensitive, while Main_VerifyTypeNames compares type
            // names without regard to case. A reference that differs from a type name only in case
            // is therefore reported as a missing type.
            XmlNode x = SiteConfig.Current.GetNode("/Types/Type[@name=\"{0}\"]", typeName);
            return (x != null);
        }

        /// <summary>
        /// Tests the whole value against pathRe. For "a//b", one message labelled Path or
        /// SecurePath is put in pathErr and false is returned. Otherwise pathErr stays empty and
        /// the result is true.
        /// </summary>
        protected bool VerifyPathFormat(string path, string fName, string fType, bool asSecurePath, out ErrCol pathErr)
        {
            string pathChName = asSecurePath ? "SecurePath" : "Path";

            MatchCollection m = this.pathRe.Matches(path);               

            pathErr = new ErrCol();
            if (m.Count > 0) // existuje atribut path a jeho syntaxe je neplatna
            {
                pathErr.Add(
                    string.Format(
                        "Hodnota cesty *{0}* v atributu *{3}* neni zadana ve spravnem formatu (Pole *{1}* typu {2} ): V ceste je znasobene lomitko ",
                        path,
                        fName,
                        fType,
                        pathChName
                    )
                 );
                return false;
            }
            return true;
        }
    }
}
