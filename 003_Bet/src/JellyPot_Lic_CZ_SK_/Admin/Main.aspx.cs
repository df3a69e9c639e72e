using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Bet.AppBase.UI;
using Bet.JellyPot;
using GalviRen;

namespace Bet.JellyPot.Admin
{
    /// <summary>
    /// Hlavní správa CMS. Hlavní stránka formulářů na editaci dat
    /// Vysvětlení proměnných z QueryStringu
    /// v - variable path - cesta k proměnné, která se má zobrazit
    /// c - custom control name - jméno control
    /// s - spammer - jméno spammeru
    /// </summary>
    public partial class Main : System.Web.UI.Page
    {

        /// <summary>
        /// Kept in ViewState because a dynamically loaded control must be loaded again on every
        /// postback. It stays empty when no main control was chosen.
        /// </summary>
        protected string mainControlPath
        {
            get { return Conv.ToString(ViewState["mainControlName"]); }
            set { ViewState["mainControlName"] = value; }
        }

        protected override void OnLoad(EventArgs e)
        {
            PageUtils.Expires();

            if (!Glob.IsAdminEnabled) LoginUtils.LogOff();

            if (!Glob.User.rights.isEditor) SecureUtils.DenyAdmin();

            // Only the first request reads the query string. Postbacks rebuild from the saved path
            // instead.
            if (!Page.IsPostBack)
            {
                UrciHlavniControl();
            }
            else
            {
                //v postbacku se pokaždé načítá hlavní control
                if (!String.IsNullOrEmpty(mainControlPath))
                {
                    // The same path is loaded so the control tree matches the one built on the
                    // first request.
                    Control oMainControl = LoadControl(mainControlPath);
                    divPlace.Controls.Add(oMainControl);
                }

                SpamMain.SpammerPostback();
            }
        }

        /// <summary>
        /// Keys are tried in this order: custom control c, then spammer, then root collection in v,
        /// then variable in v or the empty variable of collection a, then warning w. The first
        /// match returns, and later keys are ignored.
        /// </summary>
        protected void UrciHlavniControl()
        {
            //vlastní control
            string customControlKey = Conv.ToStringN(Page.Request.QueryString["c"]);
            Custom customControlDef = null;
            if (customControlKey != "") customControlDef = Custom.GetDefinition(customControlKey);

            if (customControlDef != null)
            {
                // Rights are checked before the path is stored and the control is loaded.
                if (!Glob.User.HaveRights(customControlDef.allowEditFor, customControlDef.denyEditFor)) SecureUtils.DenyAdmin();

                mainControlPath = String.Format("{0}{1}", Glob.AppPath, customControlDef.control);

                Control oMainControl = LoadControl(mainControlPath);
                divPlace.Controls.Add(oMainControl);

                return;
            }

            //spammer
            string spamName = SpamMain.CurrentSpamName();
            if (spamName != "")
            {
                mainControlPath = SpamMain.GetMainControl(spamName);
                // With no control for the spammer nothing is loaded, but the method still returns,
                // so v is never read.
                if (mainControlPath != null)
                {
                    Control oMainControl = LoadControl(mainControlPath);
                    divPlace.Controls.Add(oMainControl);
                }

                return;
            }

            string varPathQSV = Conv.ToStringN(Page.Request.QueryString["v"]);
            varPathQSV = PathUtils.PrelozNaZavorky(varPathQSV);


            //kolekce formulář
            if (varPathQSV != "")
            {
                try
                {
                    // A path that is not a collection throws CmsVariableNameException. It is
                    // caught so the same path can be tried as a variable. A non-root collection
                    // also falls through to that step.
                    Collection col = Collection.GetEmpty(varPathQSV);
                    if (col.isRootCollection)
                    {
                        // Spammer collections return without loading anything, and mainControlPath
                        // stays unset.
                        if (SpamMain.IsSpammerVariable(col.colName)) return;

                        mainControlPath = "Controls/CollectionForm.ascx";

                        CollectionForm mainControl = (CollectionForm)LoadControl(mainControlPath);
                        divPlace.Controls.Add(mainControl);
                        // The control is bound only after it has been added to divPlace.
                        mainControl.BindRootCollection(col);

                        return;
                    }
                }
                catch (CmsVariableNameException)
                {
                    //this path is not collection, it can be variable
                }
            }


            //zjištění variable pro formulář
            Variable variable = null;
            if (varPathQSV != "")
            {
                try
                {
                    variable = Variable.Get(varPathQSV);
                }
                catch (CmsVariableNameException)
                {
                    //mozna je v QS kolekce
                }
            }

            // Query string key a is read only when v yields no variable.
            if (variable == null)
            {
                //v QueryStringu není proměnná, jedná se o kolekci
                //tak je možné, že v QS v je prázdno a QS a existuje. V tom případě je tu proměnná zárověň pro editaci
                //tak se vezme samá kolokce a v ní je empty proměnná. Pokud v kolekci není ani empty proměnná => narazim na vjimku a
                //tou se to šeptne tam dole
                string anotherPathQSA = Conv.ToStringN(Page.Request.QueryString["a"]);
                anotherPathQSA = PathUtils.PrelozNaZavorky(anotherPathQSA);

                if (anotherPathQSA != "")
                {
                    try
                    {
                        Collection col = Collection.GetEmpty(anotherPathQSA);
                        variable = col.GetEmptyVariable(Glob.Lang);
                    }
                    catch (CmsVariableNameException) { }
                }
            }

            //hlavní control v rámci varieble
            if (variable != null && variable.varType.customControl != "")
            {
                mainControlPath = String.Format("{0}{1}", Glob.AppPath, variable.varType.customControl);

                Control oMainControl = LoadControl(mainControlPath);
                divPlace.Controls.Add(oMainControl);
            }

            //hlavní stranka s formulářem
            else if (variable != null)
            {
                if (SpamMain.IsSpammerVariable(variable.parentColName)) return;

                mainControlPath = "Controls/VariableForm.ascx";

                VariableForm mainControl = (VariableForm)LoadControl(mainControlPath);
                divPlace.Controls.Add(mainControl);

                mainControl.BindVariable(variable);
            }
            
            //w - warning - upozornění pro správce
            else if (Conv.ToInt(Page.Request.QueryString["w"]) == 1)
            {
                mainControlPath = "Controls/EmptyForm.ascx";

                EmptyForm mainControl = (EmptyForm)LoadControl(mainControlPath);
                divPlace.Controls.Add(mainControl);
            }
        }
    }
}
