/*
 * Checks how the site starts through Cms.Start: every config loads, an edited config is reloaded
 * on the next request, each config's validator rejects a broken edit, and the licence check
 * refuses keys. Each test builds its own copy of the site, and Dispose calls Cms.Stop so the
 * copy's pending delayed save and the statics Start set do not carry over into the next test.
 * Replace is how the tests break or change a copied file before or after the start.
 */
using System;
using System.IO;
using System.Reflection;
using Bet.JellyPot;
using Bet.WebUtils;
using Xunit;

namespace JellyPot.Tests
{
	/// <summary>
	/// xUnit makes a new instance for each test and disposes it afterwards, so Dispose runs once
	/// after every test, including one that failed.
	/// </summary>
	public class CmsStartTests : IDisposable
	{
		public void Dispose()
		{
			Cms.Stop();
		}

		/// <summary>
		/// Assert.Contains first makes the test fail if the sample web/ no longer holds the text,
		/// instead of writing an unchanged file and testing nothing.
		/// </summary>
		static void Replace(string appDir, string file, string from, string to)
		{
			string p = Path.Combine(appDir, file);
			string s = File.ReadAllText(p);
			Assert.Contains(from, s);
			File.WriteAllText(p, s.Replace(from, to));
		}

		[Fact]
		public void C1_Start_LoadsAllConfigsAndReloadsAChangedOne()
		{
			// Without withRegistration, Start hooks Cms's own BeforeConfigsLoad, so the configs
			// load without the registration step.
			Cms.Start();
			Assert.Equal("Ukázkový web JellyPot", Bet.JellyPot.Glob.projectTitle);
			Assert.Equal(2, LangUtils.GetLangDefinitions().Length);
			Assert.NotNull(PageMapConfig.Current.GetNode("/Pages/Page"));
			Assert.NotNull(AddInsConfig.Current);
			Assert.Equal("Registrační klíč pro doménu {0} není platný.", TextUtils.GetAdminText("Registrations/BadKey1"));
			Assert.NotNull(TextUtils.GetText(Language.Get("en"), "AppBase"));

			// The file changes after the start; the Configs.Ensure inside Cms.Request is expected
			// to notice the change and reload site.config before the title is read again.
			Replace(Cms.AppDir, "site.config", "title=\"Ukázkový web JellyPot\"", "title=\"Changed title of the sample\"");
			Cms.Request();
			Assert.Equal("Changed title of the sample", Bet.JellyPot.Glob.projectTitle);
		}

		static ConfigException StartBroken(string file, string from, string to)
		{
			// The edit runs inside Start, after the copy and before Configs.Ensure, so the
			// ConfigException comes from the first load of the broken file.
			return Assert.Throws<ConfigException>(() => Cms.Start(d => Replace(d, file, from, to)));
		}

		[Fact]
		public void C2_Validators_RejectABrokenConfigWithTheirMessage()
		{
			// Each case changes one element of one config to a value its validator refuses, then
			// checks that configName names that config and that an error quotes the bad value.
			ConfigException e = StartBroken("runtime.config", "<Domain host=\"127.0.0.1\" registrationKey=\"KEY-FROM-THE-MAKER\" />",
				"<Domain host=\"127.0.0.1\" registrationKey=\"KEY-FROM-THE-MAKER\" redirectTo=\"other.example\" />");
			Assert.Equal("Runtime", e.configName);
			Assert.Contains(e.errors, x => x.Contains("other.example"));

			e = StartBroken("site.config", "<Var name=\"home\" type=\"Page\"", "<Var name=\"home\" type=\"NoSuchType\"");
			Assert.Equal("Site", e.configName);
			Assert.Contains(e.errors, x => x.Contains("NoSuchType"));

			e = StartBroken("addIns.config", "<AddIns />",
				"<AddIns><FileIconSet name=\"a\" width=\"16\" height=\"16\" path=\"/\" isDefault=\"true\" /><FileIconSet name=\"b\" width=\"16\" height=\"16\" path=\"/\" isDefault=\"true\" /></AddIns>");
			Assert.Equal("AddIns", e.configName);
			Assert.Contains(e.errors, x => x.Contains("výchozí"));

			e = StartBroken("pagemap.config", "<Type name=\"Article\"", "<Type name=\"Nothing\"");
			Assert.Equal("PageMap", e.configName);
			Assert.Contains(e.errors, x => x.Contains("Nothing"));

			// Renaming the Types element breaks the file's structure, so only the config name is
			// checked, not the error text.
			e = StartBroken("site.config", "<Types>", "<Typos>");
			Assert.Equal("Site", e.configName);
		}

		[Fact]
		public void C2_BrokenSiteConfig_RecoversWhenRestored()
		{
			Cms.Start();
			string site = Path.Combine(Cms.AppDir, "site.config");
			string good = File.ReadAllText(site);
			File.WriteAllText(site, good.Replace("type=\"Page\"", "type=\"NoSuchTypeAtAll\""));
			// The broken file is reloaded on the next request, and the ConfigException surfaces
			// from that request rather than from Start.
			Assert.Throws<ConfigException>(() => Cms.Request());
			// The good text comes back with a trailing space, so the file is not identical to the
			// text that last loaded; the request that follows must load it without a new Start.
			File.WriteAllText(site, good + " ");
			Cms.Request();
			Assert.Equal("sample", Bet.JellyPot.Glob.projectName);
		}

		[Fact]
		public void C3_Licence_RefusesEveryKeyAndTheStartFailsWithTheBadKeyTexts()
		{
			Assert.True(RegKey.IsRegKeys());
			Assert.Throws<RegKeyExeption>(() => RegKey.DeCode("localhost", "KEY-FROM-THE-MAKER"));

			ConfigException e = Assert.Throws<ConfigException>(() => Cms.Start(withRegistration: true));
			Assert.Equal("Runtime", e.configName);
			Assert.Equal("Registrační klíče v souboru runtime.config nejsou platné.", e.Message);
			Assert.Equal(new[] { "Registrační klíč pro doménu 127.0.0.1 není platný." }, e.errors);

			// Same failure when the key comes from a file given by registrationKeyPath instead of
			// an inline registrationKey.
			e = Assert.Throws<ConfigException>(() => Cms.Start(d => {
				File.WriteAllText(Path.Combine(d, "key.xml"), "<Key>ABC-123</Key>");
				Replace(d, "runtime.config", "registrationKey=\"KEY-FROM-THE-MAKER\"", "registrationKeyPath=\"" + Path.Combine(d, "key.xml") + "\"");
			}, withRegistration: true));
			Assert.Equal(new[] { "Registrační klíč pro doménu 127.0.0.1 není platný." }, e.errors);
		}

		[Fact]
		public void C3_VerifyRequest_WithoutValidRegistration_LetsOnlyTheAdminEntryPagesThrough()
		{
			Cms.Start();
			// An empty _regServers array leaves the started site with no valid registration, which
			// is the state VerifyRequest checks for.
			typeof(Bet.JellyPot.Glob).GetField("_regServers", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, new RegKeyL[0]);
			// VerifyRequest returns null for these admin entry pages, so they stay reachable
			// without a valid registration.
			foreach (string page in new[] { "admin/default.aspx", "admin/login.aspx", "admin/registration.aspx", "admin/main.aspx" })
			{
				Web.Request(Cms.AppDir, page);
				Assert.Null(Bet.JellyPot.Glob.ProjectUtils.VerifyRequest());
			}
			// admin/main.aspx with the query v=home is refused, while the same page with no query
			// passes above, so the query matters as well as the page.
			foreach (string[] r in new[] { new[] { "default.aspx", "" }, new[] { "admin/main.aspx", "v=home" } })
			{
				Web.Request(Cms.AppDir, r[0], r[1]);
				CmsRegKeyExceptions e = Assert.Throws<CmsRegKeyExceptions>(() => Bet.JellyPot.Glob.ProjectUtils.VerifyRequest());
				Assert.Equal(TextUtils.GetAdminText("Registrations/BadKey3"), e.Message);
			}
		}
	}
}
