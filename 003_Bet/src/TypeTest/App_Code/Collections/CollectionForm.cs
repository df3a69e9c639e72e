/*
 * Shows an admin editor for one collection. BindRootCollection clears the placeholder, stores the
 * collection in ViewState, can fill a category dropdown, and loads one user control chosen by the
 * collection's type. On postback, OnLoad rebuilds that control from the stored collection.
 * OnPreRender hides the whole form when no collection is bound.
 */
using System;
using System.Collections.Generic;

using Bet.AppBase;
using Bet.AppBase.UI;
using GalviRen;
using Bet.JellyPot.CmsFieldTypes;

namespace Bet.JellyPot.Admin
{
  public class CollectionForm : System.Web.UI.UserControl
  {
    protected Span lbVarTitle;
    protected Span lbVarDesc;
    protected DivN divPlace;

    protected Div divCategory;
    protected Span lbCategory;
    protected Select selCategory;
    
    protected Dictionary<string, System.Web.UI.Control> _ctrls;

    protected bool _isEditablee;

    /// <summary>
    /// Kept in ViewState so the bound collection survives postbacks and CreateColControls can
    /// rebuild from it.
    /// </summary>
    protected Collection col
    {
      get { return (Collection)ViewState["col"]; }
      set { ViewState["col"] = value; }
    }

    protected string _typesPath = "../";

    public CollectionForm()
    {
      _ctrls = new Dictionary<string,System.Web.UI.Control>();
    }

    protected override void OnLoad(EventArgs e)
    {
      MainForm.Register(this);
      if (Page.IsPostBack)
      {
        // Dynamically loaded controls must be recreated on every postback, or they lose their
        // posted state and events.
        CreateColControls();
        return;
      }
    }


    protected override void OnPreRender(EventArgs e)
    {
      Visible = col != null;
    }


    internal void BindRootCollection(Collection collection)
    {
      // Clearing first drops the controls, the labels and the category panel left by any earlier
      // binding.
      RemoveForm();
      col = collection;

      // The category dropdown appears only when the type names a category field. That field must
      // be a ReferenceType, or the cast throws.
      if (col.colType.categoryField != "")
      {

        divCategory.Visible = true;

        ReferenceType r = (ReferenceType)col.itemType[col.colType.categoryField];
        this.lbCategory.Text = r.Title;

        // For a nested collection, the parent variable scopes the reference source. Root
        // collections pass null.
        Variable pv = null;
        if (col != null && !col.isRootCollection)
        {
          pv = Variable.Get(col.parentName);
        }

        IVarCollection categoryCol = r.GetRefSourceCollection(Glob.Lang, pv);
        

        string itemFormat = SiteConfig.Current.GetNodeValue("/Types/Type[@name=\"{0}\"]/Reference[@name=\"{1}\"]/@itemFormat"
          , col.itemType, r.fieldName);
        // When site config gives no format, the source collection's own item format is used, if
        // the source is a Collection.
        if (itemFormat == "" && categoryCol is Collection)
        {
          itemFormat = ((Collection)categoryCol).itemFormat;
        }

        foreach (Variable v in categoryCol)
        {
          // Each tree level adds "--" to the indent. For example, level 2 gives "---- " before the
          // formatted text.
          string t = Strings.Repeat("--", v.treeInfo.level) + " " + VarUtils.ComboFormat(Glob.Lang, v, itemFormat);
          selCategory.AddItem(v.id, t);
        }

        UserPrefsSet.CollectionCategorization cat = UserPrefs.Current.colCategorization(col.colName);

        // A positive "r" query value overrides the saved category. A missing or zero value falls
        // back to the user's stored choice.
        int r2 = Conv.ToInt(this.Page.Request.QueryString["r"]);
        this.selCategory.Value = r2 > 0 ? r2 : cat.categoryID;

        // The chosen value is written back, so the next visit starts with it selected.
        cat.categoryID = this.selCategory.Value;

      }


      lbVarTitle.Text = col.colType.Title;
      lbVarDesc.Text = col.colType.Desc;

      CreateColControls();
    }


    protected void CreateColControls()
    {
      if (col.colType is CollectionType)
      {
        CollectionType colType = (CollectionType)col.colType;
        // An image item format takes precedence over ordering. Custom and CustomDesc ordering
        // reuse the tree control. A FileCollectionType loads the file control, and any other type
        // loads nothing.
        if (colType.itemFormatType == ItemFormatType.Img)
        {
          CollectionImgField cif = (CollectionImgField)LoadControl(_typesPath + "Types/CollectionImg.ascx");
          cif.BindRootCollection(col);
          RegisterControl(col.colName, cif);
        }
        else if (col.colType.defaultOrderType == DefaultOrderType.Tree)
        {
          CollectionTreeField ctf = (CollectionTreeField)LoadControl(_typesPath + "Types/CollectionTree.ascx");
          ctf.BindRootCollection(col);
          RegisterControl(col.colName, ctf);
        }
        else if (col.colType.defaultOrderType == DefaultOrderType.Custom || col.colType.defaultOrderType == DefaultOrderType.CustomDesc)
        {
          CollectionTreeField ctf = (CollectionTreeField)LoadControl(_typesPath + "Types/CollectionTree.ascx");
          ctf.BindRootCollection(col);
          RegisterControl(col.colName, ctf);
        }
        else
        {
          CollectionField cf = (CollectionField)LoadControl(_typesPath + "Types/Collection.ascx");
          cf.BindRootCollection(col);
          RegisterControl(col.colName, cf);
        }
      }
      else if (col.colType is FileCollectionType)
      {
        FileCollectionField fcf = (FileCollectionField)LoadControl(_typesPath + "Types/FileCollection.ascx");
        fcf.BindRootCollection(col);
        RegisterControl(col.colName, fcf);
      }


    }


    protected void RegisterControl(string fieldName, System.Web.UI.Control c)
    {
      // The indexer replaces an existing entry under the same name rather than throwing.
      _ctrls[fieldName] = c;
      divPlace.Controls.Add(c);
    }


    protected void RemoveForm()
    {
      divPlace.Controls.Clear();
      _ctrls = new Dictionary<string, System.Web.UI.Control>();
      col = null;
      
      lbVarTitle.Text = "";
      lbVarDesc.Text = "";

      divCategory.Visible = false;
    }
  }
}
