using System.Web.UI;
using Bet.AppBase;
using Bet.JellyPot.CmsFieldTypes;
using GalviRen;
using System;

namespace Bet.JellyPot.UI {
	/// <summary>
	/// Jednoduchy control, ktery do stranky prida link na soubor, na ktery odkazuje
	/// </summary>
	public class FileLink : BaseContainerable, IContainerable {

		/// <summary>
		/// Cesta k souboru
		/// </summary>
		public string field { get; set; }

		/// <summary>
		/// Urcuje, co ma control delat. Mozne hondoty jsou
		/// * link - vytvori regularni WWW link na soubor. Control tak funguje s jakymkoli filemanager/layoutovym querystringem (odkaz se vytvari primo pres filemanager)
		/// * text - vlozi jen samotny text url adresy. V tomto pripade control nemuze mit zadne dalsi atributy ani zadny content.
		/// * sitemap - vlozi kompletni www adresu kampane i s HTTP protokolem. Control musi byt prazdny.
		/// </summary>
		public LinkControlMode mode { get; set; }


		/// <summary>
		/// Urcuje, zda-li se ma na URL souboru pridat Filemanager, nebo zda se odkaz ma vytvorit primo a zda tedy soubor otevre v novem okne
		/// </summary>
		public bool directOpen { get; set; }

		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);
			if( Glob.runMode == RunMode.Test ) {
				if (mode == LinkControlMode.Text || mode == LinkControlMode.Sitemap) {
					if (Controls.Count > 0)
						throw new CmsException("Control File mode=\"{0}\" nesmí obsahovat žádný další obsah.", mode);
				}
			
			}
		}

		protected override void SetContent() {
			FileInfo fileInfo = GetFileInfo();
			SetContent(fileInfo);
		}

		protected virtual FileInfo GetFileInfo(){
			if( field == null || field == "" )
				throw new CmsArgumentException("Control File nemá určeno pole Field (File in {0})", this.AspContainer());
			Language l = LangControlUtils.GetLang(this);
			IField f = ControlUtils.GetField(this, field);
			FileInfo fileInfo = FileInfo.Get(l, f);
			bool isSecureField = false;
			bool secPathTest = false;
			if (f.Type is FileType) {
				isSecureField = ((FileType)f.Type).isOnSecurePath;
				secPathTest = (fileInfo == null) || (fileInfo != null && fileInfo.isOnSecurePath == isSecureField);
				if (!secPathTest && Glob.runMode == RunMode.Test)
					throw new CmsArgumentException("Připojený soubor používá \r\njiný typ cesty, než je určeno. Pro další informace spusťte kontroluje souborů\r\nv admin rozhraní. V Release verzi tato chyba není vyvolávána.");
			} else
					throw new CmsArgumentException("Control File musí atributem Field=\"{0}\" odkazovat pole typu File (File in {1})", field, this.AspContainer());
			if (!secPathTest)
				fileInfo = null;

			return fileInfo;
		}

		protected virtual void SetContent(FileInfo fileInfo) {
			if (fileInfo == null) {
				this.Visible = false;
				return;
			}
			string href = fileInfo.GetFileLink(directOpen);
			_tag = "a";
			setAtt("href", href);
			Class = fileInfo.FillPattern(Class);
			title = fileInfo.FillPattern(title);
			onclick = fileInfo.FillPattern(onclick);
			ondblclick = fileInfo.FillPattern(ondblclick);
			onmousedown = fileInfo.FillPattern(onmousedown);
			onmousemove = fileInfo.FillPattern(onmousemove);
			onmouseout = fileInfo.FillPattern(onmouseout);
			onmouseover = fileInfo.FillPattern(onmouseover);
			onmouseup = fileInfo.FillPattern(onmouseup);
			onkeydown = fileInfo.FillPattern(onkeydown);
			onkeypress = fileInfo.FillPattern(onkeypress);
			onkeyup = fileInfo.FillPattern(onkeyup);
			onkeydown = fileInfo.FillPattern(onkeydown);
		}


		protected override void Render(HtmlTextWriter w) {
			if (mode == LinkControlMode.Text) {
				String href = getAtt("href");
				href = HtmlUtils.ToHtml(href);
				w.Write(href);
			} else
				if (mode == LinkControlMode.Sitemap) {
					String href = getAtt("href");
					href = Glob.CurrentRequest.url.fullServerName + href;
					href = HtmlUtils.ToHtml(href);
					w.Write(href);
				} else 
			 base.Render(w);
		}


	}
}
