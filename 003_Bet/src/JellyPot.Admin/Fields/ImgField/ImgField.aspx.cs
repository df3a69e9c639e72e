/*
 * An admin form field holds one image reference as an integer id kept in a hidden input, and
 * exposes it through a string Value where 0 reads as empty. BindField sets the title and
 * description and stores the type path and field name in view state. OnPreRender uses those to
 * build the edit and delete links, resets an id whose image cannot be loaded, and shows either the
 * add control or the thumbnail with edit and delete. Validate flags the field when a required
 * image is missing.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using GalviRen;
using Bet.JellyPot;
using Bet.AppBase.UI;

namespace Bet.JellyPot.Admin
{
	public partial class ImgField : System.Web.UI.UserControl, IVarFormField
	{
		public string Value
		{
			get
			{
				// Zero becomes an empty string, so Validate's required check treats no image as
				// missing.
				if (_valueInt == 0) return "";
				return _valueInt.ToString();
			}
			set
			{
				_valueInt = Conv.ToInt(value);
			}
		}



		/// <summary>
		/// Backed by the hidden input, so the id survives postbacks.
		/// </summary>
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


		protected override void OnInit(EventArgs e)
		{
		}

        protected override void OnLoad(EventArgs e)
		{
			// The error box is hidden on every load; only a failed Validate shows it again.
			this.divErr.Visible = false;
		}

		protected override void OnPreRender(EventArgs e)
		{
			// Both links are built from the id before the lookup below, which may reset it to 0.
			var linkEdit = LinksUtils.ImgEdit(this.typePath, this.fieldName, _valueInt);
			var imgAtt = LinksUtils.ImgEditAttr(this.typePath, this.fieldName, _valueInt);

			ImgInfo ii = null;
			if (_valueInt > 0)
			{
				ii = ImgInfo.GetCore(_valueInt);
				// An id with no matching image falls back to the empty branch.
				if (ii == null) _valueInt = 0;
			}

			if (_valueInt > 0)
            {
				// Bounds the thumbnail by the admin maximums; CalculateSize gives the width and
				// height written into the img tag.
				var rd = new JellyPot.ImgResizing.ResizeDefinition(0, AdminUiUtils.imgThumbMaxWidth, 0, AdminUiUtils.imgThumbMaxHeight);
				var rc = ImgUtils.CalculateSize(ii.size, rd);

				lbImgTag.Text = string.Format("<img src=\"{0}\" width=\"{1}\" height=\"{2}\" alt=\"{3}\" />",
					ImgGet.LinkImgForEditors(_valueInt, rc.width, rc.height), rc.width, rc.height, HtmlUtils.ToHtmlAttribute(ii.alt));

				divImgBox.setAtt("data-img", imgAtt);
				mAdd.Visible = false;
				mEdit.Visible = true;
				mDelete.Visible = true;

				((Div)mEdit).onclick = linkEdit;
				((Div)mDelete).onclick = LinksUtils.ImgDelete(fieldName);

				JsUtils.RegisterJsVariableOnce("msgImgDeleteConfirm", TextUtils.GetAdminText("Imgs/DeleteConfirm"));
			}
            else
            {
				lbImgTag.Text = string.Format("<p class=\"empty\">{0}</p>",TextUtils.GetAdminText("Imgs/NoImg"));
				divImgBox.setAtt("data-img", imgAtt);
				mAdd.Visible = true;
				mEdit.Visible = false;
				mDelete.Visible = false;

				((Div)mAdd).onclick = linkEdit;
			}
		}

		public void SetNone()
        {
			_valueInt = 0;
        }

		public void BindField(CmsVarType vType, string typePath, CmsFieldTypes.ImgType fType)
		{
			this.lbFieldTitle.Text = fType.Title;
			this.lbFieldDesc.Text = fType.Desc;
			// The hidden input's ID is set to the field name.
			this.hImg.ID = fType.fieldName;

			this.typePath = typePath;
			this.fieldName = fType.fieldName;
		}


		public bool Validate(CmsFieldType fType)
		{
			bool ok = true;

			if (fType.isRequired && this.Value == "")
			{
				ok = false;
			}

			if (!ok)
			{
				this.divErr.Visible = true;
				this.lbErr.Text = TextUtils.GetAdminText("Validations/Img");
			}

			CssUtils.ToggleClass(this.divItem, "error", !ok);

			return ok;
		}

    }
}
