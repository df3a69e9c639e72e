/*
 * Edits a single file reference field: the chosen file's id is kept in the hidden hImg input, and
 * Value exposes it as text, with 0 meaning no file. BindField sets the labels and names the hidden
 * input after the field. OnPreRender then looks the file up and shows either its row with edit and
 * delete buttons or just an add button. Validate marks the field in error when a required field
 * holds no file.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Bet.AppBase.UI;
using GalviRen;

using Bet.JellyPot.CmsFieldTypes;
using Bet.JellyPot.UI;

namespace Bet.JellyPot.Admin
{
    public class FileField : UserControl, IVarFormField
    {

        //srdce ************************  controls  ************************

        protected Div divItem;
        protected Span lbFieldTitle;
        protected Span lbFieldDesc;
        protected Span lbFileTag;

        protected HiddenInt hImg;
        protected AdminSpan mAdd;
        protected AdminSpan mEdit;
        protected AdminSpan mDelete;

        protected Div divErr;
        protected Span lbErr;


        /// <summary>
        /// 0 maps to "" and text maps back through Conv.ToInt; for example id 42 reads as "42".
        /// </summary>
        public string Value
        {
            get { return _valueInt == 0 ? "" : _valueInt.ToString(); }
            set { _valueInt = Conv.ToInt(value); }
        }

        protected int _valueInt
        {
            get { return hImg.Value; }
            set { hImg.Value = value; }
        }

        public string typePath
        {
            get { return (string)ViewState["typePath"]; }
            set { ViewState["typePath"] = value; }
        }

        public string fieldName
        {
            get { return (string)ViewState["fieldName"]; }
            set { ViewState["fieldName"] = value; }
        }


        //srdce ************************  events  ************************

        protected override void OnInit(EventArgs e)
        {
        }

        protected override void OnLoad(EventArgs e)
        {
            // Hidden on each load so an error stays visible only when Validate fails in the same
            // request.
            divErr.Visible = false;
        }

        protected override void OnPreRender(EventArgs e)
        {

            // One link serves both editing an existing file and adding a new one, since it carries
            // the current id.
            string edit = LinksUtils.FileEdit(typePath, fieldName, _valueInt);

            FileInfo fInfo = FileInfo.Get(_valueInt);
            // When no file is found, the field falls back to the empty state with only the add
            // button.
            if (fInfo != null)
            {
                FileIconSet iSet = FileIconSet.Get("default16");
                FileIconInfo iInfo = FileIconInfo.Get(fInfo.ext, iSet);
                string iconTag = string.Format("<img src=\"{0}\" width=\"{1}\" height=\"{2}\" alt=\"\" />", iInfo.path, iInfo.width, iInfo.height);
                // The original name and alt text are HTML-encoded before insertion;
                // double-clicking the row runs the same edit link.
                lbFileTag.Text = string.Format(
@"<table>
    <tr ondblclick=""{0}"">
        <td class=""file-name"">{1} {2}</td>
        <td class=""file-size"">{3}</td>
        <td class=""file-alt"">{4}</td>
    </tr>
</table>", edit, iconTag, HttpUtility.HtmlEncode(fInfo.originalName), fInfo.fileSizeAsText, HttpUtility.HtmlEncode(fInfo.alt));

                mAdd.Visible = false;
                mEdit.Visible = true;
                mDelete.Visible = true;

                mEdit.onclick = edit;
                mDelete.onclick = LinksUtils.FileDelete(fieldName);
                // The delete confirmation text is registered as a page script variable only once.
                JsUtils.RegisterJsVariableOnce("msgFileDeleteConfirm",TextUtils.GetAdminText("Files/DeleteConfirm"));
            }
            else
            {
                lbFileTag.Text = "";
                mAdd.Visible = true;
                mEdit.Visible = false;
                mDelete.Visible = false;

                mAdd.onclick = edit;
            }
        }


        public void SetNone()
        {
            _valueInt = 0;
        }


        //srdce ************************  bind  ************************

        public void BindField(CmsVarType vType, string typePath, FileType fType)
        {
            lbFieldTitle.Text = fType.Title;
            lbFieldDesc.Text = fType.Desc;
            // Naming the hidden input after the field makes the posted id arrive under the field
            // name.
            hImg.ID = fType.fieldName;
            this.typePath = typePath;
            fieldName = fType.fieldName;
        }


        public bool Validate(CmsFieldType fType)
        {
            bool valid = true;

            // Only emptiness is checked; any nonzero id passes.
            if (fType.isRequired && Value == "")
                valid = false;

            if (!valid)
            {
                divErr.Visible = true;
                lbErr.Text = TextUtils.GetAdminText("Validations/File");
            }

            CssUtils.ToggleClass(divItem, "error", !valid);
            return valid;
        }
    }
}
