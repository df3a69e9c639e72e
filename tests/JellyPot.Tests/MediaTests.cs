using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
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

		public static void Start(Action<string> edit = null)
		{
			Cms.Start(d => {
				File.WriteAllText(Path.Combine(d, "site.config"), Config);
				string rt = Path.Combine(d, "runtime.config");
				File.WriteAllText(rt, File.ReadAllText(rt).Replace("</Paths>", "<Trash path=\"/upItems/trash\" /></Paths>").Replace("</Domains>",
					"</Domains><SecurePaths><SecurePath name=\"def\" path=\"/upItems/secure\" downloadPage=\"default\" /></SecurePaths>"));
				edit?.Invoke(d);
			});
			Cms.Request();
		}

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
			int img = ImgDiscUtils.SaveImg("home", "photo", Picture("a.jpg", 200, 100, ImageFormat.Jpeg), "Fotka.jpg", "");
			string pdf = Path.Combine(Web.TempDir(), "Zpráva č. 1.pdf");
			File.WriteAllText(pdf, "%PDF-1.4 zkouška");
			int file = FileDiscUtils.SaveFile("home", "doc", pdf, "");
			Variable v = Variable.Get("home");
			v.SetFieldValue(Language.Get("cs"), "title", "Domů");
			v.SetFieldValue(Language.Empty, "photo", img.ToString());
			v.SetFieldValue(Language.Empty, "doc", file.ToString());
			v.Save();
			return new[] { img, file };
		}
	}

	public class MediaTests
	{
		static bool IsRed(Color c) => c.R > 200 && c.G < 60 && c.B < 60;
		static bool IsWhite(Color c) => c.R > 240 && c.G > 240 && c.B > 240;

		[Fact]
		public void C12_JpegStoredInEverySize_PngAsSimpleImg()
		{
			MediaSite.Start();
			int id = MediaSite.Home()[0];
			string png = MediaSite.Picture("b.png", 30, 20, ImageFormat.Png);
			int icon = ImgDiscUtils.SaveSimpleImg("home", "icon", png, "Ikona.png", "", "", 0, 0);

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
					ResizeCalculation rc = ImgUtils.CalculateSize(src.Size, new ResizeDefinition(100, 100, 100, 100, m, EnlargeMode.Maintain));
					using (Bitmap r = ImgUtils.Resize(src, rc))
					{
						Assert.Equal(new Size(100, 100), r.Size);
						Assert.Equal(m == CropMode.Crop, IsRed(r.GetPixel(50, 5)));
					}
				}
			}
			Assert.Equal(new Size(100, 50), ImgUtils.CalculateSize(new Size(200, 100), new ResizeDefinition(100, 100, 0, 0)).size);
			string err;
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
			Assert.Equal(badImg, Assert.Throws<CmsException>(() => ImgDiscUtils.SaveImg("home", "photo", png, "b.png", "")).Message);
			Assert.Equal(badImg, Assert.Throws<CmsException>(() => ImgDiscUtils.SaveImg("home", "photo", txt, "c.jpg", "")).Message);
			Assert.Equal(TextUtils.GetAdminText("Imgs/SimpleImg/BadType"),
				Assert.Throws<CmsException>(() => ImgDiscUtils.SaveSimpleImg("home", "icon", txt, "c.txt", "", "", 0, 0)).Message);
			Assert.Contains("práva", Assert.Throws<CmsException>(() => ImgDiscUtils.SaveImg("nothing", "photo", png, "b.png", "")).Message);
			Assert.Contains("práva", Assert.Throws<CmsException>(() => FileDiscUtils.SaveFile("nothing", "doc", txt, "")).Message);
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
			Assert.Equal("Zprava_c_1.pdf pdf 17", f.FillPattern("{originalName} {ext} {sizeAsNum}"));
			Assert.True(f.isOnDefaultSecurePath);
			Assert.StartsWith("/admin/fileGet.aspx?f=", f.GetFileLink(false));
			Assert.Equal("/admin/AppLibs/fileIcons/fileIcons16/pdf.png", FileIconInfo.Get(f.ext, FileIconSet.GetDefault()).path);
			Assert.Equal("/admin/AppLibs/fileIcons/fileIcons16/default.png", FileIconInfo.Get("xyz", FileIconSet.Get("default16")).path);
			Assert.Equal(32, FileIconSet.Get("default32").width);
		}
	}
}
