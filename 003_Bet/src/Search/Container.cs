/*
 * Binds a container control to the variable of the current search result and exposes that variable
 * as its DataItem, so controls nested inside it bind against the variable rather than the result.
 * GetVariable reads the enclosing data container's item, requires it to be a SearchResult, and
 * keeps the result's variable only when its type path equals that of the variable named by
 * Default; otherwise the container is hidden. DataBind runs once, either when called directly or
 * from PreRender, and shows the container only when a variable was found. In development run mode
 * the Default name is checked before the lookup.
 */
using System;
using GalviRen;
using System.Web.UI;
using System.Web.UI.WebControls;
using Bet.AppBase.UI;
using Bet.JellyPot.Search;

namespace Bet.JellyPot.UI.Search
{
	public class Container: BaseElem, INamingContainer, IContainer, IDataContainer
	{
		/// <summary>
		/// Cached result of GetVariable; stays null when the result's type path does not match.
		/// </summary>
		protected	Variable	_var;
		protected	string		_defaultVarName;
		protected	bool		_isDataBinded;
		/// <summary>
		/// Set once GetVariable has run, so later calls return the cached _var without repeating
		/// the lookup or the checks.
		/// </summary>
		protected	bool		_isVariableSetted;

		#region parametry a vlastnosti

		public ContainerSource bindTo
		{
			get { return ContainerSource.firstVar; }
		}

		/// <summary>
		/// This and the next four properties are aliases that all read and write the same Default
		/// variable name.
		/// </summary>
		public string defaultVarName { get { return Conv.ToStringN(_defaultVarName); } set { _defaultVarName = value; } }
		public string DefaultVariable { get { return Conv.ToStringN(_defaultVarName); } set { _defaultVarName = value; } }
		public string DefaultVar { get { return Conv.ToStringN(_defaultVarName); } set { _defaultVarName = value; } }
		public string Default { get { return Conv.ToStringN(_defaultVarName); } set { _defaultVarName = value; } }

		//podpora pro více jmen atributu která je vykryta stow podporou
		public string expect { get { return Conv.ToStringN(_defaultVarName); } set { _defaultVarName = value; } }

		public string Tag { get { return _tag; } set { _tag = value; } }

		public Variable ContainerVariable
		{
			get
			{
				Variable v = GetVariable();
				return v;
			}
		}

		public object DataItem
		{
			get { return ContainerVariable; }
		}

		/// <summary>
		/// Fixed at 0; the container wraps a single variable.
		/// </summary>
		public int ItemIndex
		{
			get { return 0; }
		}

		public ListItemType ItemType
		{
			get { return ListItemType.Item; }
		}

		#endregion parametry a vlastnosti

		#region Instalace
		public Container()
			: base()
		{
			_tag = "";		//výchozí hodnota je zabezpečena v podtřídě
			this.EnableViewState = true;
		}
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			if (!_isDataBinded)
				DataBind();
		}

		public override void DataBind()
		{
			// Repeated calls return here, including the one from OnPreRender after an explicit
			// DataBind.
			if (this._isDataBinded)
				return;
			this._isDataBinded = true;
			Variable v = GetVariable();
			if (v == null)
			{
				Visible = false;
			}
			else
			{
				Visible = true;
				base.DataBind();
			}
		}
		#endregion Instalace

		//zajistí získání proměnné do které je vázaný tento container
		protected Variable GetVariable()
		{
			if (_isVariableSetted)
				return _var;
			if (Glob.runMode == RunMode.Development)
				TestDefaultNames();

			//získej data-item
			object item = null;
			{
				IDataContainer dc = Bet.AppBase.UI.ControlUtils.DataContainer(this);
				if (dc != null)
					item = dc.DataItem;
			}
			if (item != null && item is SearchResult)
			{
				SearchResult sr = (SearchResult)item;
				Variable p = Variable.Get(this.DefaultVariable);
				// On a type path mismatch _var stays null, so DataBind then hides the container as
				// well.
				if (sr.v.varPath.typePath == p.varPath.typePath)
					this._var = sr.v;
				else
					Visible = false;
			}
			else
				throw new CmsException("Control Search.Container musí být umístěn v rámci SearchSimpleRepeateru.");
			//konec
			_isVariableSetted = true;
			return _var;
		}

		/// <summary>
		/// Rejects an empty Default, and a name that Variable.Get rejects or resolves to null, with
		/// the name and the page location in the message.
		/// </summary>
		protected void TestDefaultNames()
		{
			if (this.defaultVarName == "")
				throw new CmsArgumentException("Control Search.Container musí mít určen atribut Default. ({0})", ControlUtils.AspContainer(this));
			Variable v = null;
			try
			{
				v = Variable.Get(this._defaultVarName);
			}
			catch (CmsVariableNameException ei)
			{
				throw new CmsVariableNameException(ei, "Control Search.Container: Hodnota atributu Default=\"{0}\" není jméno definované proměnné. ({1})",
					this._defaultVarName, ControlUtils.AspContainer(this));
			}
			if (v == null)
				throw new CmsVariableNameException("Control Search.Container: Hodnota atributu Default=\"{0}\" není jméno definované proměnné. ({1})",
					this._defaultVarName, ControlUtils.AspContainer(this));
		}
	}
}
