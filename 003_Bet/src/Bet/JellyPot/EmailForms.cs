using System;
using System.Collections.Generic;
using System.Web.UI;

using GalviRen;
using Bet.AppBase;

namespace Bet.JellyPot
{
    /// <summary>Definice jednoho Send e-mail formuláře.</summary>
    public class EmailFormDefinition
    {
        protected string _server;

        /// <summary>Identifikuje jedno z připojených EmailForms.</summary>
        public string name { get; protected set; }

        /// <summary>Pevně zadaný příjemce e-mailu.</summary>
        public string to { get; protected set; }

        /// <summary>Jméno proměnné odkud se má převzít příjemce e-mailu.</summary>
        public string toVar { get; protected set; }

        /// <summary>Vrací 'to', je-li zadáno, jinak hodnotu proměnné 'toVar'.</summary>
        public string CalculatedTo(Language lang)
        {
            // A fixed recipient takes precedence; the variable named by 'toVar' is read only when
            // 'to' is empty.
            if (to != "") return to;
            return Variable.GetVarField(toVar).Value(lang);
        }

        /// <summary>Pevně zadané jméno odesílatele e-mailu.</summary>
        public string fromName { get; protected set; }

        /// <summary>Jméno proměnné odkud se má převzít jméno odesílatele emailu.</summary>
        public string fromNameVar { get; protected set; }

        /// <summary>O nastavení 'fromName' nebo 'fromNameVar'.</summary>
        public string CalculatedFromName(Language lang)
        {
            // The fixed name wins over the variable. With both empty the sender name is the empty
            // string, not null.
            if (fromName != "") return fromName;
            else if (fromNameVar != "") return Variable.GetVarField(fromNameVar).Value(lang);
            return "";
        }

        /// <summary>Pevně zadaná adresa pro odpověď.</summary>
        public string replyTo { get; protected set; }

        /// <summary>Jméno proměnné odkud se má převzít adresa pro odpověď.</summary>
        public string replyToVar { get; protected set; }

        /// <summary>O nastavení 'replyTo' nebo 'replyToVar'.</summary>
        public string CalculatedReplyTo(Language lang)
        {
            // Same precedence as the sender name: the fixed address first, then the variable,
            // otherwise the empty string.
            if (replyTo != "") return replyTo;
            else if (replyToVar != "") return Variable.GetVarField(replyToVar).Value(lang);
            return "";
        }

        /// <summary>Definice e-mailového serveru; není-li server zadán, vrací výchozí server.</summary>
        public EmailServerDefinition server
        {
            get {
                // Null and empty both select the default server, so an absent attribute and a
                // blank one behave the same.
                if (_server == null || _server == "")
                    return EmailServerDefinition.GetDefaultServer();
                else
                    return EmailServerDefinition.GetServer(_server);
            }
        }

        /// <summary>Metoda pro získání instance EmailFormDefinition. Nenajde-li definici, vyhodí výjimku.</summary>
        public static EmailFormDefinition GetDefinition(string name)
        {
            return GetDefinition(name, NotFoundMode.ThrowException);
        }

        /// <summary>Metoda pro získání instance EmailFormDefinition. Dle zvoleného typu hledání vrátí null nebo vyhodí výjimku.</summary>
        public static EmailFormDefinition GetDefinition(string name, NotFoundMode mode)
        {
            System.Xml.XmlNode xI = RuntimeConfig.Current.GetNode("/EmailForms/EmailForm[@name=\"{0}\"]", name);

            // Null mode lets callers probe for a form without catching NotFoundException.
            if (xI == null && mode == NotFoundMode.Null) return null;

            if (xI == null && mode == NotFoundMode.ThrowException) 
                throw new NotFoundException("EmailForm name={0} není v rámci runtime.config definován.", name);

            return new EmailFormDefinition(xI);
        }

        /// <summary>Kontroluje, je-li daná definice v rámci runtime.config definována.</summary>
        public static bool IsExists(string name)
        {
            System.Xml.XmlNode xI = RuntimeConfig.Current.GetNode("/EmailForms/EmailForm[@name=\"{0}\"]", name);
            return xI != null;
        }

        /// <summary>Je-li v runtime.config alespoň jeden EmailForm, pak je tato metoda rovna 'true'.</summary>
        public static bool IsAnyFormDefined()
        {
            System.Xml.XmlNodeList xL = RuntimeConfig.Current.GetNodes("/EmailForms/EmailForm");
            return xL.Count > 0;
        }
        

        /// <summary>
        /// Naplní do e-mailu hodnoty.
        /// </summary>
        public void FillInto(Language lang, Mail m)
        {
            // Only the recipient, sender name and reply-to are set here. The server is chosen
            // separately through 'server'.
            m.to = CalculatedTo(lang);
            m.fromName = CalculatedFromName(lang);
            m.replyTo = CalculatedReplyTo(lang);
        }

        /// <summary>Načte definici z konfiguračního uzlu.</summary>
        protected EmailFormDefinition(System.Xml.XmlNode x)
        {
            // Attributes are copied raw. Fixed values and variable names are resolved only in the
            // Calculated* methods, per language.
            name = XmlUtils.Attribute(x, "name");
            to = XmlUtils.Attribute(x, "to");
            _server = XmlUtils.Attribute(x, "server");
            fromName = XmlUtils.Attribute(x, "fromName");
            toVar = XmlUtils.Attribute(x, "toVar");
            fromNameVar = XmlUtils.Attribute(x, "fromNameVar");
            replyTo = XmlUtils.Attribute(x, "replyTo");
            replyToVar = XmlUtils.Attribute(x, "replyToVar");
        }

        /// <summary>Vrací pole všech definovaných Email forms.</summary>
        internal static EmailFormDefinition[] GetAll()
        {
            List<EmailFormDefinition> l = new List<EmailFormDefinition>();
            // Every EmailForm element gets its own new definition, in the order GetNodes returns
            // them.
            foreach (System.Xml.XmlElement x in RuntimeConfig.Current.GetNodes("/EmailForms/EmailForm")) {
                l.Add(new EmailFormDefinition(x));
            }
            return l.ToArray();
        }
    }
}
