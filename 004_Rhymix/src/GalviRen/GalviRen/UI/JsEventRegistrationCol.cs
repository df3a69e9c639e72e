using GalviRen;
using System;
using System.Collections.Generic;

namespace Bet.AppBase.UI
{
    /// <summary>
    /// Registrace JS pro eventy elementů na WEBové stránce.
    /// </summary>
    class JsEventRegistrationCol
    {
        #region Type and private Members

        /// <summary>
        /// Prvek jedné registrace.
        /// </summary>
        protected struct JsEventRegistration
        {
            public string eventName;
            public Bet.AppBase.UI.JsPriority priority;
            public string JsCode;

            public JsEventRegistration(string eventName, Bet.AppBase.UI.JsPriority priority, string code)
            {
                this.eventName = eventName;
                this.priority = priority;
                this.JsCode = code;
            }

            /// <summary>
            /// Zjištění jestli se prvky shodují.
            /// </summary>
            /// <param name="jse"></param>
            /// <returns></returns>
            public bool isSame(JsEventRegistration jse)
            {
                return Strings.Compare(jse.eventName, this.eventName, Case.Senzitive)
                    && jse.priority == this.priority && Strings.Compare(jse.JsCode, this.JsCode, Case.Senzitive);
            }
        }

        /// <summary>
        /// Jednotlivé registrace.
        /// </summary>
        protected List<JsEventRegistration> _al;

        #endregion Type and private Members
        #region Common methods.

        /// <summary>
        /// Přidá naústrojovaný javascript do registrací.
        /// </summary>
        /// <param name="eventName"></param>
        /// <param name="priority"></param>
        /// <param name="jsCode"></param>
        /// <param name="args"></param>
        public void Add(string eventName, JsPriority priority, string jsCode, params object[] args)
        {
            this.Add(eventName, priority, string.Format(jsCode, args));
        }
        /// <summary>
        /// Přidá naústrojovaný javascript do registrací. Jen poku ještě takový není.
        /// </summary>
        /// <param name="eventName"></param>
        /// <param name="priority"></param>
        /// <param name="jsCode"></param>
        /// <param name="args"></param>
        public void AddOnce(string eventName, JsPriority priority, string jsCode, params object[] args)
        {
            this.AddOnce(eventName, priority, string.Format(jsCode, args));
        }
        /// <summary>
        /// Přidá javascript do registrací.
        /// </summary>
        /// <param name="eventName"></param>
        /// <param name="priority"></param>
        /// <param name="jsCode"></param>
        public void Add(string eventName, JsPriority priority, string jsCode)
        {
            if (this._al == null)
                this._al = new List<JsEventRegistration>();
            this._al.Add(new JsEventRegistration(eventName.ToLower(), priority, jsCode));
        }
        /// <summary>
        /// Přidá javascript do registrací. Jen poku ještě takový není.
        /// </summary>
        /// <param name="eventName"></param>
        /// <param name="priority"></param>
        /// <param name="jsCode"></param>
        public void AddOnce(string eventName, JsPriority priority, string jsCode)
        {
            if (this._al == null)
                this._al = new List<JsEventRegistration>();
            JsEventRegistration r1 = new JsEventRegistration(eventName.ToLower(), priority, jsCode);
            foreach (JsEventRegistration r2 in this._al)
                if (r1.isSame(r2)) return;
            this._al.Add(r1);
        }

        #endregion Common methods.
        #region Get methods.

        /// <summary>
        /// Jsou vložené nějaké registrace?
        /// </summary>
        /// <returns></returns>
        public bool IsEvents
        {
            get { return (this._al != null && this._al.Count > 0); }
        }

        /// <summary>
        /// Vrací seznam událostí pro které přos javascript.
        /// </summary>
        public string[] Events
        {
            get
            {
                if (this._al == null)
                    return new string[0];
                List<string> ret = new List<string>();
                foreach (JsEventRegistration jsReg in _al)
                {
                    if (!ret.Contains(jsReg.eventName))
                        ret.Add(jsReg.eventName);
                }
                return ret.ToArray();
            }
        }

        /// <summary>
        /// Sestaví kombinovaný kód pro události.
        /// </summary>
        /// <param name="eventName"></param>
        /// <returns></returns>
        public string GetEventCode(string eventName)
        {
            if (this._al == null)
                return null;
            List<string> ret = new List<string>();
            foreach (JsEventRegistration jsReg in this._al)
                if (jsReg.priority == JsPriority.First && Strings.Compare(jsReg.eventName, eventName, Case.Insenzitive))
                    ret.Add(jsReg.JsCode);
            foreach (JsEventRegistration jsReg in this._al)
                if (jsReg.priority == JsPriority.Normal && Strings.Compare(jsReg.eventName, eventName, Case.Insenzitive))
                    ret.Add(jsReg.JsCode);
            foreach (JsEventRegistration jsReg in this._al)
                if (jsReg.priority == JsPriority.Last && Strings.Compare(jsReg.eventName, eventName, Case.Insenzitive))
                    ret.Add(jsReg.JsCode);
            return string.Join(" ", ret.ToArray());
        }

        #endregion Get methods.
    }
}
