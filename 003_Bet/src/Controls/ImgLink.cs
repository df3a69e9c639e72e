/*
 * Binds a CMS image field to a link whose href points at the image file. SetContent resolves the
 * field: Img and ImgColItem fields need a valid Size, while SimpleImg fields use their single
 * image. Both compare the field's secure-path setting with the real image, and the control is
 * hidden when the image is missing or the check fails. Render then outputs either just the href as
 * text (Text or Sitemap mode) or the full anchor element.
 */
using System;

using GalviRen;
using Bet.JellyPot.CmsFieldTypes;

namespace Bet.JellyPot.UI
{
	public class ImgLink : BaseContainerable, IContainerable
	{
		protected string _field;
		/// <summary>
		/// Name of the field that ControlUtils.GetField resolves in SetContent.
		/// </summary>
		public string Field { get { return _field.ToStringN(); } set { _field = value; } }

		protected string _size;
		[Default("`* na nastavuje atribut Size")]
		public string Size { get { return _size.ToStringN(); } set { _size = value; } }


		[Default("text")]
		public LinkControlMode mode { get; set; }

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Those two modes never render child controls, so content placed inside would silently
			// vanish; the check runs only in debug mode.
			if (Glob.runMode == RunMode.Debug)
			{
				if (mode == LinkControlMode.Text || mode == LinkControlMode.Sitemap)
				{
					if (Controls.Count > 0)
					{
						throw new CmsException("Control ImgLink mode=\"{0}\" nesmí obsahovat žádný další obsah.", this.mode);
					}
				}
			}
		}

		protected override void SetContent()
		{
			IField field = ControlUtils.GetField(this, this.Field);

			if (field.Type.typeName == CmsFieldTypeName.Img
				|| field.Type.typeName == CmsFieldTypeName.ImgColItem)
			{
				// pro ImgType se musí uvádět size a existovat
				if (this.Size == null || this.Size.Trim() == "")
					throw new CmsArgumentException("Control ImgLink musí mít pro pole typu Img určen atribut Size (control Img in {0})", ControlUtils.AspContainer(this));

				// The cast assumes both Img and ImgColItem fields carry an ImgType.
				ImgType varType = (ImgType)field.Type;
				// The comparison ignores case, so "Thumb" matches a defined size "thumb".
				if (!Strings.ArrContains(varType.sizeNames, this.Size, Case.Insenzitive))
					throw new CmsArgumentException("Size *{0}* neni definovano (control ImgLink in {1})", this.Size, ControlUtils.AspContainer(this));

				Language lang = LangControlUtils.GetLang(this);
				ImgInfo iInfo = ImgInfo.Get(lang, field, this.Size);

				// Compares the secure-path flag defined for this size with the flag of the found
				// image; a mismatch throws in debug mode and otherwise drops the image.
				bool fromImgInfoOk = this.CheckPathType(
					varType.IsOnSecurePath(this.Size), iInfo);

				// pokud by nesouhlasila správnost cesty u definice a reálného obrázku
				if (!fromImgInfoOk) iInfo = null;

				// pokud obrázek existuje, vykreslit jej, jinak control zasunout do zapomění
				if (iInfo != null)
				{
					string tmpLink = iInfo.fullName;
					// Images on a true secure path are linked through a download link instead of
					// their direct file name.
					if (iInfo.isOnTrueSecurePath)
					{
						tmpLink = iInfo.GetImgDownloadLink(false);
					}

					// Becoming a non-self-closing "a" lets the base render wrap the child content
					// in the link.
					this._tag = "a";
					this._selfClosing = false;
					this.setAtt("href", tmpLink);
				}
				else
				{
					// A hidden control is not rendered, so Render never reads a missing href.
					this.Visible = false;
				}
			}
			else if (field.Type.typeName == CmsFieldTypeName.SimpleImg)
			{
				Language lang = LangControlUtils.GetLang(this);
				ImgInfo iInfo = ImgInfo.GetForSimpleImg(lang, field);

				// SimpleImg fields have no sizes, so the secure-path flag comes from the field
				// type itself.
				bool fromImgInfoOk = this.CheckPathType(
					(field.Type as SimpleImgType).isOnSecurePath, iInfo);
				// pokud by nesouhlasila správnost cesty u definice a reálného obrázku
				if (!fromImgInfoOk) iInfo = null;

				// pokud obrázek existuje, vykreslit jej, jinak control zasunout do zapomění
				if (iInfo != null)
				{
					string tmpLink = iInfo.fullName;
					if (iInfo.isOnTrueSecurePath)
					{
						tmpLink = iInfo.GetSimpleImgDownloadLink(false);
					}

					this._selfClosing = false;
					this._tag = "a";
					this.setAtt("href", tmpLink);
				}
				else
				{
					this.Visible = false;
				}
			}
			else throw new CmsArgumentException("Pole musi odkazovat na obrazek");
		}

		protected override void Render(System.Web.UI.HtmlTextWriter w)
		{
			if (this.mode == LinkControlMode.Text)
			{
				// Reads the href stored by SetContent and HTML-encodes it.
				string url = this.getAtt("href");
				url = HtmlUtils.ToHtml(url);
				w.Write(url);
			}
			else if (this.mode == LinkControlMode.Sitemap)
			{
				string url = this.getAtt("href");
				// Prefixes the current request's full server name, so a relative href like
				// "/img/a.jpg" becomes an absolute URL.
				url = Glob.CurrentRequest.url.fullServerName + url;
				url = HtmlUtils.ToHtml(url);
				w.Write(url);
			}
			else base.Render(w);
		}

		protected bool CheckPathType(bool isOnSecurePath, ImgInfo iInfo)
		{
			// A null image counts as consistent, so a missing image reaches the hiding branch
			// instead of throwing.
			bool ok = (iInfo == null || iInfo.isOnSecurePath == isOnSecurePath);
			if (!ok && Glob.runMode == RunMode.Debug) throw new CmsArgumentException(
				"Připojený obrázek používá \r\njiný typ cesty, než je určeno. Pro další informace spusťte kontroluje obrázků\r\nv admin rozhraní. V release verzi tato chyba není vyvolávána.");
			return ok;
		}
	}
}
