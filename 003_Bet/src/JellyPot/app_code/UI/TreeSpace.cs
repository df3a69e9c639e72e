/*
 * Draws the indentation before a tree item at data binding by instantiating templates into itself:
 * one filler per ancestor depth, then one connector for the item's own depth, chosen by
 * treeInfo.isLasts. Nothing is drawn unless space is set and a container Variable is found.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Bet.AppBase.UI;
using GalviRen;

namespace Bet.JellyPot.UI
{
    /// <summary>
    /// Summary description for TreeSpace
    /// </summary>
[ParseChildren(true)]
public class TreeSpace : Control, INamingContainer, IContainerable {
    #region Definice atributů


    /// <summary>
    /// space is the default filler. ispace replaces it at depths where isLasts is false. lspace is
    /// the own-depth connector, and tspace overrides it when that flag is false.
    /// </summary>
    protected ITemplate _space;
    public ITemplate space { get { return this._space; } set { this._space = value; } }

    protected ITemplate _ispace;
    public ITemplate ispace { get { return this._ispace; } set { this._ispace = value; } }

    protected ITemplate _lspace;
    public ITemplate lspace { get { return this._lspace; } set { this._lspace = value; } }

    protected ITemplate _tspace;
    public ITemplate tspace { get { return this._tspace; } set { this._tspace = value; } }

    protected string _container;
    public string container { get { return this._container; } set { this._container = value; } }

    #endregion


    #region Control Methods

    protected override void OnDataBinding(EventArgs e) {
        Variable var = this.GetContainerVariable(NotFoundMode.ReturnNull);
        if (space != null && var != null) {
            // For level 3 with isLasts [true, false, …], this draws space and then ispace,
            // followed by a connector chosen from isLasts[2]. Level 0 draws nothing.
            for (int i = 0; i < var.treeInfo.level - 1; i++) {
                ITemplate tpl = space;
                if (ispace != null) {
                    if (!var.treeInfo.isLasts[i]) {
                        tpl = ispace;
                    }
                }
                tpl.InstantiateIn(this);
            }
            if (var.treeInfo.level > 0) {
                ITemplate tpl = space;
                if (lspace != null) {
                    tpl = lspace;
                }
                if (tspace != null) {
                    if (!var.treeInfo.isLasts[var.treeInfo.level - 1]) {
                        tpl = tspace;
                    }
                }
                tpl.InstantiateIn(this);
            }
        }
    }

    #endregion

    }
}
