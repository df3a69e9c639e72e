/*
 * Serves stored images over HTTP through two query-string routes: a numeric id in "i" for editors
 * and an encoded id in "g" for users. The static link builders produce URLs for exactly these
 * routes, and the user links encode the id with the same mask that GetAsUser decodes with. OnInit
 * picks the route, the editor route either streams a stored size unchanged or resizes it and
 * re-encodes it as JPEG, and the error answers stop the response through RedirectUtils.End.
 */
#region Using directives

using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using GalviRen;
using Bet.AppBase;
using Bet.AppBase.UI;
using Bet.JellyPot;
using Bet.JellyPot.UI;

#endregion

namespace Bet.JellyPot.Admin {
	public class ImgGet: Page {
		#region Declarations
		/// <summary>
		/// The user link builders encode ids with this mask and GetAsUser decodes with it, so both
		/// directions depend on this one value.
		/// </summary>
		protected const string codeMask = "hpxlkfgdbjwrziqy";
		
		#endregion

		#region Methods - static (LinkForEditors)
		public static string LinkImgForEditors(int imgID, int maxWidth, int maxHeight) {
			// The separators are written as &amp; because the result goes into HTML markup, such
			// as the img src that ImgLoad builds.
			return string.Format("{0}{1}/imgGet.aspx?i={2}&amp;w={3}&amp;h={4}", Glob.AppPath, Glob.AdminPath, imgID, maxWidth, maxHeight);
		}

		public static string LinkSimpleImgForEditors(int imgID) {
			return string.Format("{0}{1}/imgGet.aspx?i={2}", Glob.AppPath, Glob.AdminPath, imgID);
		}

		public static string LinkImgForUser(int imgID, string sizeName) {
			string imgSID = Crypto.CodeInt9(imgID, codeMask);
			return string.Format("{0}{1}/imgGet.aspx?g={2}&s={3}", Glob.AppPath, Glob.AdminPath, imgSID, sizeName);
		}

		public static string LinkSimpleImgForUser(int imgID) {
			string imgSID = Crypto.CodeInt9(imgID, codeMask);
			return string.Format("{0}{1}/imgGet.aspx?g={2}", Glob.AppPath, Glob.AdminPath, imgSID);
		}
		#endregion

		#region Methods - Events

		override protected void OnInit(EventArgs e) {
			// A nonzero "i" takes precedence over "g", and when neither gives a value the request
			// gets a 404.
			int imgID = Conv.ToInt(Page.Request.QueryString["i"]);
			string imgSID = Conv.ToStringN(Page.Request.QueryString["g"]);

			if (imgID != 0) {
				GetAsAdmin(imgID);
			}
			else if (imgSID != "") {
				GetAsUser(imgSID);
			}
			else {
				AnswerNotFound();
			}
		}
		#endregion

		#region Methods - Load methods

		protected void GetAsAdmin(int imgID) {
			// secure
			if (!Glob.User.rights.isEditor) SecureUtils.DenyAdmin();

			// read info
			ImgInfoCol imgCol = ImgInfo.GetAllSizes(Glob.User.userID, imgID);
			// The biggest size is used only as the existence and rights check, and a null result
			// means the image has no stored sizes.
			ImgInfo imgInfo = imgCol.GetBiggest();
			if (imgInfo == null)  SecureUtils.NotFoundAdmin();

			// test rights
			bool isUnvalid = ImgFieldRights.CalculateGetRights(imgInfo);
			if (!isUnvalid) SecureUtils.DenyAdminForced();

			int maxWidth = Conv.ToInt(Page.Request.QueryString["w"]);
			int maxHeight = Conv.ToInt(Page.Request.QueryString["h"]);

			// nalezení nejbližší velikosti
			ImgInfo imgToDisplay = imgCol.GetNearest(maxWidth);
			bool loadAsIs = false;
			if (maxWidth <= imgToDisplay.width && maxHeight <= imgToDisplay.height) {
				if (maxWidth == imgToDisplay.width || maxHeight == imgToDisplay.height) loadAsIs = true;
			}
			if (maxWidth == 0 && maxHeight == 0) loadAsIs = true;

			// When the file is missing, Release mode records an error entry, and in either mode
			// the request then ends without an image body.
			if (!File.Exists(imgToDisplay.fullLocalName)){
				if (Glob.runMode == RunMode.Release) {
					string originalError = string.Format("\r\nNa disku chybí požadovaný obrázek {0}. \r\nToto hlášení je generováno pouze při editaci v admin rozhraní.\r\n", imgToDisplay.fullName);
					ErrorStruct errInfo = new ErrorStruct(ErrType.Exception, "Chybějící obrázek", originalError);
					ErrorUtils.EvidujChybu(errInfo);
				}
				RedirectUtils.End();
			}
			// The unchanged path writes the file bytes directly, with the content type taken from
			// the file name.
			if (loadAsIs) {
				// nedochází ke změně rozměru
				Page.Response.ContentType = MimeUtils.GetMime(imgToDisplay.fullLocalName);
				Page.Response.WriteFile(imgToDisplay.fullLocalName);
				RedirectUtils.End();
			}

			// nutná jakákoliv změna
			using (Bitmap srcBmp = new Bitmap(imgToDisplay.fullLocalName)) {
				// Zero minimums with the requested maximums let CalculateSize derive the target
				// dimensions from the stored size.
				ImgResizing.ResizeDefinition sizeDef = new ImgResizing.ResizeDefinition(0, maxWidth, 0, maxHeight);
				ImgResizing.ResizeCalculation dstSize = ImgUtils.CalculateSize(imgToDisplay.size, sizeDef);

				using (Bitmap dstBmp = ImgUtils.Resize(srcBmp, dstSize)) {
					Page.Response.ContentType = MimeUtils.GetMime(imgToDisplay.fullLocalName);
					// The attachment header offers the image's original upload name as the
					// download file name.
					Page.Response.AddHeader("Content-Disposition", string.Format("attachment; filename=\"{0}\"", imgToDisplay.originalName));

					// dragajedla ztrácejí kvalitu a ostrost - použití class EncoderParameters
					long quality = ImgUtils.defaultQuality;

					// Find the JPEG encoding so we can save as a JPEG
					ImageCodecInfo jpegInfo = ImgUtils.GetEncoderInfo("image/jpeg");

					// The bitmap is encoded as JPEG at ImgUtils.defaultQuality and written
					// straight into the response stream, not into a file.
					EncoderParameters encoderParams = new EncoderParameters(1);
					// setting 80% quality
					encoderParams.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);

					// neukládám do souboru, ale do response
					dstBmp.Save(Page.Response.OutputStream, jpegInfo, encoderParams);
				}	// using
			}	// using
			
			RedirectUtils.End();
		}

		/// <summary>
		/// Decoding errors are swallowed and leave the id at 0, which answers 404. An empty "s"
		/// selects the simple image and any other value selects that named size, and "m"=2 sets
		/// directOpen for SecureImgDownload.ZasliImg. In Release mode this route answers 403
		/// immediately.
		/// </summary>
		protected void GetAsUser(string imgSID) {
			if (Glob.runMode == RunMode.Release) AnswerForbidden();

			int imgID = 0;
			try {
				imgID = Crypto.DecodeInt9(imgSID, codeMask);
			} catch { }
			if (imgID == 0) AnswerNotFound();

			string resizeName = Conv.ToStringN(Page.Request.QueryString["s"]);
			//load fileInfo and check
			ImgInfo imgInfo = resizeName == "" ? ImgInfo.GetForSimpleImg(imgID) : ImgInfo.Get(imgID, resizeName);
			if (imgInfo == null) AnswerNotFound();

			//based on secureString - from cms without user login
			bool isUnvalid = imgInfo.isOnDefaultSecurePath && Glob.runMode == RunMode.Debug;
			// The request continues only when the image is on the default secure path and the run
			// mode is Debug.
			if (!isUnvalid) AnswerForbidden();

			// write file
			bool directOpen = Conv.ToInt(Page.Request.QueryString["m"]) == 2;
			SecureImgDownload.ZasliImg(imgInfo, directOpen);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Clearing first drops any buffered output, so only the status text is sent, marked as
		/// already expired.
		/// </summary>
		private void AnswerNotFound() {
			Page.Response.Clear();
			Page.Response.Expires = 0;
			Page.Response.StatusCode = 404;
			Page.Response.Write("404 - File not found");
			RedirectUtils.End();
		}

		private void AnswerForbidden() {
			Page.Response.Clear();
			Page.Response.Expires = 0;
			Page.Response.StatusCode = 403;
			Page.Response.Write("403 - Forbidden");
			RedirectUtils.End();
		}
		#endregion
	}
}
