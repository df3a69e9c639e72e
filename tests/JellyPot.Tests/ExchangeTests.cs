/*
 * Tests content exchange on the media site. It covers export in formats 2.2 and 2.1, import of 2.2
 * data into empty data after a dry run, import of a hand-made 1.1 file, the error lists of dry
 * runs, and export and import of texts for translation. Site fills home and two news items.
 * EmptySite starts the site again with the uploaded files but no data, so an export can be
 * imported back and compared with the original. Dispose stops the CMS after each test.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Bet.JellyPot;
using GalviRen;
using Xunit;

namespace JellyPot.Tests
{
	public class ExchangeTests : IDisposable
	{
		public void Dispose()
		{
			Cms.Stop();
		}

		static readonly Language Cs = Language.Get("cs"), En = Language.Get("en");

		/// <summary>
		/// The media site with home filled and two news items.
		/// </summary>
		static void Site()
		{
			MediaSite.Start();
			MediaSite.Home();
			// news is read with Language.Empty: titles are set per language, while views is
			// language-independent.
			Collection news = Collection.Get(Language.Empty, "news");
			foreach (string t in new[] { "První", "Druhá" })
			{
				Variable a = news.GetEmptyVariable(Language.Empty);
				a.SetFieldValue(Cs, "title", t);
				a.SetFieldValue(Language.Empty, "views", "7");
				news.Add(a);
			}
		}

		/// <summary>
		/// Starts the media site again over an empty data folder, with the uploaded files of the site before.
		/// </summary>
		static void EmptySite()
		{
			string from = Path.Combine(Cms.AppDir, "upItems");
			MediaSite.Start(d => {
				// Copies every uploaded file except those under a data folder, so the restarted
				// site has files but no content. Substring drops the source folder and its
				// separator to get the relative path.
				foreach (string f in Directory.GetFiles(from, "*", SearchOption.AllDirectories).Where(x => !x.Contains("/data/")))
				{
					string to = Path.Combine(d, "upItems", f.Substring(from.Length + 1));
					Directory.CreateDirectory(Path.GetDirectoryName(to));
					File.Copy(f, to);
				}
			});
		}

		static XmlDocument Xml(string s)
		{
			XmlDocument d = new XmlDocument();
			d.LoadXml(s);
			return d;
		}

		static string Title(Variable v, Language l) => v.GetField("title").Value(l);

		[Fact]
		public void C16_Export22And21()
		{
			Site();
			XmlDocument x = ExportUtils.XmlExport22();
			Assert.Equal("JellyPotContent", x.DocumentElement.Name);
			Assert.Equal("2.2", x.DocumentElement.GetAttribute("exportVersion"));
			Assert.Equal("Domů", x.SelectSingleNode("/*/Variables/Variable[@name='home']/Field[@name='title']/Lang[@name='cs']").InnerText);
			// The big size of the image is exported with width 120.
			Assert.Equal("120", x.SelectSingleNode("//Img[@originalName='Fotka.jpg']/Size[@name='big'][@securePath='def']/@w").Value);
			Assert.Equal("17", x.SelectSingleNode("//File[@originalName='Zpráva č. 1.pdf'][@securePath='def']/@fileSize").Value);
			// News items are exported in insertion order.
			Assert.Equal(new[] { "První", "Druhá" }, x.SelectNodes("/*/Variables/Collection[@name='news']/Items/Variable/Field[@name='title']").Cast<XmlNode>().Select(n => n.InnerText));

			// Format 2.1 uses the older root element and the attribute names clientName and
			// namedPath.
			x = ExportUtils.XmlExport21();
			Assert.Equal("WebInContent", x.DocumentElement.Name);
			Assert.NotNull(x.SelectSingleNode("//File[@clientName='Zpráva č. 1.pdf'][@namedPath='def']"));
		}

		[Fact]
		public void C17_Import22IntoEmptyData_DryRunFirst()
		{
			Site();
			XmlDocument x = ExportUtils.XmlExport22();
			EmptySite();
			XmlTestImporter20 test = new XmlTestImporter20(ExiVersion.Ver22);
			// The dry run reports no errors and saves nothing: home is still unsaved, with id -1.
			test.Import(x);
			Assert.True(test.isNoErrs);
			Assert.Equal(-1, Variable.Get("home").id);

			XmlImporter20 real = new XmlImporter20(ExiVersion.Ver22);
			real.Import(x);
			Assert.True(real.isNoErrs);
			XmlDocument again = ExportUtils.XmlExport22();
			// Copies the export's date attribute, because each export stamps its own; the rest
			// must match exactly after the round trip.
			again.DocumentElement.SetAttribute("date", x.DocumentElement.GetAttribute("date"));
			Assert.Equal(x.OuterXml, again.OuterXml);
			// Importing also restores the image file on disk.
			Assert.True(File.Exists(ImgInfo.Get(Variable.Get("home").GetField("photo").Value(Language.Empty).ToInt(), "big").fullLocalName));

			// tree items with a reference keep their tree parent, in whatever order the importer meets the two
			Action<string> menuWithAuthor = d => File.WriteAllText(Path.Combine(d, "site.config"), File.ReadAllText(Path.Combine(d, "site.config"))
				.Replace("<SimpleText name=\"title\" langDepend=\"values\" />", "<SimpleText name=\"title\" langDepend=\"values\" /><Reference name=\"author\" sourceCol=\"authors\" />"));
			Cms.Start(menuWithAuthor);
			Cms.Request();
			Collection authors = Collection.Get(Language.Empty, "authors"), menu = Collection.Get(Cs, "menu");
			Variable a = authors.GetEmptyVariable(Language.Empty);
			a.SetFieldValue(Language.Empty, "name", "Karel");
			string author = VarIdUtils.CodeInt(authors.Add(a, 0));
			int topId = menu.Add(menu.GetEmptyVariable(Cs), 0);
			for (int i = 0; i < 20; i++)
			{
				Variable child = menu.GetEmptyVariable(Cs);
				child.SetFieldValue(Language.Empty, "author", author);
				menu.Add(child, topId);
			}
			x = ExportUtils.XmlExport22();
			Cms.Start(menuWithAuthor);
			Cms.Request();
			real = new XmlImporter20(ExiVersion.Ver22);
			real.Import(x);
			Assert.True(real.isNoErrs);
			// Every menu item except the top one must still have the top item as its tree parent.
			Assert.All(Collection.Get(Cs, "menu").Cast<Variable>().Where(v => v.id != topId), v => Assert.Equal(topId, VarUtils.GetTreeParent(v).id));
		}

		[Fact]
		public void DryRun22_ChecksReferencesAndTreeParentsOfItemsItDoesNotSave()
		{
			Cms.Start();
			Cms.Request();
			Collection authors = Collection.Get(Language.Empty, "authors"), news = Collection.Get(Language.Empty, "news"), menu = Collection.Get(Cs, "menu");
			Variable a = authors.GetEmptyVariable(Language.Empty);
			a.SetFieldValue(Language.Empty, "name", "Karel");
			string author = VarIdUtils.CodeInt(authors.Add(a, 0));
			Variable n = news.GetEmptyVariable(Language.Empty);
			n.SetFieldValue(Language.Empty, "author", author);
			n.SetFieldValue(Language.Empty, "related", author);
			news.Add(n, 0);
			int topId = menu.Add(menu.GetEmptyVariable(Cs), 0);
			menu.Add(menu.GetEmptyVariable(Cs), topId);
			string top = VarIdUtils.CodeInt(topId);
			XmlDocument x = ExportUtils.XmlExport22();
			XmlTestImporter20 test = new XmlTestImporter20(ExiVersion.Ver22);
			test.Import(x);
			// A clean export passes the dry run with no messages.
			Assert.Equal(new string[0], test.errs.errMsgs);

			// Emptying authors leaves the author references dangling, and renaming the top item's
			// id leaves its child's parent dangling.
			x.SelectSingleNode("//Collection[@name='authors']/Items").RemoveAll();
			x.SelectSingleNode("//Collection[@name='menu']/Items/Variable[@id='" + top + "']").Attributes["id"].Value = "zzzzzz";
			test = new XmlTestImporter20(ExiVersion.Ver22);
			test.Import(x);
			// The three messages come in this order: reference, reference collection, tree parent.
			// Each shows id=-1 because the dry run saves nothing.
			Assert.Equal(new[] {
				"Promenna id=-1 v referenci v poli author odkazuje na neexistujici promennou " + author + ".",
				"Promenna id=-1 v refkolekci v poli related odkazuje na neexistujici promennou " + author + ".",
				"Promenna id=-1 odkazuje v atributu parent na neexistujici promennou " + top + "." }, test.errs.errMsgs);
		}

		/// <summary>
		/// A format string: {0} and {2} take the coded ids and {1} and {3} the plain ids of the two
		/// news items. The thumb size gives a plain path, and the big size a named path.
		/// </summary>
		const string File11 = @"<WebInContent app=""WebIn"" exportVersion=""1.1"">
  <Variable name=""home"" id=""7"" typeName=""Page"" created=""1.2.2010 10:00:00"">
    <Field name=""title"" type=""SimpleText""><cs>Domů</cs><en>Home</en></Field>
    <Field name=""photo"" type=""Img"">
      <Img id=""9"" clientName=""Fotka.jpg"">
        <Size sizeName=""thumb"" path=""/upItems/imgs/2010/Fotka_thumb.jpg"" w=""50"" h=""50"" />
        <Size sizeName=""big"" namedPath=""def/2010"" path=""/old/place/Fotka_big.jpg"" w=""120"" h=""120"" />
      </Img>
    </Field>
  </Variable>
  <Collection name=""news"" typeName=""Article"">
    <Variable name=""news({0})"" id=""{1}"" typeName=""Article""><Field name=""title"" type=""SimpleText""><cs>První</cs></Field><Field name=""views"" type=""Int"">3</Field></Variable>
    <Variable name=""news({2})"" id=""{3}"" typeName=""Article""><Field name=""title"" type=""SimpleText""><cs>Druhá</cs></Field></Variable>
  </Collection>
</WebInContent>";

		[Fact]
		public void C17_Import11HandMadeFile()
		{
			MediaSite.Start();
			XmlDocument x = Xml(string.Format(File11, VarIdUtils.CodeInt(501), 501, VarIdUtils.CodeInt(502), 502));
			XmlTestImporter11 test = new XmlTestImporter11();
			test.Import(x);
			// The hand-made file passes the 1.1 dry run with no errors.
			Assert.Equal(new string[0], test.errs.errMsgs);

			new XmlImporter11().Import(x);
			Variable home = Variable.Get("home");
			// The imported id, 7, is kept.
			Assert.Equal(7, home.id);
			Assert.Equal("Home", Title(home, En));
			int img = home.GetField("photo").Value(Language.Empty).ToInt();
			Assert.Equal(Path.Combine(Cms.AppDir, "upItems/imgs/2010/Fotka_thumb.jpg"), ImgInfo.Get(img, "thumb").fullLocalName);
			// The big size's named path def/2010 places the file under upItems/secure/2010 instead
			// of the given path.
			Assert.Equal(Path.Combine(Cms.AppDir, "upItems/secure/2010/Fotka_big.jpg"), ImgInfo.Get(img, "big").fullLocalName);
			Collection news = Collection.Get(Language.Empty, "news");
			Assert.Equal(new[] { "První", "Druhá" }, news.Cast<Variable>().Select(v => Title(v, Cs)));
			Assert.Equal("3", news.GetById(501).GetField("views").Value(Language.Empty));
		}

		[Fact]
		public void DryRuns_ReportDataErrors()
		{
			MediaSite.Start();
			XmlTestImporter20 t20 = new XmlTestImporter20(ExiVersion.Ver22);
			string sid = VarIdUtils.CodeInt(501);
			// The file holds five errors, reported in document order: an undefined variable, an
			// unknown field, a language value in a language-independent field, a duplicate id, and
			// an undefined collection.
			t20.Import(Xml($@"<JellyPotContent exportVersion=""2.2""><Variables>
  <Variable name=""nothing"" id=""a1"" type=""Page"" />
  <Variable name=""home"" id=""a2"" type=""Page""><Field name=""color"" type=""SimpleText"">red</Field></Variable>
  <Collection name=""news"" type=""Article""><Items>
    <Variable name=""news({sid})"" id=""{sid}"" type=""Article""><Field name=""views"" type=""Int""><Lang name=""en"">3</Lang></Field></Variable>
    <Variable name=""news({sid})"" id=""{sid}"" type=""Article"" />
  </Items></Collection>
  <Collection name=""nix"" type=""Article"" />
</Variables></JellyPotContent>"));
			string[] m = t20.errs.errMsgs;
			Assert.Equal(5, m.Length);
			Assert.Equal("Proměnná *nothing* není v site.config definována.", m[0]);
			Assert.Equal("Proměnná *home* neobsahuje pole *color*.", m[1]);
			Assert.Contains("je jazykově nezávislé.", m[2]);
			Assert.Equal($"Proměnná *news({sid})* používá duplicitní ID.", m[3]);
			Assert.Equal("Kolekce *nix* není v site.config definována.", m[4]);

			XmlDocument x11 = Xml(@"<WebInContent exportVersion=""1.1""><Variable name=""nothing"" id=""1"" typeName=""Page"" /><Collection name=""nix"" typeName=""Article"" /></WebInContent>");
			XmlTestImporter11 t11 = new XmlTestImporter11();
			t11.Import(x11);
			Assert.Equal(new[] { "Root promenna *nothing* pouziva nedefinovane jmeno.", "Kolekce *nix* pouziva nedefinovane jmeno." }, t11.errs.errMsgs);
			// The real 1.1 importer throws on undefined names. The real 2.0 importer, given an
			// undefined variable, returns without throwing.
			Assert.Throws<CmsVariableNameException>(() => new XmlImporter11().Import(x11));
			new XmlImporter20(ExiVersion.Ver22).Import(Xml("<JellyPotContent><Variables><Variable name=\"nothing\" id=\"a1\" /></Variables></JellyPotContent>"));
		}

		[Fact]
		public void C18_TextsExportedForTranslation_TranslationImported()
		{
			Site();
			XmlDocument x = TranslateUtils.Export(En);
			Assert.Equal("en", x.DocumentElement.GetAttribute("lang"));
			// The export lists title fields for home first, then for the news items.
			Assert.Equal(new[] { "Domů", "První", "Druhá" }, x.SelectNodes("//Field[@name='title']").Cast<XmlNode>().Select(n => n.InnerText));
			foreach (XmlNode n in x.SelectNodes("//Field[@name='title']"))
				n.InnerText = n.InnerText == "Domů" ? "Home" : n.InnerText == "První" ? "First" : "Second";

			TranslateImporter ti = new TranslateImporter(En);
			ti.Import(x);
			Assert.True(ti.isNoErrs);
			Assert.Equal("Home", Title(Variable.Get("home"), En));
			// Importing the translation changes only En; the Cs title stays.
			Assert.Equal("Domů", Title(Variable.Get("home"), Cs));
			Assert.Equal(new[] { "First", "Second" }, Collection.Get(Language.Empty, "news").Cast<Variable>().Select(v => Title(v, En)));
		}

		[Fact]
		public void TranslationImport_ReportsErrors()
		{
			Site();
			string home = Variable.Get("home").sid, item = Collection.Get(Language.Empty, "news").Cast<Variable>().First().sid;
			TranslateImporter ti = new TranslateImporter(En);
			// Holds three errors: an unknown id, an unknown field, and a field that is not
			// language-dependent.
			ti.Import(Xml($@"<TextsToTranslate lang=""en""><Variable id=""zzzzzz"" /><Variable id=""{home}""><Field name=""color"">red</Field></Variable>
<Collection name=""news""><Variable id=""{item}""><Field name=""views"">9</Field></Variable></Collection></TextsToTranslate>"));
			Assert.Equal(new[] {
				"Proměnná zzzzzz nebyla v databázi nalezena.",
				"Proměnná home neobsahuje pole color.",
				$"Pole views proměnné news({item}) není označeno jako jazykově závislé." }, ti.errs);
		}
	}
}
