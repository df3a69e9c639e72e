/*
 * Edits one image-valued CMS field in an admin form. The selected image id lives in the hidden
 * integer input hImg, while the type path, type name and field name are kept in view state.
 * BindField must run first, because it sets the title, the description, the hidden input's ID and
 * the names used to build the click handlers. At pre-render the stored id is looked up: a found
 * image gets a preview or media label with edit and delete actions, and a missing one gets a
 * placeholder with an add action. Validate enforces the required rule and shows or clears the
 * error state.
 */
using System;
using Bet.AppBase.UI;
using GalviRen;
using Bet.JellyPot;
using Bet.JellyPot.CmsFieldTypes;

namespace Bet.JellyPot.Admin {
  public class SimpleImgField : System.Web.UI.UserControl, IVarFormField {
    protected Div divItem;
    protected Span lbFieldTitle;
    protected Span lbFieldDesc;
    protected Div divImgBox;
    protected Span lbImgTag;
    protected AdminSpan mAdd;
    protected AdminSpan mEdit;
    protected AdminSpan mDelete;
    protected HiddenInt hImg;
    protected Div divErr;
    protected Span lbErr;

    /// <summary>
    /// Id 0 reads back as an empty string, so an unset field yields "" rather than "0", and
    /// Validate relies on that to spot a missing required image.
    /// </summary>
    public string Value {
      get {
        return _valueInt == 0 ? "" : _valueInt.ToString();
      }
      set { _valueInt = Conv.ToInt(value); }
    }

    /// <summary>
    /// The id is held only in hImg, not in a field of this class.
    /// </summary>
    protected int _valueInt {
      get { return hImg.Value; }
      set { hImg.Value = value; }
    }
    
    public string typePath {
      get { return ViewState["typePath"] as string; }
      set { ViewState["typePath"] = value; }
    }
    
    public string typeName {
      get { return ViewState["typeName"] as string; }
      set { ViewState["typeName"] = value; }
    }
    
    public string fieldName {
      get { return ViewState["fieldName"] as string; }
      set { ViewState["fieldName"] = value; }
    }
    
    protected override void OnInit(System.EventArgs e) {
    }
    
    protected override void OnLoad(System.EventArgs e) {
      // Hides the error box on each load; Validate makes it visible again when a check fails.
      divErr.Visible = false;
    }

    protected override void OnPreRender(System.EventArgs e) {
      // Both values are built before the lookup because the empty branch also needs them for the
      // add action.
      string onclickCode = LinksUtils.SimpleImgEdit(typePath, fieldName, _valueInt);
      string imageAttr = LinksUtils.SimpleImgEditAttr(typePath, fieldName, _valueInt);

      ImgInfo img = ImgInfo.GetCore(_valueInt);

      if (img != null) {
        // The preview is fitted into a box bounded by the admin thumbnail maximum width and
        // height.
        ImgResizing.ResizeDefinition canvas = new ImgResizing.ResizeDefinition(0, AdminUiUtils.imgThumbMaxWidth, 0, AdminUiUtils.imgThumbMaxHeight);
        ImgResizing.ResizeCalculation imgSize = ImgUtils.CalculateSize(img.size, canvas);
        string imgUrl = ImgGet.LinkSimpleImgForEditors(_valueInt);

        // Flash gets a sized embed tag, video and sound get only a label with the encoded original
        // name, SVG gets an unsized img tag and any other format gets a sized one.
        if (img.isSWF) {
          lbImgTag.Text = String.Format("<p>{0}</p>",
            ImgUtils.SWFTag(imgUrl, imgSize.width, imgSize.height, "")
          );
        }
        else if (img.isFLV) {
          lbImgTag.Text = String.Format("<p>{0}: {1}</p>",
            TextUtils.GetAdminText("Imgs/Video"), System.Web.HttpUtility.HtmlEncode(img.originalName)
          );
        }
        else if (img.isMP3) {
          lbImgTag.Text = String.Format("<p>{0}: {1}</p>",
            TextUtils.GetAdminText("Imgs/Sound"), System.Web.HttpUtility.HtmlEncode(img.originalName)
          );
        }
        else if (img.isSVG) {
          lbImgTag.Text = String.Format("<img src=\"{0}\" alt=\"{1}\" />", imgUrl,
            HtmlUtils.ToHtmlAttribute(img.alt)
          );
        }
        else {
          lbImgTag.Text = String.Format("<img src=\"{0}\" width=\"{1}\" height=\"{2}\" alt=\"{3}\" />",
            imgUrl, imgSize.width, imgSize.height, HtmlUtils.ToHtmlAttribute(img.alt)
          );
        }

        divImgBox.setAtt("data-simg", imageAttr);
        mAdd.Visible = false;
        mEdit.Visible = true;
        mDelete.Visible = true;

        mEdit.onclick = onclickCode;
        mDelete.onclick = LinksUtils.ImgDelete(fieldName);
        // Registered once, so several image fields on one page share a single confirm message.
        JsUtils.RegisterJsVariableOnce("msgImgDeleteConfirm", TextUtils.GetAdminText("Imgs/DeleteConfirm"));
      }
      else {
        lbImgTag.Text = String.Format("<p class=\"empty\">{0}</p>", TextUtils.GetAdminText("Imgs/NoImg"));
        divImgBox.setAtt("data-simg", imageAttr);
        mAdd.Visible = true;
        mEdit.Visible = false;
        mDelete.Visible = false;
        mAdd.onclick = onclickCode;
      }
    }

    public void SetNone() {
      _valueInt = 0;
    }

    public void BindField(
      CmsVarType vType, string typePath, SimpleImgType fType
    ) {
      lbFieldTitle.Text = fType.Title;
      lbFieldDesc.Text = fType.Desc;
      // Each hidden input takes its field's name as its control ID.
      hImg.ID = fType.fieldName;
      this.typePath = typePath;
      typeName = fType.varTypeName;
      fieldName = fType.fieldName;
    }

    public bool Validate(CmsFieldType fType) {
      bool isValid = true;

      // Only the required rule is checked, so an optional field with no image passes.
      if (fType.isRequired && Value == "") {
        isValid = false;
      }

      if (!isValid) {
        divErr.Visible = true;
        lbErr.Text = TextUtils.GetAdminText("Validations/Img");
      }

      // The class is removed again when the field is valid, so a corrected field loses its
      // highlight.
      CssUtils.ToggleClass(divItem, "error", !isValid);
      return isValid;
    }
  }
}
