using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Bet.AppBase.UI;
using GalviRen;

namespace Bet.JellyPot.UI {
/// <summary>
/// Summary description for Tree
/// </summary>
public class Tree : BaseContainerable, IContainerable {

    #region Definice atributů

    protected string _treeStyle;
    /// <summary>
    /// prvni atribut stylu, ktery ovlivni objekt tree
    /// </summary>
    public string treeStyle { get { return _treeStyle; } set { _treeStyle = value; } }

    /// <summary>
    /// deklarace tagu typu span ma zmensit efekt a dat lepsi pr. na moznosti externího stylování
    /// </summary>
    public string tag { get { return _tag; } set { _tag = value; } } // musí se definovat výchozí

    protected int _step;
    /// <summary>
    /// hloubkový krok (v px) pro zobrazení stromu
    /// </summary>
    public int step { get { return _step; } set { _step = value; } }

    protected int _start;
    /// <summary>
    /// výchozí hodnota pro první hloubkovou úroveň (v px)
    /// </summary>
    public int start { get { return _start; } set { _start = value; } }

    #endregion


    public Tree() {
        _defaultTag = "span";
    }



    /// <summary>
    /// Prepends "treeStyle:Npx;" to the existing style, where N = start + step * level. Level
    /// counts as 0 when no container variable is found, so start 10, step 20 and level 2 give 50px.
    /// A null or empty treeStyle leaves style untouched.
    /// </summary>
    protected override void SetContent() {
        if (this._treeStyle != null && this._treeStyle != "") {
            Variable v = this.GetContainerVariable(NotFoundMode.ReturnNull);
            int val = _start + _step * (v != null ? v.treeInfo.level : 0);
            this.style = String.Format("{0}:{1}px;{2}", this._treeStyle, val, this.style);
        }
    }
}}
