/*
 * Serves one fragment of a page as an AJAX response. During Init the control compares its action
 * with the request's "ajax" query parameter, then either hides itself or registers with AjaxUtils,
 * which later calls GetContent. The content is a JSON object when a child is a JSON control,
 * otherwise the rendered markup. Data binding inside sees a single item whose DataItem is the
 * container variable, which is resolved from the query string with expect as the fallback.
 */
using System;
using System.Web.UI;
using System.Web;
using System.Resources;
using GalviRen;
using Bet.AppBase.UI;

namespace Bet.JellyPot.UI
{
	public class AjaxContent : BaseElem, IContainer, IDataContainer, INamingContainer
	{
		protected Variable _var;

		#region IContainer Members
		public ContainerSource bindTo {
			get {
				return ContainerSource.firstVar;
			}
		}

		public Variable ContainerVariable {
			get {
				// Resolved once per instance and cached in _var, so DataItem reads during binding
				// reuse it.
				if (_var == null) _var = GetContainerVariable();
				return _var;
			}
		}

		#endregion


		#region Atributy
		public string query {
			get;
			set;
		}

		public string expect {
			get;
			set;
		}

		public string action {
			get;
			set;
		}

        public string key {
            get;
            set;
        }

        [Obsolete]
        public string name {
            get { return key; }
            set { key = value;  }
        }

		#endregion

		#region IDataContainer Members

		public object DataItem {
			get {
				return ContainerVariable;
			}
		}

		/// <summary>
		/// Fixed at index 0 and type Item, so the control acts as a one-row data container for
		/// binding expressions.
		/// </summary>
		public int ItemIndex {
			get {
				return 0;
			}
		}

		public System.Web.UI.WebControls.ListItemType ItemType {
			get {
				return System.Web.UI.WebControls.ListItemType.Item;
			}
		}

		#endregion

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			if (Glob.runMode == RunMode.Debug) CheckDefinition();

			string action_request = Conv.ToStringN(Page.Request.QueryString["ajax"]);
			// The match is case-insensitive, so ?ajax=Detail selects a control with
			// action="detail"; non-matching controls are hidden.
			if (Strings.Compare(action, action_request, Case.Insenzitive)) {
                AjaxUtils.RegisterForResponse(this);
			} else {
				Visible = false;
			}


		}

        internal JsValue GetContent()
        {
            DataBind();
            // One JSON-capable child is enough to switch the whole result to a JSON object built
            // from all children.
            foreach (Control c in this.Controls) {
                if (c is IJsonControl) return AjaxUtils.GetJsonContent(this.Controls);
            }
            return RenderUtils.Render(this);
        }

		protected virtual Variable GetContainerVariable() {
			string queryParamName = query;
			// The parameter name defaults to "v" when query is null or empty.
			if (queryParamName == null || queryParamName == "") queryParamName = "v";
			string var = Page.Request.QueryString[queryParamName];
			if (var != null) var = var.PrelozNaZavorky();
			Variable result = null;
			try {
				result = Variable.Get(var);
			} catch {
			}
			// Only an absent parameter falls back to the expect variable, and that fallback skips
			// the type check. A present parameter whose lookup threw or found nothing reaches
			// CheckVariableType with null.
			if (result == null && var == null) {
				return Variable.Get(expect);
			} else {
				ContainerUtils.CheckVariableType(this, result);
			}
			return result;
		}

        /// <summary>
        /// Requires action, key and expect, and expect must resolve to a defined variable; the
        /// message for a missing key names its obsolete alias, name.
        /// </summary>
        protected void CheckDefinition()
        {
            if (Strings.IsNullOrEmpty(action)) throw new CmsException("Control AjaxContent musí mít zadán atribut *action*. ({0})", ControlUtils.AspContainer(this));
            if (Strings.IsNullOrEmpty(key)) throw new CmsException("Control AjaxContent musí mít zadán atribut *name*. ({0})", ControlUtils.AspContainer(this)); 
            if (Strings.IsNullOrEmpty(expect)) throw new CmsException("Control AjaxContent musí mít určen atribut Default. ({0})", ControlUtils.AspContainer(this));
            Variable v = null;
			try {
				v = Variable.Get(expect);
			} catch (CmsVariableNameException e) {
				throw new CmsVariableNameException(e,"Control AjaxContent: Hodnota atributu Default=\"{0}\" není jméno definované proměnné. ({1})", expect, ControlUtils.AspContainer(this));
			}
			if (v == null) throw new CmsException("Control AjaxContent: Hodnota atributu Default=\"{0}\" není jméno definované proměnné. ({1})", expect, ControlUtils.AspContainer(this));
        }


    }
}
