/*
 * Checks the runtime configuration of the JellyPot Xml variant and gathers Czech error messages.
 * Most problems go into the inherited errs list. Problems that depend on disk or file state go
 * through AddOuterErr instead. Verify runs every check in a fixed order and never stops early, so
 * one call reports all problems it finds. VerifyAgainstSiteConfig is a separate entry point that
 * only checks email-form variable references. ErrLogUtils reads the "for" attribute of
 * exception-log nodes: it checks the attribute is well formed and decides which error targets a
 * node serves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalviRen;
using System.Xml;
using System.IO;
using System.Web;

namespace Bet.JellyPot
{
    /// <summary>
    /// Passes Cfg.Runtime to the base validator. Both public entry points store their
    /// skipOuterErrors argument in the inherited field before any check runs.
    /// </summary>
    internal class RuntimeConfigValidator : AConfigValidator
    {
        /// <summary>
        /// SecurePath names that may not be used. The LINQ Contains used against this array
        /// compares with the default string equality, which is ordinal. So, for example, "Files"
        /// does not match "files" here.
        /// </summary>
        private readonly string[] forbiddenSecurePaths = new string[] { "files", "imgs" };

        internal RuntimeConfigValidator() : base(Cfg.Runtime) { }

        /// <summary>
        /// Order of checks: domain registrations first, then the Settings/RunMode/Database
        /// structure, the login and notRights pages, Paths, SecurePaths, adminPath, the data
        /// directory, EmailForms and exception log targets. Each step adds messages and carries on,
        /// so earlier failures do not hide later ones.
        /// </summary>
        internal override void Verify(bool skipOuterErrors)
        {
            // Set before any check, so the value is in place for every AddOuterErr call made
            // below.
            this.skipOuterErrors = skipOuterErrors;

            Main_VerifyRegistrationTags();

            // runtime.config musí obsahovat právě jeden element Settings
            XmlNodeList nodes = RuntimeConfig.Current.GetNodes("/Settings");
            // Zero and several Settings elements get different messages. With two elements the
            // second message ends "(nyní obsahuje 2)".
            if (nodes.Count == 0) errs.Add("Runtime.config musí obsahovat právě jeden element Settings (nyní neobsahuje žádný).");
            if (nodes.Count > 1) errs.Add(string.Format("Runtime.config musí obsahovat právě jeden element Settings (nyní obsahuje {0}).", nodes.Count));

            nodes = RuntimeConfig.Current.GetNodes("/Settings/RunMode");
            if (nodes.Count == 0) errs.Add("Runtime.config musí obsahovat právě jeden element Settings/RunMode (nyní neobsahuje žádný).");
            if (nodes.Count > 1) errs.Add(string.Format("Runtime.config musí obsahovat právě jeden element Settings/RunMode (nyní obsahuje {0}).", nodes.Count));

            nodes = RuntimeConfig.Current.GetNodes("/Settings/Database");
            // The Xml variant keeps its data outside a database, so any Database element is
            // reported.
            if (nodes.Count > 0) errs.Add("Runtime.config pro JellyPot Xml nesmí obsahovat element Database.");

            // element pages - login
            nodes = RuntimeConfig.Current.GetNodes("/Settings/Pages/Page[@type=\"login\"]");
            // More than one login page is an error, but the existence check below still looks only
            // at the first definition.
            if (nodes.Count > 1) errs.Add("Runtime.config smí obsahovat nejvýše jednu definici pro Settings/Pages/Page[@type=\"login\"] (nyní obsahuje {0}).", nodes.Count);
            if (nodes.Count > 0)
            {
                // href is appended to Glob.AppPath and mapped to a physical file with
                // Server.MapPath. This needs a current HTTP request. A missing file is a
                // disk-state problem, so it is reported through AddOuterErr.
                string path = ((XmlElement)nodes[0]).Attributes["href"].Value;
                if (!File.Exists(HttpContext.Current.Server.MapPath(Glob.AppPath + path))) AddOuterErr(string.Format("Stránka {0} odkazovaná nastavením /Settings/Pages/Page[@type=\"login\"] neexistuje.", path));
            }

            // element pages - notRights
            nodes = RuntimeConfig.Current.GetNodes("/Settings/Pages/Page[@type=\"notRights\"]");
            if (nodes.Count > 1) errs.Add("Runtime.config smí obsahovat nejvýše jednu definici pro Settings/Pages/Page[@type=\"notRights\"] (nyní obsahuje {0}).", nodes.Count);
            if (nodes.Count > 0)
            {
                // Same existence check as for the login page, applied to the first notRights page.
                string path = ((XmlElement)nodes[0]).Attributes["href"].Value;
                if (!File.Exists(HttpContext.Current.Server.MapPath(Glob.AppPath + path))) AddOuterErr("Stránka {0} odkazovaná nastavením /Settings/Pages/Page[@type=\"notRights\"] neexistuje.", path);
            }

            // Paths
            Main_VerifyPaths();

            // SecurePaths
            Main_VerifySecurePaths();

            // custom paths
            Main_VerifyCustomPaths();

            // XmlData file
            Main_VerifyXmlDataFile();

            // EmailForms
            Main_VerifyEmailForms();

            // Exceptions
            Main_VerifyLogErrors();
        }

        /// <summary>
        /// Works in two phases. The first checks the raw Domain elements for their key attributes
        /// and key files. The second uses the parsed registrations from
        /// RegUtils.ReadAllRegistrations to check redirects, defaultPath and useSsl.
        /// </summary>
        private void Main_VerifyRegistrationTags()
        {
            // Only tests that at least one Domain exists. The loop below visits every Domain
            // element.
            XmlNode dn = RuntimeConfig.Current.GetNode("/Domains/Domain");
            if (dn == null)
            {
                errs.Add("Runtime.config musí obsahovat alespoň jeden element Domain (nyní neobsahuje žádný).");
            }

            // kontrola -let navai na registrace (element Domain)
            foreach (XmlNode domain in RuntimeConfig.Current.GetNodes("/Domains/Domain"))
            {
                string serverName = XmlUtils.Attribute(domain, "host");
                string key = XmlUtils.Attribute(domain, "registrationKey");
                string keyPath = XmlUtils.Attribute(domain, "registrationKeyPath");
                // Having both attributes is always an error. Having neither is an error only when
                // RegKey.IsRegKeys() is true. For example, key="" and keyPath="" with IsRegKeys()
                // false passes. The continue skips the file checks for a rejected domain.
                if ((key == "" && keyPath == "" && RegKey.IsRegKeys()) || (key != "" && keyPath != ""))
                {
                    errs.Add("Element Domain musí mít uveden jeden z atributů *registrationKey* nebo *registrationKeyPath* (registrace pro server *{0}*).", serverName);
                    continue;
                }
                if (keyPath != "")
                {
                    // A missing key file ends the checks for this domain, so no load is attempted
                    // for it.
                    if (!File.Exists(keyPath))
                    {
                        errs.Add("Soubor *{1}* odkazovaný atributem *registrationKeyPath* na disku neexistuje (registrace pro server *{0}*).", serverName, keyPath);
                        continue;
                    }

                    try
                    {
                        // The document is loaded only to prove the file is readable, well-formed
                        // XML, and is then discarded. The exception text is added to the message.
                        XmlDocument doc = new XmlDocument();
                        doc.Load(keyPath);
                    }
                    catch (Exception ex)
                    {
                        errs.Add("Soubor *{1}* odkazovaný atributem *registrationKeyPath* se nepodařilo načíst (registrace pro server *{0}*, vnitřní výjimka: {2}).", serverName, keyPath, ex.Message);
                    }
                }
            }

            RegKeyL[] regs = RegUtils.ReadAllRegistrations();

            // redirectTo
            foreach (RegKeyL reg in regs)
            {
                // kontrola existence zrove nastaven redirectTo
                if (reg.redirectTo != "")
                {
                    // "*" is rejected as a redirect target before the lookup. This also means "*"
                    // never reaches the target-existence message.
                    if (reg.redirectTo == "*")
                    {
                        errs.Add("Přesměrování pro doménu *{0}* nelze definovat pomocí znaku * (hvězdička).", reg.serverName);
                    }
                    else if (FindTargetRegistration(regs, reg) == null)
                    {
                        errs.Add("Doména *{0}* je přesměrována na doménu *{1}*, která není v seznamu uvedena.", reg.serverName, reg.redirectTo);
                    }

                    // cyklick test
                    RegKeyL r = reg;
                    // Follows the redirect chain for up to regs.Length+1 steps. A chain without a
                    // loop runs out (returns null) within regs.Length steps, so a non-null r means
                    // it loops. Example with a→b and b→a (2 entries): x=0 gives b, x=1 gives a,
                    // x=2 gives b; the loop stops at x=3 with r=b, so it is reported. A domain
                    // that only leads into such a loop is reported too.
                    for (int x = 0; r != null && x <= regs.Length; x++) r = FindTargetRegistration(regs, r);
                    if (r != null) errs.Add("Doména *{0}* je cyklicky přeměrována (přesměrování tvoří kruh).", reg.serverName);
                }
                // v defaultPath je potreba, aby zaino lomtkem
                if (reg.defaultPath != "" && !reg.defaultPath.StartsWith_ext("/", Case.Insenzitive))
                {
                    errs.Add("Cesta k výchozí stránce (atribut defaultPath=\"{1}\") v elementu Domain {0} musí být uvedena s počátečním lomítkem.", reg.serverName, reg.defaultPath);
                }
                // nelze kombinovat useSsl s pesmrovnm na jinou domnu
                if (reg.useSsl && reg.redirectTo != "")
                {
                    // useSsl is allowed only on domains that serve content themselves, not on ones
                    // that redirect elsewhere.
                    errs.Add("Atribut *useSsl* uvedený v registraci domény *{0}* nelze kombinovat s přesměrováním na jinou doménu (tj. s atributem redirectTo).", reg.serverName);
                }
            }
        }

        /// <summary>
        /// Linear search matching redirectTo to serverName with exact, case-sensitive ==. With
        /// duplicate server names, the first one wins. Returns null when there is no redirect or no
        /// matching registration, and the cycle test relies on that null to end a chain.
        /// </summary>
        protected RegKeyL FindTargetRegistration(RegKeyL[] regs, RegKeyL r)
        {
            if (r.redirectTo == "") return null;
            foreach (RegKeyL x in regs)
            {
                if (r.redirectTo == x.serverName) return x;
            }
            return null;
        }
        /// <summary>
        /// Only UnauthorizedAccessException becomes a message. Any other exception from
        /// EnsureDataDirectory escapes Verify.
        /// </summary>
        private void Main_VerifyXmlDataFile()
        {
            try
            {
                DbXUtils.EnsureDataDirectory();
            }
            catch (UnauthorizedAccessException ex)
            {
                errs.Add("Nelze vytvořit datový soubor: {0}", ex.Message);
            }
        }

        private void Main_VerifySecurePaths()
        {
            // nejvye jeden element SecurePaths
            int cnt = RuntimeConfig.Current.GetNodes("/SecurePaths").Count;
            // Several SecurePaths elements are reported, but the SecurePath query below still
            // collects children from all of them.
            if (cnt > 1) errs.Add("Runtime.config smí obsahovat nejvýše jeden element SecurePaths (nyní obsahuje {0}).", cnt);

            // kontrola existence uzlu SecurePaths/SecurePath
            XmlNodeList secPathsNodes = RuntimeConfig.Current.GetNodes("/SecurePaths/SecurePath");
            XmlNode trashNode = RuntimeConfig.Current.GetNode("/Settings/Paths/Trash/@path");
            string trashMethod = RuntimeConfig.Current.GetNodeValue("/Settings/Uploads/@trashMethod");
            // A trash path is required only when trashMethod equals "move" ignoring case and at
            // least one SecurePath exists. With any other method, or no SecurePath, a missing
            // Trash path is accepted.
            if (trashMethod.ToLower() == "move" && secPathsNodes.Count > 0 && trashNode == null)
            {
                errs.Add("Pokud runtime.config obsahuje SecurePaths, pak je potřeba určit i trashPath.");
            }

            // obsluha vybranch tag osttnch atribut elementu
            HashSet<string> names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (XmlElement el in secPathsNodes)
            {
                string name = el.Attributes["name"].Value;
                if (names.Contains(name)) errs.Add("Jméno *{0}* zabezpečené cesty (SecurePath) není jedinečné.", name);
                if (forbiddenSecurePaths.Contains(name)) errs.Add("Je použito nepovolené jméno zabezpečené cesty - *{0}*", name);
                names.Add(name);
            }

            // atribut path
            foreach (string name in names)
            {
                bool correct = true;

                SecurePathInfo secElement = SecurePathInfo.Get(name);
                // Any occurrence of "trash" in the raw path is rejected, ignoring case. That
                // includes a segment such as "Trashcan". A path rejected here skips the disk
                // probe.
                if (correct && secElement.rawPath.ToLower().Contains("trash")) { errs.Add("Cesta {0} uvedená v zabezpečené cestě *{1}* (SecurePaths/SecurePath) obsahuje zakázaný adresář *trash*.", secElement.rawPath, name); correct = false; }
                if (correct)
                {
                    // kontrola existence path
                    string pathName = string.Format("Cesta *{0}* uvedená v atributu *path* elementu SecurePath[{1}]", secElement.rawPath, secElement.name);
                    // The probe creates and deletes a temporary directory inside the path, so this
                    // check touches the disk.
                    VerifyUploadPath(secElement.rawPath, pathName);
                }
            }

            // atributy downloadPage a mapTo
            foreach (XmlElement el in secPathsNodes)
            {
                string path = el.Attributes["name"].Value;
                XmlNode downloadPageAtt = el.Attributes["downloadPage"];
                XmlNode mapToAtt = el.Attributes["mapTo"];

                // Exactly one of downloadPage and mapTo is required. Neither or both gives the
                // same message.
                if ((downloadPageAtt == null && mapToAtt == null) || (downloadPageAtt != null && mapToAtt != null)) errs.Add("U elementu SecurePath[{0}] musí být uvedený právě jeden z atributů *downloadPage* nebo *mapTo*.", path);
                else if (downloadPageAtt != null)
                {
                    string dp = downloadPageAtt.Value;
                    // "default" (exact case) is only rejected in Release mode. Any other value
                    // must start with "/" and exist on disk. The value is joined directly to
                    // Glob.LocalAppPath, with its leading slash acting as the separator.
                    if (Strings.Compare(dp, "default", Case.Senzitive))
                    {
                        if (Glob.runMode == RunMode.Release) errs.Add("Hodnota *default* pro atribut download page v elementu SecurePath[{0}] smí být použíta pouze v Debug módu.", path);
                    }
                    else if (!Strings.StartsWith_ext(dp, "/")) errs.Add("Cesta ke strance uvedené v atributu *downloadPage* elementu SecurePath[{0}] musí být uvedena absolutně z kořene prezentace, tj. musí začínat lomítkem.", path);
                    else if (!File.Exists(string.Format("{0}{1}", Glob.LocalAppPath, dp))) errs.Add("Stránka *{1}* uvedená v atributu *downloadPage* elementu SecurePath[{0}] na disku neexistuje.", path, dp);
                }
                else if (mapToAtt != null)
                {
                    string pathName = string.Format("Cesta *{0}* uvedená v atributu *mapTo* elementu SecurePath[{1}]", mapToAtt.Value, path);
                    // mapTo is checked only as a string by VerifyMapTo; no file-system access is
                    // made for it.
                    VerifyMapTo(mapToAtt.Value, pathName);
                }
            }
        }

        private void Main_VerifyCustomPaths()
        {
            // The admin path is optional. When present, Path.IsPathRooted accepts "/admin", and
            // also a drive path such as "C:\admin".
            XmlNode adminPath = RuntimeConfig.Current.GetNode("/Settings/Admin/@adminPath");
            if (adminPath != null)
            {
                if (!Path.IsPathRooted(adminPath.Value))
                    errs.Add("Cesta k administraci (adminPath) musí být uvedena absolutně z rootu prezentace, tj. začínat lomítkem.");
            }
        }

        /// <summary>
        /// Obsluha tag Paths/*
        /// </summary>
        private void Main_VerifyPaths()
        {
            // UpItems, Imgs and Files may carry both path and mapTo. Data, Trash and Temp are
            // checked for path only. Elements that are missing are skipped through the null checks
            // in the helpers.
            XmlNode el = RuntimeConfig.Current.GetNode("/Settings/Paths/UpItems");
            VerifyPathAndMapToInElement((XmlElement)el);
            el = RuntimeConfig.Current.GetNode("/Settings/Paths/Imgs");
            VerifyPathAndMapToInElement((XmlElement)el);
            el = RuntimeConfig.Current.GetNode("/Settings/Paths/Files");
            VerifyPathAndMapToInElement((XmlElement)el);
            el = RuntimeConfig.Current.GetNode("/Settings/Paths/Data");
            VerifyUploadPath((XmlElement)el);
            el = RuntimeConfig.Current.GetNode("/Settings/Paths/Trash");
            VerifyUploadPath((XmlElement)el);
            el = RuntimeConfig.Current.GetNode("/Settings/Paths/Temp");
            VerifyUploadPath((XmlElement)el);
        }

        /// <summary>
        /// Uses &amp;= so the path and mapTo checks both run and both report, even when the first
        /// fails. Only a path that passed, with no mapTo, gets the extra web-root checks below.
        /// </summary>
        private void VerifyPathAndMapToInElement(XmlElement el)
        {
            if (el == null) return;

            XmlAttribute pathAtt = el.Attributes["path"];
            XmlAttribute mapToAtt = el.Attributes["mapTo"];

            bool correct = true;
            if (pathAtt != null)
            {
                string pathName = string.Format("Cesta *{0}* uvedena v atributu path elementu *Paths/{1}*", pathAtt.Value, el.Name);
                correct &= VerifyUploadPath(pathAtt.Value, pathName);
            }
            if (mapToAtt != null)
            {
                string mapToName = string.Format("Cesta *{0}* uvedena v atributu mapTo elementu *Paths/{1}*", mapToAtt.Value, el.Name);
                correct &= VerifyMapTo(mapToAtt.Value, mapToName);
            }
            if (correct && pathAtt != null && mapToAtt == null)
            {
                string path = pathAtt.Value;
                bool pathBadWithoutMapTo = Path.GetPathRoot(path).Length != 1 || !IoPathUtils.IsInRoot(path) || path.Contains("/.") || path.Contains("\\.");
                if (pathBadWithoutMapTo)
                {
                    errs.Add("Pokud je cesta v atributu *path* elementu *Path/{0}* uvedena lokálně nebo obsahuje relativní část, pak je zapotřebí uvést i atribut *mapTo*.", el.Name);
                    correct = false;
                }
                else if (path.Contains("\\"))
                {
                    errs.Add("Cesta v atributu *path* elementu *Path/{0}* (pokud není uveden atribut mapTo) nesmí obsahovat obrácená lomítka.", el.Name);
                    correct = false;
                }
            }
        }
        /// <summary>
        /// Builds the message label for an element's path attribute and delegates the checks. The
        /// returned result is not used here.
        /// </summary>
        private void VerifyUploadPath(XmlElement el)
        {
            if (el == null) return;

            if (el.Attributes["path"] != null)
            {
                string pathName = string.Format("Cesta *{0}* uvedena v atributu path elementu *Paths/{1}*", el.Attributes["path"].Value, el.Name);
                VerifyUploadPath(el.Attributes["path"].Value, pathName);
            }
        }

        /// <summary>
        /// Zkontroluje uploadPath, vrti true, pokud je vpoku ok.
        /// </summary>
        private bool VerifyUploadPath(string path, string pathName)
        {
            bool correct = true;

            // Example: "D:\data\" passes the type check but fails on its trailing backslash.
            if (!IsPathTypeCorrect(path)) { errs.Add("{0} musí být uvedena absolutně (tj. začínat jednotkou) nebo absolutně z rootu webu (tj. s počátečním lomítkem).", pathName); correct = false; }
            else if (path.EndsWith_ext("/") || path.EndsWith_ext(@"\")) { errs.Add("{0} musí být uvedena bez koncového lomítka.", pathName); correct = false; }

            if (correct)
            {
                // The probe creates a uniquely named ".tmp" subdirectory under the resolved local
                // path and then deletes it recursively. Any exception is swallowed and counted as
                // "does not exist or is not writable".
                string fullLocalPath = IoPathUtils.CalcFullLocalPath(path);
                correct = false;
                try
                {
                    string d = Path.Combine(fullLocalPath, FileUtils.DirectoryTempName(fullLocalPath) + ".tmp");
                    Directory.CreateDirectory(d);
                    if (Directory.Exists(d))
                    {
                        Directory.Delete(d, true);
                        correct = true;
                    }
                }
                catch { }

                if (!correct) AddOuterErr("{0} neexistuje, nebo do ní nelze zapisovat.", pathName);
            }
            return correct;
        }

        /// <summary>
        /// Provede kontrolu uvedenou cestu v atributu *mapTo*.
        /// </summary>
        private bool VerifyMapTo(string mapTo, string mapToName)
        {
            bool correct = true;

            if (mapTo.Contains("\\")) { errs.Add("{0} nesmí obsahovat obrácená lomítka.", mapToName); correct = false; }
            else if (!mapTo.StartsWith("/")) { errs.Add("{0} musí být uvedena absolutně z rootu prezenatace (tj. s počátečním lomítkem).", mapToName); correct = false; }
            else if (mapTo.Contains("/.")) { errs.Add("{0} nesmí obsahovat relativní části.", mapToName); correct = false; }
            else if (mapTo.EndsWith_ext("/")) { errs.Add("{0} musí být uvedena bez koncového lomítka.", mapToName); correct = false; }

            return correct;
        }

        [HasTest("T_PathCorrect")]
        private static bool IsPathTypeCorrect(string path) { return Path.IsPathRooted(path) || path.StartsWith("."); }

        private void Main_VerifyEmailForms()
        {
            int cnt = RuntimeConfig.Current.GetNodes("/EmailForms").Count;
            // More than one EmailForms is reported, but checking continues over nodes from all of
            // them. Only zero EmailForms skips the server and form checks.
            if (cnt > 1) errs.Add("Runtime.config smí obsahovat nejvýše jeden element EmailForms (nyní obsahuje {0}).", cnt);
            if (cnt == 0) return;

            EF_VerifyServers();
            EF_VerifyForms();
        }

        private void EF_VerifyServers()
        {
            // Server names are unique ignoring case. A server without a name counts as "" and is
            // shown as "-default-". Two unnamed servers are therefore reported as duplicates.
            HashSet<string> names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (XmlElement smtp in RuntimeConfig.Current.GetNodes("/EmailForms/EmailServer"))
            {
                string name = XmlUtils.Attribute(smtp, "name");
                if (names.Contains(name)) errs.Add("Jméno *{0}* mailoveho serveru v části EmailForms není jedinečné.", name);
                names.Add(name);

                string nameTrunk = name == "" ? "-default-" : name;

                // A test-only server needs no smtp. Its from address is checked only when one is
                // given. A normal server must have both smtp and a valid from address.
                bool testOnly = Conv.ToBool(XmlUtils.Attribute(smtp, "testOnly"));
                if (!testOnly)
                {
                    string server = XmlUtils.AttributeNull(smtp, "smtp");
                    string from = XmlUtils.AttributeNull(smtp, "from");
                    if (Strings.IsNullOrEmpty(server)) errs.Add("Tag EmailServer *{0}* musi obsahovat atribut smtp s adresou serveru.", nameTrunk);
                    if (Strings.IsNullOrEmpty(from)) errs.Add("Tag EmailServer *{0}* musi obsahovat atribut from s adresou odesílatele.", nameTrunk);
                    else if (!Strings.IsEmail(from)) errs.Add("Tag EmailServer *{0}* obsahuje v atributu *from* neplatnou emailovou adresu ({1}).", nameTrunk, from);
                    
                }
                else
                {
                    string from = XmlUtils.AttributeNull(smtp, "from");
                    if (!Strings.IsNullOrEmpty(from) && !Strings.IsEmail(from)) errs.Add("Tag EmailServer *{0}* obsahuje v atributu *from* neplatnou emailovou adresu ({1}).", nameTrunk, from);
                }
            }
        }

        private void EF_VerifyForms()
        {
            // Form names are unique ignoring case. An empty server attribute means the default
            // server. Any other value must match an EmailServer name exactly.
            HashSet<string> names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (XmlElement form in RuntimeConfig.Current.GetNodes("/EmailForms/EmailForm"))
            {
                string name = form.Attributes["name"].Value;
                if (names.Contains(name)) errs.Add("Jméno *{0}* mailoveho formulare v části EmailForms není jedinečné.", name);
                names.Add(name);

                string server = XmlUtils.Attribute(form, "server");
                if (server == "")
                {
                    if (!isDefaultMailServerExists()) errs.Add("Pro emailovy formular *{0}* neni definován žádný mailový server (v části EmailForms chybí alespoň jeden tag EmailServer).", name);
                }
                else if (!IsMailServerExists(server)) errs.Add("Mailovy server *{1}* odkazovany formularem *{0}* neni definován (chybná hodnota atributu server).", name, server);
            }
        }

        private bool IsMailServerExists(string name)
        {
            // The name is placed inside a double-quoted XPath literal, so this match is
            // case-sensitive, unlike the duplicate-name check on servers.
            XmlNode serv = RuntimeConfig.Current.GetNode("/EmailForms/EmailServer[@name=\"{0}\"]", name);
            return serv != null;
        }

        /// <summary>
        /// Any EmailServer counts as an available default, named or not.
        /// </summary>
        private bool isDefaultMailServerExists()
        {
            var nodes = RuntimeConfig.Current.GetNodes("/EmailForms/EmailServer");
            var cnt = nodes.Count;
            return cnt > 0;
        }

        /// <summary>
        /// Checks only the email form definitions against site variables. It stores the flag first,
        /// as Verify does.
        /// </summary>
        internal void VerifyAgainstSiteConfig(bool skipOuterErrors)
        {
            this.skipOuterErrors = skipOuterErrors;
            VerifyMailFormAdresses();
        }

        /// <summary>
        /// For each definition, checks the attribute pairs first, then each non-empty *Var
        /// reference. A returned reason becomes {1} in the message and the reference itself becomes
        /// {2}.
        /// </summary>
        protected void VerifyMailFormAdresses()
        {
            foreach (EmailFormDefinition ed in EmailFormDefinition.GetAll())
            {
                VerifyEmails(ed);

                if (ed.toVar != "") { string s = VerifyFieldForMail(ed.toVar); if (s != null) errs.Add("Atribut *toVar* emailového formuláře *{0}* obsahuje chybný odkaz na proměnnou (*{2}* - {1}).", ed.name, s, ed.toVar); }
                if (ed.fromNameVar != "") { string s = VerifyFieldForMail(ed.fromNameVar); if (s != null) errs.Add("Atribut *fromNameVar* emailového formuláře *{0}* obsahuje chybný odkaz na proměnnou (*{2}* - {1}).", ed.name, s, ed.fromNameVar); }
                if (ed.replyToVar != "") { string s = VerifyFieldForMail(ed.replyToVar); if (s != null) errs.Add("Atribut *replyToVar* emailového formuláře *{0}* obsahuje chybný odkaz na proměnnou (*{2}* - {1}).", ed.name, s, ed.replyToVar); }
            }
        }

        protected void VerifyEmails(EmailFormDefinition ed)
        {
            // Values are trimmed for these pair checks, so a whitespace-only value counts as
            // absent. to/toVar need exactly one; fromName/fromNameVar and replyTo/replyToVar allow
            // at most one.
            if (ed.to.Trim() == "" && ed.toVar.Trim() == "") errs.Add("Tag EmailForm *{0}* musí mít uveden právě jeden z atributů *to* nebo *toVar*.", ed.name);
            if (ed.to.Trim() != "" && ed.toVar.Trim() != "") errs.Add("Tag EmailForm *{0}* musí mít uveden právě jeden z atributů *to* nebo *toVar*.", ed.name);
            if (ed.fromName.Trim() != "" && ed.fromNameVar.Trim() != "") errs.Add("Tag EmailForm *{0}* musí mít uveden nejvýše jeden z atributů *fromName* nebo *fromNameVar*.", ed.name);
            if (ed.replyTo.Trim() != "" && ed.replyToVar.Trim() != "") errs.Add("Tag EmailForm *{0}* musí mít uveden nejvýše jeden z atributů *replyTo* nebo *replyToVar*.", ed.name);

            if (ed.to != "" && !Strings.IsEmailList(ed.to)) errs.Add("Tag EmailForm *{0}* má v atributu *to* uvedenu neplatnou e-mailovou adresu.", ed.name);
        }

        /// <summary>
        /// Provede kontrolu odkazn proomnn v emailovch formulch.
        /// </summary>
        protected string VerifyFieldForMail(string name)
        {
            string[] varAndField = PathUtils.SplitVF(name);
            Variable v = null;
            try { v = Variable.Get(varAndField[0]); }
            catch (CmsVariableNameException) { return "proměnná není definována"; }

            VarPath vpath = VarPath.ParseFieldName(name);
            if (vpath.containsCollection) return "proměnná nesmí být součástí kolekce";
            // A resolved variable whose name differs from the requested part means the reference
            // went through a reference field.
            if (v.name != varAndField[0]) return "proměnná nesmí obsahovat referenční pole";

            // kontrola existence pole
            IField fld = v.GetField(varAndField[1], NotFoundMode.ReturnEmpty);
            if (fld.Type.isEmptyType) return "pole proměnné není definováno";
            if (!fld.Type.isTextType) return "pole proměnné musí být textového typu";
            if (v.varType[varAndField[1]].langDepend != LangDepend.Undepend) return "pole proměnné nesmí být jazykově závislé";

            return null;
        }

        /// <summary>
        /// LogFile and LogMail nodes are gathered into one list and checked the same way. An
        /// invalid "for" value produces a message that lists every allowed token.
        /// </summary>
        protected void Main_VerifyLogErrors()
        {
            List<XmlNode> nodes = new List<XmlNode>();
            foreach (XmlNode node in RuntimeConfig.Current.GetNodes("/Settings/Exceptions/LogFile")) nodes.Add(node);
            foreach (XmlNode node in RuntimeConfig.Current.GetNodes("/Settings/Exceptions/LogMail")) nodes.Add(node);

            foreach (XmlNode node in nodes)
            {
                string forAtt = XmlUtils.Attribute(node, "for");
                bool valid = ErrLogUtils.ForAttIsValid(forAtt);
                if (!valid)
                {
                    string validValues = Strings.Join(", ", ErrLogUtils.validForAttValues);
                    errs.Add(string.Format("Atribut *for* v uzlu *{0}* obsahuje nesrozumitelnou hodnotu *{1}*. Možné hodnoty jsou {2}.", node.Name, forAtt, validValues));
                }
            }
        }
    }

    /// <summary>
    /// validForAttValues and targets are parallel arrays: token i names target i.
    /// GetTargetsAsString depends on this alignment, so both arrays must change together.
    /// </summary>
    internal static class ErrLogUtils
    {
        public static readonly string[] validForAttValues = new string[] { "errs", "wrongTypes", "unvalidVars", "crawlers" };
        private static readonly ErrorTarget[] targets = new ErrorTarget[] { ErrorTarget.Main, ErrorTarget.WrongVarType, ErrorTarget.UnvalidVar, ErrorTarget.Crawler };

        /// <summary>
        /// XmlUtils.AttributeNull is used so that a missing attribute reaches the string overload
        /// as null, which has its own meaning there.
        /// </summary>
        public static bool ForAttIsSuitable(XmlElement x, ErrorTarget target)
        {
            string forAtt = XmlUtils.AttributeNull(x, "for");
            return ForAttIsSuitable(forAtt, target);
        }

        [HasTest("T1")]
        public static bool ForAttIsSuitable(string forAtt, ErrorTarget target)
        {
            bool suit = false;

            if (forAtt == null)
            {
                suit = target == ErrorTarget.Main || target == ErrorTarget.WrongVarType;
            }
            else if (forAtt == "")
            {
                suit = false;
            }
            else if (forAtt == "*")
            {
                suit = true;
            }
            else
            {
                string[] values = forAtt.SplitAndTrim(",");
                if (target == ErrorTarget.Main)
                {
                    suit = values.Contains("errs");
                }
                else if (target == ErrorTarget.WrongVarType)
                {
                    suit = values.Contains("wrongTypes");
                }
                else if (target == ErrorTarget.UnvalidVar)
                {
                    suit = values.Contains("unvalidVars");
                }
                else if (target == ErrorTarget.Crawler)
                {
                    suit = values.Contains("crawlers");
                }
            }
            return suit;
        }

        [HasTest("T2")]
        public static bool ForAttIsValid(string forAtt)
        {
            bool valid = false;

            if (forAtt == null)
            {
                valid = true;
            }
            else if (forAtt == "")
            {
                valid = true;
            }
            else if (forAtt == "*")
            {
                valid = true;
            }
            else
            {
                string[] validValues = ErrLogUtils.validForAttValues;
                string[] values = forAtt.SplitAndTrim(",");

                valid = true;
                foreach (string att in values)
                {
                    if (!validValues.Contains(att)) valid = false;
                }
            }

            return valid;
        }

        /// <summary>
        /// "" gives "none". Otherwise each target the value serves is listed in array order.
        /// Examples: null gives "errs, wrongTypes"; "crawlers,errs" gives "errs, crawlers"; "*"
        /// lists all four.
        /// </summary>
        public static string GetTargetsAsString(string forAtt)
        {
            if (forAtt == "") return "none";

            List<string> names = new List<string>();
            for (int i = 0; i < targets.Length; i++)
            {
                if (ForAttIsSuitable(forAtt, targets[i])) names.Add(validForAttValues[i]);
            }

            return Strings.Join(", ", names.ToArray());
        }
    }
}
