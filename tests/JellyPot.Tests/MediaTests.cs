/*
 * Tests how the CMS stores, resizes, serves, checks and repairs uploaded images and files. The
 * static MediaSite helper restarts the CMS with a small site config, a trash path and a secure
 * path named def, draws solid red pictures, and fills the home variable. The test class checks
 * stored sizes and pixels, the resize arithmetic, refused uploads, file info and icons, and
 * download pages. It also covers the check, repair and trash passes. Tests that need a site call
 * MediaSite.Start before Home, and Dispose stops the CMS after every test.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.Compilation;
using Bet.JellyPot;
using Bet.JellyPot.ImgResizing;
using Xunit;
using FileInfo = Bet.JellyPot.FileInfo;

namespace JellyPot.Tests
{
	/// <summary>
	/// A site with an Img field of two sizes (thumb crops on the public path, big places on the default secure path),
	/// a SimpleImg and a File field on the default secure path.
	/// </summary>
	static class MediaSite
	{
		/// <summary>
		/// Page has photo with two sizes: thumb is 50×50 in the default crop mode, and big is
		/// 120×120 placed on secure path def. Page also has icon and doc, with doc on def. Article
		/// exists only as the item type of the news collection; home is a single Page variable.
		/// </summary>
		const string Config = @"<?xml version=""1.0"" encoding=""utf-8""?>
<Site xmlns=""urn:jellypot:site"">
  <Project name=""media"" />
  <Languages><Language name=""cs"" culture=""cs-CZ"" /><Language name=""en"" culture=""en-GB"" /></Languages>
  <Types>
    <Type name=""Page"">
      <SimpleText name=""title"" langDepend=""firstValue"" />
      <Img name=""photo"">
        <Size name=""thumb"" width=""50"" height=""50"" />
        <Size name=""big"" width=""120"" height=""120"" cropMode=""place"" securePath=""def"" />
      </Img>
      <SimpleImg name=""icon"" />
      <File name=""doc"" securePath=""def"" />
    </Type>
    <Type name=""Article"">
      <SimpleText name=""title"" langDepend=""firstValue"" />
      <Int name=""views"" />
    </Type>
  </Types>
  <Vars><Var name=""home"" type=""Page"" /><Collection name=""news"" itemType=""Article"" /></Vars>
</Site>";

		/// <summary>
		/// The edit callback runs after both config files are written, so it can rewrite either of
		/// them; C15_PlacedSizeRepairedFromASmallerCanvasCopy uses this to change the sizes.
		/// </summary>
		public static void Start(Action<string> edit = null)
		{
			// The XML store writes a data file from a timer up to 2 s after a change (DbXUtils), where Glob then points: the new site starts without it.
			foreach (string f in new[] { "lazyVars", "lazyUsers" })
			{
				// Reads the non-public static Lazy fields lazyVars and lazyUsers of DbXUtils; if
				// either is renamed, GetField returns null and this line throws
				// NullReferenceException.
				IADataFileInfo i = ((Lazy<IADataFileInfo>)typeof(DbXUtils).GetField(f, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Value;
				i.timer?.Dispose();
				i.timer = null;
				i.currentxDoc = null;
			}
			Cms.Start(d => {
				File.WriteAllText(Path.Combine(d, "site.config"), Config);
				string rt = Path.Combine(d, "runtime.config");
				// The trash and secure paths are spliced in before the closing tags; if
				// runtime.config lacks </Paths> or </Domains>, Replace leaves it unchanged and the
				// tests that rely on upItems/secure or upItems/trash fail.
				File.WriteAllText(rt, File.ReadAllText(rt).Replace("</Paths>", "<Trash path=\"/upItems/trash\" /></Paths>").Replace("</Domains>",
					"</Domains><SecurePaths><SecurePath name=\"def\" path=\"/upItems/secure\" downloadPage=\"default\" /></SecurePaths>"));
				edit?.Invoke(d);
			});
			Cms.Request();
		}

		/// <summary>
		/// The picture is red in every pixel, so IsRed and IsWhite can tell picture pixels from
		/// padding after resizing. A second call with the same name overwrites the earlier file.
		/// </summary>
		public static string Picture(string name, int w, int h, ImageFormat f)
		{
			string p = Path.Combine(Web.TempDir(), name);
			using (Bitmap b = new Bitmap(w, h))
			{
				using (Graphics g = Graphics.FromImage(b))
					g.Clear(Color.Red);
				b.Save(p, f);
			}
			return p;
		}

		/// <summary>
		/// home with a JPEG in photo and a PDF in doc; returns their ids.
		/// </summary>
		public static int[] Home()
		{
			// The 200×100 JPEG is stored under its original name Fotka.jpg, and each size gets a
			// suffix, as in Fotka_thumb.jpg.
			int img = ImgDiscUtils.SaveImg("home", "photo", Picture("a.jpg", 200, 100, ImageFormat.Jpeg), "Fotka.jpg", "");
			string pdf = Path.Combine(Web.TempDir(), "Zpráva č. 1.pdf");
			// WriteAllText encodes UTF-8 without a BOM, so this content is 17 bytes: nine ASCII
			// characters, six more, and two bytes for š.
			File.WriteAllText(pdf, "%PDF-1.4 zkouška");
			int file = FileDiscUtils.SaveFile("home", "doc", pdf, "");
			Variable v = Variable.Get("home");
			v.SetFieldValue(Language.Get("cs"), "title", "Domů");
			// photo and doc are set through Language.Empty, while title is set per language
			// through cs.
			v.SetFieldValue(Language.Empty, "photo", img.ToString());
			v.SetFieldValue(Language.Empty, "doc", file.ToString());
			v.Save();
			return new[] { img, file };
		}
	}

	/// <summary>
	/// xUnit creates one instance for each test, so Dispose stops the CMS after each test and the
	/// next Start begins clean.
	/// </summary>
	public class MediaTests : IDisposable
	{
		public void Dispose()
		{
			Cms.Stop();
		}

		/// <summary>
		/// The thresholds allow for JPEG compression, which shifts pure red and pure white
		/// slightly.
		/// </summary>
		static bool IsRed(Color c) => c.R > 200 && c.G < 60 && c.B < 60;
		static bool IsWhite(Color c) => c.R > 240 && c.G > 240 && c.B > 240;

		[Fact]
		public void C12_JpegStoredInEverySize_PngAsSimpleImg()
		{
			MediaSite.Start();
			int id = MediaSite.Home()[0];
			string png = MediaSite.Picture("b.png", 30, 20, ImageFormat.Png);
			int icon = ImgDiscUtils.SaveSimpleImg("home", "icon", png, "Ikona.png", "", "", 0, 0);

			// The 200×100 source cropped to 50×50 leaves red at corner (0,0). Placed into 120×120,
			// it keeps its 2:1 ratio at 120×60, so the top rows are white padding at (60,5) and
			// the centre (60,60) is red.
			ImgInfo thumb = ImgInfo.Get(id, "thumb"), big = ImgInfo.Get(id, "big");
			Assert.Equal(Path.Combine(Cms.AppDir, "upItems/imgs/Fotka_thumb.jpg"), thumb.fullLocalName);
			Assert.Equal(Path.Combine(Cms.AppDir, "upItems/secure/Fotka_big.jpg"), big.fullLocalName);
			using (Bitmap t = new Bitmap(thumb.fullLocalName))
			using (Bitmap b = new Bitmap(big.fullLocalName))
			{
				Assert.Equal(new Size(50, 50), t.Size);
				Assert.True(IsRed(t.GetPixel(0, 0)));
				Assert.Equal(new Size(120, 120), b.Size);
				Assert.True(IsWhite(b.GetPixel(60, 5)));
				Assert.True(IsRed(b.GetPixel(60, 60)));
			}
			Assert.Equal(new Size(120, 120), big.size);
			ImgInfo simple = ImgInfo.GetForSimpleImg(icon);
			Assert.Equal(new Size(30, 20), simple.size);
			// A SimpleImg is stored byte for byte as uploaded, under the _default suffix.
			Assert.Equal(File.ReadAllBytes(png), File.ReadAllBytes(Path.Combine(Cms.AppDir, "upItems/imgs/Ikona_default.png")));
		}

		[Theory]
		[InlineData(100, 50, EnlargeMode.Maintain, 100, 50)]
		[InlineData(100, 50, EnlargeMode.Maximize, 200, 100)]
		[InlineData(100, 50, EnlargeMode.Minimize, 20, 10)]
		[InlineData(400, 100, EnlargeMode.Maintain, 200, 50)]
		[InlineData(400, 100, EnlargeMode.MaintainCrop, 200, 100)]
		public void ResizeRanges_FollowEnlargeMode(int w, int h, EnlargeMode mode, int rw, int rh)
		{
			// Width and height share the limits 10 to 200. Maximize grows 100×50 until the width
			// hits 200, giving 200×100. Minimize shrinks it until the height hits 10, giving
			// 20×10. With 400×100, Maintain shrinks it to fit 200 wide, giving 200×50, while
			// MaintainCrop gives 200×100.
			ResizeCalculation rc = ResizeCalculation.CalculateSize(new Size(w, h), new ResizeDefinition(10, 200, 10, 200, CropMode.Crop, mode));
			Assert.Equal(new Size(rw, rh), rc.size);
		}

		[Fact]
		public void ResizeFixed_CropsOrPlaces()
		{
			using (Bitmap src = new Bitmap(200, 100))
			{
				using (Graphics g = Graphics.FromImage(src))
					g.Clear(Color.Red);
				foreach (CropMode m in new[] { CropMode.Crop, CropMode.Place })
				{
					// Both modes give a 100×100 result. Crop fills it from the middle of the
					// 200×100 source, while Place fits the source as 100×50, leaving the row y=5
					// as padding and not red.
					ResizeCalculation rc = ImgUtils.CalculateSize(src.Size, new ResizeDefinition(100, 100, 100, 100, m, EnlargeMode.Maintain));
					using (Bitmap r = ImgUtils.Resize(src, rc))
					{
						Assert.Equal(new Size(100, 100), r.Size);
						Assert.Equal(m == CropMode.Crop, IsRed(r.GetPixel(50, 5)));
					}
				}
			}
			// Zero limits in the second pair leave that side to the ratio: the width is held at
			// 100, so 200×100 becomes 100×50.
			Assert.Equal(new Size(100, 50), ImgUtils.CalculateSize(new Size(200, 100), new ResizeDefinition(100, 100, 0, 0)).size);
			string err;
			// A size text whose lower limit 300 is above its upper limit 50 is rejected with a
			// Czech message in err.
			Assert.False(ResizeDefinition.IsSizeDefCorrect("300-50", out err));
			Assert.Equal("Dolní limit nesmí být větší než horní limit.", err);
		}

		[Fact]
		public void BadUploads_AreRefused()
		{
			MediaSite.Start();
			string png = MediaSite.Picture("b.png", 30, 20, ImageFormat.Png);
			string txt = Path.Combine(Web.TempDir(), "c.txt");
			File.WriteAllText(txt, "not an image");
			string badImg = TextUtils.GetAdminText("Imgs/Img/BadType");
			// The photo field refuses the PNG here. It also refuses text saved as c.jpg, so a .jpg
			// name alone does not pass.
			Assert.Equal(badImg, Assert.Throws<CmsException>(() => ImgDiscUtils.SaveImg("home", "photo", png, "b.png", "")).Message);
			Assert.Equal(badImg, Assert.Throws<CmsException>(() => ImgDiscUtils.SaveImg("home", "photo", txt, "c.jpg", "")).Message);
			Assert.Equal(TextUtils.GetAdminText("Imgs/SimpleImg/BadType"),
				Assert.Throws<CmsException>(() => ImgDiscUtils.SaveSimpleImg("home", "icon", txt, "c.txt", "", "", 0, 0)).Message);
			// A variable name that does not exist fails with a rights message for both images and
			// files.
			Assert.Contains("práva", Assert.Throws<CmsException>(() => ImgDiscUtils.SaveImg("nothing", "photo", png, "b.png", "")).Message);
			Assert.Contains("práva", Assert.Throws<CmsException>(() => FileDiscUtils.SaveFile("nothing", "doc", txt, "")).Message);
			// None of the refused uploads left the images folder behind.
			Assert.False(Directory.Exists(Path.Combine(Cms.AppDir, "upItems/imgs")));
		}

		[Fact]
		public void C13_FileStored_InfoAndIcon()
		{
			MediaSite.Start();
			int id = MediaSite.Home()[1];
			FileInfo f = FileInfo.Get(id);
			Assert.Equal(Path.Combine(Cms.AppDir, "upItems/secure/Zprava_c_1.pdf"), f.fullLocalName);
			Assert.Equal("%PDF-1.4 zkouška", File.ReadAllText(f.fullLocalName));
			// The original name is normalised to Zprava_c_1.pdf. sizeAsNum is the 17 bytes written
			// by Home.
			Assert.Equal("Zprava_c_1.pdf pdf 17", f.FillPattern("{originalName} {ext} {sizeAsNum}"));
			Assert.True(f.isOnDefaultSecurePath);
			Assert.StartsWith("/admin/fileGet.aspx?f=", f.GetFileLink(false));
			Assert.Equal("/admin/AppLibs/fileIcons/fileIcons16/pdf.png", FileIconInfo.Get(f.ext, FileIconSet.GetDefault()).path);
			// An unknown extension falls back to default.png in the chosen icon set.
			Assert.Equal("/admin/AppLibs/fileIcons/fileIcons16/default.png", FileIconInfo.Get("xyz", FileIconSet.Get("default16")).path);
			Assert.Equal(32, FileIconSet.Get("default32").width);
		}

		/// <summary>
		/// Renders a page in-process into a memory buffer and returns the response through r for
		/// its headers. The text after the first '?' of link becomes the query; with no '?',
		/// IndexOf gives -1 and the whole link is used.
		/// </summary>
		static byte[] Get(string page, string link, out HttpResponse r)
		{
			MemoryStream ms = new MemoryStream();
			using (StreamWriter w = new StreamWriter(ms))
			{
				HttpContext c = Cms.Request(page, link.Substring(link.IndexOf('?') + 1), w);
				typeof(HttpContext).GetMethod("BeginTimeoutPossible", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, null); // Response.End ends the page, as under the host
				((IHttpHandler)BuildManager.CreateInstanceFromVirtualPath("/" + page, typeof(System.Web.UI.Page))).ProcessRequest(c);
				// Flush is needed before the writer is disposed so that the buffer holds the whole
				// body; ToArray still works after the stream is closed.
				c.Response.Flush();
				r = c.Response;
			}
			return ms.ToArray();
		}

		[Fact]
		public void C14_ImgAndFileServed_ByCodeAndById()
		{
			// The rule shows the downloads to anybody, so the custom pages serve without a login.
			const string rule = "<JPC:SecureRule runat=\"server\" visibleFor=\"anybody\" />";
			MediaSite.Start(d => {
				File.WriteAllText(Path.Combine(d, "getFile.aspx"), "<%@ Page %><JPC:SecureFileDownload runat=\"server\" type=\"Page.doc\">" + rule + "</JPC:SecureFileDownload>");
				File.WriteAllText(Path.Combine(d, "getImg.aspx"), "<%@ Page %><JPC:SecureImgDownload runat=\"server\" type=\"Page.photo\">" + rule + "</JPC:SecureImgDownload>");
			});
			int[] ids = MediaSite.Home();
			byte[] big = File.ReadAllBytes(ImgInfo.Get(ids[0], "big").fullLocalName), pdf = File.ReadAllBytes(FileInfo.Get(ids[1]).fullLocalName);
			HttpResponse r;

			Assert.Equal(big, Get("admin/imgGet.aspx", Bet.JellyPot.Admin.ImgGet.LinkImgForUser(ids[0], "big"), out r));
			Assert.Equal("image/jpeg", r.ContentType);
			// An admin request by id with w=50&h=50 returns the stored thumb bytes, so the size is
			// picked from the dimensions.
			Assert.Equal(File.ReadAllBytes(ImgInfo.Get(ids[0], "thumb").fullLocalName), Get("admin/imgGet.aspx", "?i=" + ids[0] + "&w=50&h=50", out r));
			// The download page sends the big copy as an attachment named after the original
			// upload, Fotka.jpg.
			Assert.Equal(big, Get("getImg.aspx", Bet.JellyPot.UI.SecureImgDownload.GetImgLink("/getImg.aspx", ids[0], "big"), out r));
			Assert.Equal("attachment; filename=\"Fotka.jpg\"", r.Headers["Content-Disposition"]);

			Assert.Equal(pdf, Get("admin/fileGet.aspx", FileInfo.Get(ids[1]).GetFileLink(false), out r));
			Assert.Equal("application/pdf", r.ContentType);
			Assert.Equal("attachment; filename=\"Zprava_c_1.pdf\"", r.Headers["Content-Disposition"]);
			Assert.Equal(pdf, Get("admin/fileGet.aspx", "?i=" + ids[1], out r));
			Assert.Equal(pdf, Get("getFile.aspx", Bet.JellyPot.UI.SecureFileDownload.GetFileLink("/getFile.aspx", ids[1], true), out r));
			Assert.Equal("application/pdf", r.ContentType);
			// With true passed to GetFileLink, the PDF is sent without a Content-Disposition
			// header.
			Assert.Null(r.Headers["Content-Disposition"]);

			Assert.Equal("application/octet-stream", Bet.JellyPot.UI.MimeUtils.GetMime("a.xyz"));
			MemoryStream gif = new MemoryStream();
			// The error picture is a GIF of the requested 300×200, and Write returns its MIME
			// type.
			Assert.Equal("image/gif", ErrImg.Write(gif, 404, "Nenalezeno", 300, 200));
			using (Bitmap b = new Bitmap(gif))
				Assert.Equal(new Size(300, 200), b.Size);
		}

		[Fact]
		public void C15_BrokenMediaChecked_Repaired_OrphansTrashed()
		{
			MediaSite.Start();
			int[] ids = MediaSite.Home();
			// The orphan is stored but never assigned to a field, so the trash pass treats it as
			// unused.
			int orphan = ImgDiscUtils.SaveImg("home", "photo", MediaSite.Picture("c.jpg", 80, 80, ImageFormat.Jpeg), "Sirotek.jpg", "");
			string thumb = ImgInfo.Get(ids[0], "thumb").fullLocalName, orphanThumb = ImgInfo.Get(orphan, "thumb").fullLocalName;
			File.Delete(thumb);
			File.Delete(FileInfo.Get(ids[1]).fullLocalName);

			Assert.Equal(new[] { "Obrázek velikosti thumb chybí na disku." }, ImgCheckUtils.CheckAll().errMsgs);
			Assert.Equal(new[] { "Soubor chybí na disku." }, FileCheckUtils.CheckAll().errMsgs);
			// The missing thumb can be rebuilt from the image's remaining copy. The deleted PDF
			// has no other copy, so the file repair returns false.
			Assert.True(ImgCheckUtils.RepairAll());
			Assert.False(FileCheckUtils.RepairAll());
			Assert.True(ImgCheckUtils.CheckAll().isNoErrs);
			using (Bitmap b = new Bitmap(ImgInfo.Get(ids[0], "thumb").fullLocalName))
				Assert.Equal(new Size(50, 50), b.Size);

			ImgTrasher t = new ImgTrasher();
			t.Proceed();
			// The orphan's two sizes are counted. The thumb goes to trash/imgs and the big copy to
			// trash/def, named after its secure path. Home's rebuilt thumb stays in place.
			Assert.Equal(2, t.countFiles);
			Assert.True(t.errs.isNoErrs);
			Assert.False(File.Exists(orphanThumb));
			Assert.True(File.Exists(Path.Combine(Cms.AppDir, "upItems/trash/imgs/Sirotek_thumb.jpg")));
			Assert.True(File.Exists(Path.Combine(Cms.AppDir, "upItems/trash/def/Sirotek_big.jpg")));
			Assert.True(File.Exists(thumb));
		}

		[Fact]
		public void C15_PlacedSizeRepairedFromASmallerCanvasCopy()
		{
			// Only the names and dimensions are replaced, so card keeps cropMode place and
			// securePath def. side becomes a free size of at most 300×300.
			MediaSite.Start(d => File.WriteAllText(Path.Combine(d, "site.config"), File.ReadAllText(Path.Combine(d, "site.config"))
				.Replace("name=\"thumb\" width=\"50\" height=\"50\"", "name=\"side\" width=\"max 300\" height=\"max 300\"")
				.Replace("name=\"big\" width=\"120\" height=\"120\"", "name=\"card\" width=\"200\" height=\"200\"")));
			int img = ImgDiscUtils.SaveImg("home", "photo", MediaSite.Picture("w.jpg", 500, 200, ImageFormat.Jpeg), "W.jpg", "");
			Variable v = Variable.Get("home");
			v.SetFieldValue(Language.Empty, "photo", img.ToString());
			v.Save();
			// After card is deleted, the remaining copy is side, which holds the 500×200 source
			// shrunk to fit within 300×300. The repair has to produce the full 200×200 card from
			// it.
			File.Delete(ImgInfo.Get(img, "card").fullLocalName);

			Assert.True(ImgCheckUtils.RepairAll());
			using (Bitmap b = new Bitmap(ImgInfo.Get(img, "card").fullLocalName))
				Assert.Equal(new Size(200, 200), b.Size);
		}
	}
}
