/*
 * Renders one field of the current search result's variable as an image, a link around an image,
 * or player markup for media files. On data binding, the names in fields are checked against the
 * search definition's fields, the field is taken from the result's variable, and SetContent picks
 * the output by field type. Sized images need a Size defined on the field type, while simple
 * images are tested for SWF, FLV or MP3 before falling back to a plain or clickable image. Binding
 * runs once, and a missing image hides the control.
 */
using System;
using GalviRen;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Bet.AppBase.UI;
using Bet.JellyPot.Search;

namespace Bet.JellyPot.UI.Search
{
	[System.Web.UI.ParseChildren(true)]
	public class Img : BaseElem
	{
		protected	String		_text;
		protected	bool		_isBinded;
		protected	String		_size;
		protected	String		_alt;
		protected	String		_altField;
		protected	bool		_clickable;

		#region Properties

		public	String	fields { get; set; }	//bez prefixu :Site (resi se override fields)

		/// <summary>
		/// Velikost obrázku
		/// </summary>
		public String Size { get { return Conv.ToStringN(_size); } set { _size = value; } }
		public String Alt { get { return Conv.ToStringN(_alt); } set { _alt = value; } }
		public	bool	Clickable{	get{ return _clickable;	} set{	_clickable=value;	}	}
		#endregion Properties

		#region Instalace

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
		}

		protected override void OnPreRender(EventArgs e)
		{
			// Calling DataBind here raises OnDataBinding, so SetContentField also runs when no
			// parent bound this control.
			if (!_isBinded)
				DataBind();
		}


		protected override void OnDataBinding(EventArgs e)
		{

			if (_isBinded)
				return;
			SetContentField();
			_isBinded = true;
		}
		#endregion Instalace

		/// <summary>
		/// An explicit Alt wins; an empty Alt falls back to the image's stored alt only when the
		/// field type enables useAlt.
		/// </summary>
		protected String GetAltText(IField f, ImgInfo iInfo)
		{
			String alt = this.Alt;

			//vyhledej alt text pokud chybí
			if (alt == "" && ((CmsFieldTypes.IImgType)f.Type).useAlt)
				alt = iInfo.alt;

			return alt;
		}

		protected void SetContentField()
		{
			object item = null;
			{
				IDataContainer dc = Bet.AppBase.UI.ControlUtils.DataContainer(this);
				if (dc != null)
					item = dc.DataItem;
			}
			if (item != null && item is SearchResult)
			{
				SearchResult r = (SearchResult)item;

				//parsuj a kontrtoluj pole
				ErrCol errs = SearchUiUtils.CheckFields(r.searchDefinition.fields, this.fields, true);
				if (errs.isErrs)
				{
					String msg = Strings.Join(Environment.NewLine, errs.errMsgs);
					throw new CmsException("Chyba parsování controlu Search.Img{0}{0}{1}", Environment.NewLine, msg);
				}

				IField f = SearchUiUtils.GetField(r.v, this.fields);
				// A null field is not an error; SetContent is simply skipped.
				if (f != null)
					SetContent(f);
				//else - neni td. chyba
			}
			//else - nemělo by se stát
			else
				throw new CmsException("Control Search.Img musí být umístěn v rámci SearchSimpleRepeateru.");
		}

		protected void SetContent(IField f)
		{
			if (f.Type.typeName == CmsFieldTypeName.Img || f.Type.typeName == CmsFieldTypeName.ImgColItem)
			{
				if (Size == null || Size.Trim() == "")
					throw new CmsArgumentException("Control Img musí mít pro pole typu Img určen atribut Size (control Img in {0})", ControlUtils.AspContainer(this));
				CmsFieldTypes.ImgType fType = (CmsFieldTypes.ImgType)f.Type;
				// Size is compared case-insensitively with the size names of the field type.
				if (!Strings.ArrContains(fType.sizeNames, Size, Case.Insenzitive))
					throw new CmsArgumentException("Size *{0}* neni definovano (control Img in {1})", Size, ControlUtils.AspContainer(this));
				Language lng = LangControlUtils.GetLangForControl(this);
				ImgInfo iInfo = ImgInfo.Get(lng, f, Size);
				if (iInfo != null)
				{
					// Attributes are set on the element itself, so nothing is written into _text
					// for the self-closing tag.
					_tag = "img";
					_selfClosing = true;

					setAttEvenEmpty("alt", GetAltText(f, iInfo));
					setAtt("width", iInfo.width.ToString());
					setAtt("height", iInfo.height.ToString());
					setAtt("src", iInfo.fullName);
				}
				else
				{
					this.Visible = false;
				}
			}
			if (f.Type.typeName == CmsFieldTypeName.SimpleImg)
			{
				Language lng = LangControlUtils.GetLangForControl(this);
				ImgInfo iInfo = ImgInfo.GetForSimpleImg(lng, f);
				if (iInfo != null && ImgUtils.IsSWF(iInfo))
				{
					// The tag is cleared and the player markup goes into _text, which
					// RenderContents writes.
					_tag = "";
					_text = ImgUtils.SWFTag(iInfo);
				}
				else if (iInfo != null && ImgUtils.IsFLV(iInfo))
				{
					_tag = "";
					String flvTag = ImgUtils.FLVTag(iInfo);
					if (flvTag == "")
						throw new CmsException("Není definován přehravač videa (control Img na strance {0})", ControlUtils.AspContainer(this));
					_text = flvTag;
				}
				else if (iInfo != null && ImgUtils.IsMP3(iInfo))
				{
					_tag = "";
					String mp3Tag = ImgUtils.MP3Tag(iInfo);
					if (mp3Tag == "")
						throw new CmsException("Není definován přehravač zvuku (control Img na strance {0})", ControlUtils.AspContainer(this));
					_text = mp3Tag;
				}
				else if (iInfo != null)
				{
					bool createLink = false;
					// A link needs all three: Clickable on the control, a non-empty link URL, and
					// isClickable on the field type.
					if (this.Clickable && iInfo.linkUrl != "")
					{
						CmsFieldTypes.SimpleImgType fType = (CmsFieldTypes.SimpleImgType)f.Type;
						createLink = fType.isClickable;
					}
					if (createLink)
					{
						_tag = "a";
						setAtt("href", iInfo.linkUrl);
						String alt = GetAltText(f, iInfo);
						// The inner img is built as text, so its src and alt are escaped with
						// ToHtmlAttribute here.
						_text = String.Format("<img src=\"{0}\" width=\"{1}\" height=\"{2}\" alt=\"{3}\" />",
							HtmlUtils.ToHtmlAttribute(iInfo.fullName), iInfo.width, iInfo.height, HtmlUtils.ToHtmlAttribute(alt));
					}
					else
					{
						_tag = "img";
						_selfClosing = true;

						setAttEvenEmpty("alt", GetAltText(f, iInfo));
						setAtt("width", iInfo.width.ToString());
						setAtt("height", iInfo.height.ToString());
						setAtt("src", iInfo.fullName);
					}
				}
				else
				{
					this.Visible = false;
				}
			}
		}

		protected override void RenderContents(HtmlTextWriter w)
		{
			w.Write(this._text);
		}
	}
}
