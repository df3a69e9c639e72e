/*
 * Renders an anchor element whose href is built from the variable of the search result it is
 * placed in. Binding runs once, on DataBinding or else on PreRender, and throws if the container's
 * data item is not a SearchResult. The variable's type definition is followed through its takeAs
 * chain, an {arg} in the anchor text is filled from a field, and the URL comes from the rewrite
 * module.
 */
using System;
using Bet.AppBase.UI;
using Bet.JellyPot.Search;
using GalviRen;

namespace Bet.JellyPot.UI.Search
{
	public class RpLink : BaseElem
	{
		protected	bool	_isDataBinded;

		public RpLink()
		{
			this._tag = "a";
			this._selfClosing = false;
			this._isDataBinded = false;
		}
		protected override void OnPreRender(EventArgs e)
		{
			if (!_isDataBinded)
				PripojData();
		}
		protected override void OnDataBinding(EventArgs e)
		{
			//nejtypičtější volání
			if (!_isDataBinded)
				PripojData();
		}

		protected void PripojData()
		{
			_isDataBinded = true;
			//získej data-item
			object item = null;
			{
				IDataContainer dc = Bet.AppBase.UI.ControlUtils.DataContainer(this);
				if (dc != null)
					item = dc.DataItem;
			}
			if (item != null && item is SearchResult)
			{
				SearchResult r = (SearchResult)item;
				Variable v = r.v;

				PageMapConfig.TypeDefinition typDef = PageMapConfig.TypeDefinition.GetForType(v.varType.name, LangControlUtils.GetLangForControl(this));

				//přepisuj proměnnou dokud zcela neodpovídá typu
				while (typDef.takeAs != "")
				{
					// A takeAs starting with a dot is appended to the current variable's name, any
					// other value names a variable outright; the loop ends when a definition has
					// an empty takeAs.
					if (Strings.StartsWith_ext(typDef.takeAs, ".", Case.Insenzitive))
						v = Variable.Get(v.name + typDef.takeAs);
					else
						v = Variable.Get(typDef.takeAs);
					typDef = PageMapConfig.TypeDefinition.GetForType(v.varType.name, LangControlUtils.GetLangForControl(this));
				}
				String anchor = typDef.anchor;
				if (anchor.Contains("{arg}"))
				{
					IField iArg = null;
					try
					{
						// The argument field is read from the original result variable, not the
						// rewritten one; if the lookup throws or returns null, the field is looked
						// up by the concatenated name instead.
						iArg = r.v.GetField(typDef.argField);
					}
					catch { }
					if (iArg == null)
						iArg = Variable.GetVarField(r.v.name + typDef.argField);
					String arg = iArg.FormatedValue(LangControlUtils.GetLangForControl(this), null);
					anchor = anchor.Replace("{arg}", arg);
				}
				// An empty linkTo or "." keeps the current variable, while ".none" passes no
				// variables to the URL calculation.
				if (typDef.linkTo != "" && typDef.linkTo != "." && typDef.linkTo != ".none")
				{
					String proName = v.name + typDef.linkTo;
					v = Variable.Get(proName);
				}
				Url href = new Url(typDef.href);
				Variable[] vars = typDef.linkTo != ".none" ? new Variable[] { v } : null;
				href = UrlRewriteModule.Current.CalculateUrl(LangControlUtils.GetLangForControl(this), href, vars);
				// The fragment is set only when the anchor text is non-empty.
				if (anchor != "")
					href.anchor = anchor;
				setAtt("href", href.fullUrl);
			}
			else
				throw new CmsException("Control Seach.RpLink musí být umístěn v rámci SearchSimpleRepeateru.");
		}
	}
}
