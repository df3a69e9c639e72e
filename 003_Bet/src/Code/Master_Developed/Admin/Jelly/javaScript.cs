/*
 * Builds descriptors of admin script files and their dependencies for registration on pages. Each
 * static property creates a new JsJellyLib from the application path plus a fixed file path and
 * hands the dependencies to JsSimpleLibrary. The JsLibraryPack properties bundle several of these
 * so a caller registers one object. The only behaviour added over JsSimpleLibrary is the
 * alterVerse flag, taken from the Verse argument.
 */
using System.Web;

using GalviRen;
using Bet.AppBase.UI;

namespace Bet.JellyPot.Admin
{
	public class JsJellyLib : JsSimpleLibrary
	{
		protected enum Verse
		{
			Alter, DontAlter
		}

		/// <summary>
		/// Stays false unless a constructor receives Verse.Alter; the constructors without a Verse
		/// argument leave it false.
		/// </summary>
		protected bool _alterVerse = false;
		public override bool alterVerse
		{
			get
			{
				return _alterVerse;
			}
		}

		protected JsJellyLib(string path): base(path) {}
		protected JsJellyLib(string path, params IJsLibrary[] depends): base(path, depends) {}
		protected JsJellyLib(string path, Verse alter) : base(path) {
			if (alter == Verse.Alter)
			{
				_alterVerse = true;
			}
		}
		protected JsJellyLib(string path, Verse alter, params IJsLibrary[] depends)
			: base(path, depends)
		{
			if (alter == Verse.Alter)
			{
				_alterVerse = true;
			}
		}

		/// <summary>
		/// omitControlJsLibs is reached through the PageUtils type, so this setting is shared and
		/// not tied to any library instance.
		/// </summary>
		public static void Ini()
		{
			PageUtils.omitControlJsLibs = true;
		}

		public static IJsLibrary ClientLib
		{
			get { return new JsJellyLib(Glob.AppPath + Glob.AdminUiPath + "/appLibs/client.min.js",
				Verse.Alter, JsLibs.JQuery.Main); }
		}

		public static IJsLibrary ClientFileJQ
		{
			get
			{
				// The nested file-upload plugin library depends on jQuery UI core and uses
				// Verse.DontAlter, while the outer fileJQ script uses Verse.Alter.
				return
					new JsJellyLib(Glob.AppPath + Glob.AdminUiPath + "/appLibs/fileJQ/fileJQ.min.js",
					Verse.Alter,
						new JsJellyLib(Glob.AppPath + Glob.AdminPath + "/js/jquery.fileupload.min.js", Verse.DontAlter, JsLibs.JQuery.UiCore)
					);
			}
		}

		public static IJsLibrary GReCaptchaLib
		{
			get { return new JsJellyLib(Glob.AppPath + Glob.AdminUiPath + "/appLibs/grecaptcha.min.js", Verse.Alter, JsLibs.JQuery.Main); }
		}

		#region core libraries
		protected static IJsLibrary JQueryMin
		{
			get { return new JsJellyLib(Glob.AppPath + Glob.AdminPath + "/js/jquery.jelly.min.js", Verse.DontAlter); }
		}

		protected static JsJellyLib AppBaseMin
		{
			get { return new JsJellyLib(Glob.AppPath + Glob.AdminPath + "/js/appbase.min.js", Verse.Alter, JQueryMin); }
		}

		protected static JsJellyLib AdminCore
		{
			// AppBaseMin already depends on JQueryMin, and JQueryMin is also listed here as a
			// direct dependency.
			get { return new JsJellyLib(Glob.AppPath + Glob.AdminPath + "/js/admin.min.js", Verse.Alter, AppBaseMin, JQueryMin); }
		}

		protected static JsJellyLib JQueryUpload
		{
			get { return new JsJellyLib(Glob.AppPath + Glob.AdminPath + "/js/jquery.fileupload.min.js", Verse.DontAlter, JQueryMin); }
		}

		protected static JsJellyLib UploadCore
		{
			get { return new JsJellyLib(Glob.AppPath + Glob.AdminPath + "/js/upload.min.js", Verse.Alter, JQueryUpload); }
		}
		#endregion

		#region jelly
		/// <summary>
		/// Bundles jQuery, the appbase script and the admin core; AdminJsTag registers this pack in
		/// its OnLoad.
		/// </summary>
		public static IJsLibrary AdminLib
		{
			get { return new JsLibraryPack(JQueryMin, AppBaseMin, AdminCore); }
		}

		public static IJsLibrary CollectionsLib
		{
			get { return new JsLibraryPack(); }
		}

		public static IJsLibrary DragRefColPickerLib
		{
			get { return new JsLibraryPack(); }
		}

		public static IJsLibrary TinyLib
		{
			get { return new JsLibraryPack(); }
		}

		public static IJsLibrary ImgCollection
		{
			get { return new JsLibraryPack(); }
		}

		public static IJsLibrary FileCollection
		{
			get { return new JsLibraryPack(); }
		}



		/// <summary>
		/// The five upload packs below hold the same two libraries: the file-upload plugin and the
		/// upload script built on it.
		/// </summary>
		public static IJsLibrary ImgUpload
		{
			get { return new JsLibraryPack(JQueryUpload, UploadCore); }
		}

		public static IJsLibrary ImgSimpleUpload
		{
			get { return new JsLibraryPack(JQueryUpload, UploadCore); }
		}

		public static IJsLibrary ImgColUpload
		{
			get { return new JsLibraryPack(JQueryUpload, UploadCore); }
		}

		public static IJsLibrary FileUpload
		{
			get { return new JsLibraryPack(JQueryUpload, UploadCore); }
		}

		public static IJsLibrary UploadUtils
		{
			get { return new JsLibraryPack(JQueryUpload, UploadCore); }
		}

		#endregion
	}
}
