using System;
using System.IO;
using System.Linq;
using Bet.JellyPot;
using Bet.WebUtils;
using Xunit;

namespace JellyPot.Tests
{
	public class CmsStartTests : IDisposable
	{
		public void Dispose()
		{
			Cms.Stop();
		}

		[Fact]
		public void C1_Start_LoadsAllConfigs()
		{
			Cms.Start();
			Assert.Equal("sample", Bet.JellyPot.Glob.projectName);
			Assert.Equal(2, LangUtils.GetLangDefinitions().Length);
			Assert.NotNull(PageMapConfig.Current.GetNode("/Pages/Page"));
			Assert.Equal("Registrační klíč pro doménu {0} není platný.", TextUtils.GetAdminText("Registrations/BadKey1"));
		}
	}
}
