/*
 * Static helpers for images and media files. Sizing and resizing are handed on to
 * ResizeCalculation and ResizeUtils. SaveToDisk and SaveOriginalToDisk build a
 * "{name}_{sizeName}{ext}" file name, take a unique PathInfo copy for it and then write or copy
 * the file there. Bitmaps are loaded and files are classified by extension. The Raw*Tag properties
 * read a template from the add-ins config on every access and turn its named placeholders into
 * numbered string.Format slots, which the matching *Tag methods then fill.
 */
using System;
using GalviRen;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using Bet.JellyPot.ImgResizing;
using System.Xml;
using Bet.WebUtils;
using System.Text.RegularExpressions;

namespace Bet.JellyPot {
	public class ImgUtils {
		public const int defaultQuality = 80;
		public const int defaultResolution = 96;
        /// <summary>
        /// Singleline lets content span lines, and the greedy content group runs to the last
        /// closing tag; the closing name may be followed by one extra character before '&gt;'.
        /// </summary>
        protected static Regex reSWFTag = new Regex(@"<SWFTag.*?>(?<content>.*)</SWFTag.?>", RegexOptions.Compiled | RegexOptions.Singleline);
        protected static Regex reFLVTag = new Regex(@"<FLVTag.*?>(?<content>.*)</FLVTag.?>", RegexOptions.Compiled | RegexOptions.Singleline);
        protected static Regex reMP3Tag = new Regex(@"<MP3Tag.*?>(?<content>.*)</MP3Tag.?>", RegexOptions.Compiled | RegexOptions.Singleline);

        public static ResizeCalculation CalculateSize(Size originalSize, ImgSizeInfo sInfo) {
            return ResizeCalculation.CalculateSize(originalSize, sInfo);
        }

        public static ResizeCalculation CalculateSize(Size originalSize, ResizeDefinition rInfo) {
            return ResizeCalculation.CalculateSize(originalSize, rInfo);
        }

        /// <summary>
        /// Without extra parameters, null is passed to ResizeUtils as the ResizeParams.
        /// </summary>
        public static Bitmap Resize(Bitmap srcImg, ResizeCalculation r) {
            return ResizeUtils.Resize(srcImg, r, null);
        }

        public static Bitmap Resize(Bitmap srcImg, ResizeCalculation r, ResizeParams p) {
            return ResizeUtils.Resize(srcImg, r, p);
        }

		/// <summary>
		/// Called after resizing images, that for some reason can't get EXIF information by themselves - but it is important somethimes to keep at least the orientation information
		/// </summary>
		/// <param name="srcImg"></param>
		/// <param name="destImg"></param>
		public static void CopyExifInformation(Bitmap srcImg, Bitmap destImg) {
			// Every property item of the source is set on the destination, so items with the same
			// id already on destImg are overwritten.
			foreach(PropertyItem prop in srcImg.PropertyItems)
				destImg.SetPropertyItem(prop);
		}

		protected static void SaveJPG(Bitmap img, string fileName, int quality) {
			ImageCodecInfo jpgEncoder = GetEncoderInfo("image/jpeg");

			EncoderParameters myEncoderParameters = new EncoderParameters(1);
			myEncoderParameters.Param[0] = new EncoderParameter(Encoder.Quality, quality);

			// Creates the target directory first; this does nothing if it already exists.
			Directory.CreateDirectory(Path.GetDirectoryName(fileName));

			// If the first save throws ArgumentException, property item 0x8773 is removed from the
			// caller's bitmap and the save is retried once; a second failure propagates.
			try {
				img.Save(fileName, jpgEncoder, myEncoderParameters);
			} catch (ArgumentException) {
				img.RemovePropertyItem(0x8773);
				img.Save(fileName, jpgEncoder, myEncoderParameters);
			}
		}

		/// <summary>
		/// The output is always JPEG, whatever the input name: "photo.png" with sizeName "thumb"
		/// becomes "photo_thumb.jpg". The returned PathInfo carries the final unique name.
		/// </summary>
		internal static PathInfo SaveToDisk(Bitmap img, PathInfo pathInfo, string sizeName, string fileName, int quality) {
			string ext = ".jpg";
			// ASCII conversion runs before the extension is stripped, so it sees the full name.
			if (PathInfo.restrictNameToAscii)
				fileName = FileUtils.SouborNazevAscii(fileName);
			fileName = Path.GetFileNameWithoutExtension(fileName);
			fileName = string.Format("{0}_{1}{2}", fileName, sizeName, ext);

			// The unique copy keeps the save from landing on an existing file; the caller's
			// pathInfo is not the one returned.
			PathInfo pInfo = pathInfo.CopyForUniqueFileName(fileName);

			Directory.CreateDirectory(pInfo.fullDirLocalPath);
			SaveJPG(img, pInfo.fullLocalName, quality);
			return pInfo;
		}

		/// <summary>
		/// Same naming as SaveToDisk, but the caller supplies ext, which is appended as given and
		/// so must include the dot. The temp file is copied byte for byte, not re-encoded.
		/// </summary>
		internal static PathInfo SaveOriginalToDisk(string tempFilePath, string ext, PathInfo pathInfo, string sizeName, string fileName) {
			if (PathInfo.restrictNameToAscii)
				fileName = FileUtils.SouborNazevAscii(fileName);
			fileName = Path.GetFileNameWithoutExtension(fileName);
			fileName = string.Format("{0}_{1}{2}", fileName, sizeName, ext);

			PathInfo pInfo = pathInfo.CopyForUniqueFileName(fileName);

			Directory.CreateDirectory(pInfo.fullDirLocalPath);
			// File.Copy without overwrite throws if the target exists, so this depends on
			// CopyForUniqueFileName picking a free name.
			File.Copy(tempFilePath, pInfo.fullLocalName);
			return pInfo;
		}

		/// <summary>
		/// Returns null when Bitmap construction throws ArgumentException; other exceptions are
		/// rethrown. The caller owns and must dispose the returned bitmap.
		/// </summary>
		internal static Bitmap LoadImgFromFile(string filePath) {
			Bitmap b = null;
			try {
				b = new Bitmap(filePath);
			} catch(ArgumentException) {
				b?.Dispose();
				return null;
			} catch(Exception ex) {
				b?.Dispose();
				throw ex;
			}
			return b;
		}

		public static bool IsJpg(Bitmap img) {
			// Formats are compared by Guid rather than by ImageFormat instance.
			return img.RawFormat.Guid == ImageFormat.Jpeg.Guid;
		}

		public static bool IsCmykJpg(Bitmap img) {
			// Requires both the JPEG raw format and bit 0x0100 set in Flags.
			return img.RawFormat.Guid == ImageFormat.Jpeg.Guid && (img.Flags & 0x0100) > 0;
		}

		/// <summary>
		/// Linear scan of the installed encoders; returns the first exact MIME match, or null if
		/// none matches.
		/// </summary>
		internal static ImageCodecInfo GetEncoderInfo(string mimeType) {
			int j;
			ImageCodecInfo[] encoders;
			encoders = ImageCodecInfo.GetImageEncoders();
			for(j = 0; j < encoders.Length; ++j) {
				if(encoders[j].MimeType == mimeType)
					return encoders[j];
			}
			return null;
		}

		/// <summary>
		/// Exact, case-sensitive match; any other MIME type gives null.
		/// </summary>
		internal static string MimeToExt(string mime) {
			if(mime == "image/jpeg") return ".jpg";
			if(mime == "image/png") return ".png";
			if(mime == "image/gif") return ".gif";
			if(mime == "image/svg+xml") return ".svg";
			return null;
		}

		/// <summary>
		/// Extension checks ignore case and look only at the last extension, so "a.swf.bak" is not
		/// SWF. The ImgInfo overloads test originalName, not fullName.
		/// </summary>
		public static bool IsSWF(string path) {
			return string.Compare(Path.GetExtension(path), ".swf", true) == 0; 
		}

		public static bool IsSWF(ImgInfo imgInfo) {
			return string.Compare(Path.GetExtension(imgInfo.originalName), ".swf", true) == 0; 
		}

		public static bool IsFLV(string path) {
			return string.Compare(Path.GetExtension(path), ".flv", true) == 0; 
		}

		public static bool IsFLV(ImgInfo imgInfo) {
			return string.Compare(Path.GetExtension(imgInfo.originalName), ".flv", true) == 0; 
		}

		public static bool IsMP3(string path) {
			return string.Compare(Path.GetExtension(path), ".mp3", true) == 0; 
		}

		public static bool IsMP3(ImgInfo imgInfo) {
			return string.Compare(Path.GetExtension(imgInfo.originalName), ".mp3", true) == 0; 
		}

		public static bool IsSVG(string path) {
			return string.Compare(Path.GetExtension(path), ".svg", true) == 0; 
		}

		public static bool IsSVG(ImgInfo imgInfo) {
        	return string.Compare(Path.GetExtension(imgInfo.originalName), ".svg", true) == 0; 
		}

		/// <summary>
		/// A configured template maps {srcAndClickUrl}→0, {src}→1, {clickUrl}→2, {width}→3 and
		/// {height}→4. Any other literal braces in it must be doubled, or string.Format will reject
		/// the template.
		/// </summary>
		public static string RawSWFTag {
			get {
                string rawTag = "";
                XmlElement x = (XmlElement)Configs.Config(Cfg.AddIns).GetNode("/SWFTag");
                if (x != null) {
                    rawTag = reSWFTag.Match(x.OuterXml).Groups["content"].Value;
                    rawTag = rawTag
                                .Replace("{srcAndClickUrl}", "{0}")
                                .Replace("{src}", "{1}")
                                .Replace("{clickUrl}", "{2}")
                                .Replace("{width}", "{3}")
                                .Replace("{height}", "{4}");
                } else {
                    // The built-in fallback uses only slots 0, 3 and 4.
                    rawTag = @"
<object classid=""clsid:D27CDB6E-AE6D-11cf-96B8-444553540000"" width=""{3}"" height=""{4}"">
	<param name=""movie"" value=""{0}"" />
	<param name=""allowScriptAccess"" value=""always"" />
	<param name=""wmode"" value=""opaque"" />
	<embed src=""{0}"" quality=""high"" type=""application/x-shockwave-flash"" wmode=""opaque"" allowscriptaccess=""always"" width=""{3}"" height=""{4}"" />
</object>
";
                }
                return rawTag;
			}
		}

		public static string SWFTag(ImgInfo imgInfo) {
			string ret = SWFTag(imgInfo.fullName, imgInfo.width, imgInfo.height, imgInfo.linkUrl);
			return ret;
		}

        /// <summary>
        /// The click URL is unescaped and then escaped, so "a b" and "a%20b" both become "a%20b".
        /// Slot 0 then gets srcPath + "?clickthru=a%20b", while slot 1 keeps the bare srcPath.
        /// </summary>
        public static string SWFTag(string srcPath, int width, int height, string clickUrl) {
			string url;
			string clickUrlEscaped;
			if (clickUrl != "") {
				clickUrlEscaped = Uri.EscapeDataString(Uri.UnescapeDataString(clickUrl));
				url = srcPath + "?clickthru=" + clickUrlEscaped;
			} else {
				url = srcPath;
				clickUrlEscaped = "";
			}
			string s = string.Format(RawSWFTag, url, srcPath, clickUrlEscaped, width, height);
			return s;
		}

		/// <summary>
		/// Unlike the SWF template, there is no fallback: a missing node yields "", so FLVTag
		/// returns an empty string. {root} becomes slot 0, filled with Glob.AppPath.
		/// </summary>
		public static string RawFLVTag {
			get {
                string rawTag = "";
                XmlElement x = (XmlElement)Configs.Config(Cfg.AddIns).GetNode("/FLVTag");
                if (x != null) {
                    rawTag = reFLVTag.Match(x.OuterXml).Groups["content"].Value;
                    rawTag = rawTag
                                .Replace("{root}", "{0}")
                                .Replace("{videoFile}", "{1}");
                }
                return rawTag;
			}
		}

		public static string FLVTag(ImgInfo imgInfo) {
			string s = string.Format(RawFLVTag, Glob.AppPath, imgInfo.fullName);
			return s;
		}

        public static string FLVTag(string srcPath) {
			string s = string.Format(RawFLVTag, Glob.AppPath, srcPath);
			return s;
		}

		/// <summary>
		/// Same scheme as the FLV template, with {soundFile} as slot 1; a missing node also gives
		/// "".
		/// </summary>
		public static string RawMP3Tag {
			get {
                string rawTag = "";
                XmlElement x = (XmlElement)Configs.Config(Cfg.AddIns).GetNode("/MP3Tag");
                if (x != null) {
                    rawTag = reMP3Tag.Match(x.OuterXml).Groups["content"].Value;
                    rawTag = rawTag
                                .Replace("{root}", "{0}")
                                .Replace("{soundFile}", "{1}");
                }
                return rawTag;
			}
		}

		public static string MP3Tag(ImgInfo imgInfo) {
			string s = string.Format(RawMP3Tag, Glob.AppPath, imgInfo.fullName);
			return s;
		}

        public static string MP3Tag(string srcPath) {
			string s = string.Format(RawMP3Tag, Glob.AppPath, srcPath);
			return s;
		}

		[HasTest("T1")]
		public static double ReadResizeValue(string s) {
			if(s == null) return 0;
			if(s == "") return 0;
			decimal divider = 1;
			if(Strings.EndsWith_ext(s, "%")) {
				s = Strings.Substring_ext(s, 0, -1);
				divider = 100;
			}
			s = s.Replace(",", ".");
			// Conv.ToDec is given -1 as its second argument; any negative result is caught by the
			// range check below.
			decimal val = Conv.ToDec(s, -1) / divider;
			if(val < 0) val = -1;
			if(val > 8) val = -1;
			return (double)val;
		}
	}

}
