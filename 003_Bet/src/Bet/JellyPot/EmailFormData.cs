using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;

using GalviRen;

namespace Bet.JellyPot
{
    /// <summary>Vstupní parametry pro Send e-mail formuláře.</summary>
    public class EmailFormData : IEnumerable<string>
    {
        #region Atachment

        /// <summary>
        /// Drží informaci o atachments.
        /// </summary>
        public class Attachment
        {
            /// <summary>Jméno zasílaného souboru (filename), jak má být zobrazeno v e-mailu.</summary>
            public string fileName { get; }

            /// <summary>Lokální cesta do systému souborů k odesílanému souboru.</summary>
            [Obsolete("Use fullLocalName instead.")]
            public string fullLocalPath {
                // This is an alias kept for old callers; it returns the same value.
                get { return fullLocalName; }
            }

            /// <summary>Lokální cesta do systému souborů k odesílanému souboru.</summary>
            public string fullLocalName { get; }

            /// <summary>Vytvoří přílohu.</summary>
            public Attachment(string fileName, string fullLocalName)
            {
                this.fileName = fileName;
                this.fullLocalName = fullLocalName;
            }
        }

        #endregion

        #region VARIABLES

        /// <summary>
        /// _data keeps one value per name, compared case-insensitively. _fieldNames keeps the order
        /// of adding and may repeat names.
        /// </summary>
        protected Dictionary<string, string> _data;
        protected List<string> _fieldNames;
        protected List<Attachment> _atts;

        #endregion

        #region INDEXER

        /// <summary>Vrací hodnotu formulářového pole z dat.</summary>
        public string this[string fieldName]
        {
            get
            {
                // A missing field gives null rather than an exception. This matches a field added
                // with a null value, so use HasKey to tell them apart.
                if (!_data.ContainsKey(fieldName)) return null;
                return _data[fieldName];
            }
        }

        #endregion

        #region ADD

        /// <summary>Přidává hodnotu do dat. Pozicí v kolekci je pozice pole ve formuláři.</summary>
        /// <param name="fieldName">jméno pole</param>
        /// <param name="value">hodnota za daným jménem (i pro pole bez hodnoty)</param>
        public void Add(string fieldName, string value)
        {
            // Adding a name again overwrites its value but lists the name twice. Both entries then
            // read the last value.
            _data[fieldName] = value;
            _fieldNames.Add(fieldName);
        }

        #endregion

        #region CONDITIONS

        /// <summary>Obsahuje data předané metodou klíče (jméno pole)?</summary>
        public bool HasKey(string fieldName)
        {
            return _data.ContainsKey(fieldName);
        }

        #endregion

        /// <summary>Vrací enumerátor jmen polí v pořadí přidání.</summary>
        public IEnumerator<string> GetEnumerator()
        {
            return _fieldNames.GetEnumerator();
        }

        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return _fieldNames.GetEnumerator();
        }

        /// <summary>Vytvoří prázdná data formuláře.</summary>
        public EmailFormData()
        {
            // "Email" and "email" share one value, but the enumeration keeps each spelling as
            // added.
            _data = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            _fieldNames = new List<string>();
        }

        /// <summary>Přidá přílohu.</summary>
        /// <param name="fileName">jméno souboru, jak má být zobrazeno v e-mailu</param>
        /// <param name="fullLocalName">cesta ke skutečnému umístění souboru</param>
        public void AddAtt(string fileName, string fullLocalName)
        {
            Attachment att = new Attachment(fileName, fullLocalName);
            // The list is created on the first attachment only.
            if (_atts == null) _atts = new List<Attachment>();

            _atts.Add(att);
        }

        /// <summary>Vrátí atachmenty.</summary>
        /// <returns>Atts</returns>
        public Attachment[] GetAtts()
        {
            // With no attachment added this returns null, not an empty array. Otherwise it returns
            // a new array each call.
            if (_atts == null) { return null; }
            return _atts.ToArray();
        }
    }
}
