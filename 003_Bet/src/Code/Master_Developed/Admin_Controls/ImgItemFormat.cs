/*
 * Parses a pipe-separated image item format and renders admin HTML thumbnail blocks for variables.
 * Parse produces the image field name, description format and alt format that CreateItem later
 * reads. CreateItem looks up that field, resolves it to image info, scales it into the admin
 * thumbnail box, and emits either an image block or a placeholder. ImgColCreateItem is static and
 * separate: it renders the biggest size of a variable's "item" field and tags the block with its
 * collection position.
 */
using System;
using System.Web;
using GalviRen;
using Bet.JellyPot.ImgResizing;

namespace Bet.JellyPot.Admin
{
	public class ImgItemFormat
	{
		#region parser
		public string imgFieldName { get; protected set; }
		public string descFormat { get; protected set; }
		public string altFormat { get; protected set; }

		protected ImgItemFormat()
		{ }

		/// <summary>
		/// For "{photo}|{title}|{name}" this yields imgFieldName "photo", descFormat "{title}" and
		/// altFormat "{name}". Missing second or third parts leave those properties null.
		/// </summary>
		public static ImgItemFormat Parse(CmsVarType type, string itemFormat)
		{
			ImgItemFormat result = new ImgItemFormat();
			string[] a = Strings.SplitAndTrim(itemFormat, "|");
			string imgStr = a[0];
			// Trim only strips leading and trailing brace characters, so "{photo}" becomes
			// "photo".
			imgStr = imgStr.Trim(new char[] { '{', '}' });
			result.imgFieldName = imgStr;

			if (a.Length > 1)
			{
				result.descFormat = a[1];
			}

			if (a.Length > 2)
			{
				result.altFormat = a[2];
			}

			return result;
		}
		#endregion

		#region create item
		public string CreateItem(
			Language lang, Variable v, string fName, int idx, bool writeAutosubmit
			)
		{
			ResizeDefinition r = new ResizeDefinition(0, AdminUiUtils.imgThumbMaxWidth, 0, AdminUiUtils.imgThumbMaxHeight);
			string result = "";
			bool isSimpleImg = false;

			var field = v.GetField(imgFieldName, NotFoundMode.DefaultValue);
			// Simple images are fetched and linked through separate ImgInfo and ImgGet calls from
			// regular images.
			if (field.Type.typeName == CmsFieldTypeName.SimpleImg)
			{
				isSimpleImg = true;
			}

			string descVal = VarUtils.ItemFormat(lang, v, descFormat, "", false);
			if (descVal == "")
			{
				// Keeps the caption paragraph from being empty when the description format yields
				// nothing.
				descVal = "&nbsp;";
			}

			string altVal = "";
			if (!String.IsNullOrEmpty(altFormat))
			{
				altVal = VarUtils.ItemFormat(lang, v, altFormat, "", false);
			}

			ImgInfo imgInfo = null;
			if (isSimpleImg) {
				imgInfo = ImgInfo.GetForSimpleImg(lang, field);
				if (imgInfo != null)
				{
					// SWF, FLV and MP3 files cannot be shown as a thumbnail, so they fall through
					// to the placeholder.
					if (ImgUtils.IsSWF(imgInfo) || ImgUtils.IsFLV(imgInfo) || ImgUtils.IsMP3(imgInfo))
					{
						imgInfo = null;
					}
				}
			}
			else {
				int imgId = ImgInfo.GetImgId(lang, field);
				imgInfo = ImgInfo.GetCore(imgId);
			}

			if (imgInfo != null)
			{
				// An explicit alt format takes precedence, and its value stays as formatted.
				// Otherwise the original file name, converted with ToHtmlAttribute, is used.
				if (String.IsNullOrEmpty(altFormat))
				{
					altVal = HtmlUtils.ToHtmlAttribute(imgInfo.originalName);
				}

				ResizeCalculation rc = ImgUtils.CalculateSize(imgInfo.size, r);
				string imgUrl = isSimpleImg ? ImgGet.LinkSimpleImgForEditors(imgInfo.imgID) : ImgGet.LinkImgForEditors(imgInfo.imgID, rc.width, rc.height);
				result = @"<div class=""imgColItem"" id=""{6}-{7}"" data-v=""{4}""{8}><div class=""outer"">"
					+ @"<div class=""inner""></div><img src=""{0}"" width=""{1}"" height=""{2}"" alt=""{3}"" title=""{3}"" /></div>"
					+ @"<p class=""imgPopis"">{5}</p></div>";
				result = String.Format(result, imgUrl, rc.width, rc.height, altVal, v.name, descVal, fName, v.id, writeAutosubmit ? " data-autosubmit=\"true\"" : "");
			}
			else
			{
				// The placeholder takes the same id, data-v and autosubmit attributes as the image
				// block, but shows the "/Variables/NoImg" admin text instead of an img.
				result =
					@"<div class=""imgColItem"" id=""{6}-{7}"" data-v=""{4}""{8}><div class=""outer"">"
					+ @"<div class=""inner""></div><p class=""empty"" alt=""{3}"" title=""{3}"">{9}</p></div>"
					+ @"<p class=""imgPopis"">{5}</p></div>";

				result = String.Format(result, "", r.maxWidth, r.maxHeight, altVal, v.name, descVal, fName, v.id, writeAutosubmit ? " data-autosubmit=\"true\"" : "", TextUtils.GetAdminText("/Variables/NoImg"));
			}

			return result;
		}

		public static string ImgColCreateItem(
			Language lang, Variable v, string typePath, string fName, int idx, bool useAlt, bool writeAutosubmit
			)
		{
			ResizeDefinition r = new ResizeDefinition(0, AdminUiUtils.imgThumbMaxWidth, 0, AdminUiUtils.imgThumbMaxHeight);
			string result = "";

			var field = v.GetField("item");
			var coll = ImgInfo.GetAllSizes(lang, field);
			// Only the largest stored size is rendered, and an empty string is returned when there
			// is none.
			ImgInfo imgInfo = coll.GetBiggest();
			if (imgInfo != null)
			{
				int imgId = imgInfo.imgID;

				string altValueAlt = "";
				if (useAlt)
				{
					altValueAlt = HtmlUtils.ToHtmlAttribute(imgInfo.alt);
				}

				ResizeCalculation rc = ImgUtils.CalculateSize(imgInfo.size, r);

				// For example, typePath "gallery", fName "f", idx 2 and image 15 give "gallery, f,
				// 2, 15".
				string dataColImg = String.Format(@"{0}, {1}, {2}, {3}", typePath, fName, idx, imgId);
				
				// Here the caption slot {5} receives the alt text (empty unless useAlt), while the
				// img alt and title attributes get the original file name.
				result = @"<div class=""imgColItem"" id=""{6}-{7}"" data-colimg=""{4}""{8}><div class=""outer"">"
					+ @"<div class=""inner""></div><img src=""{0}"" width=""{1}"" height=""{2}"" alt=""{3}"" title=""{3}"" />"
					+ @"</div><p class=""imgPopis"">{5}</p></div>";
				
				result = String.Format(result
					, ImgGet.LinkImgForEditors(imgId, rc.width, rc.height)
					, rc.width, rc.height, HtmlUtils.ToHtmlAttribute(imgInfo.originalName), dataColImg, altValueAlt, fName, v.id, writeAutosubmit ? " data-autosubmit=\"true\"" : ""
					);
			}

			return result;
		}
		#endregion
	}
}
