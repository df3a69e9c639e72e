using System;
using System.IO;
using System.Web;
using System.Web.UI;
using Bet.AppBase.UI;
using Xunit;

namespace JellyPot.Tests
{
	public class RhymixTests
	{
		static string Render(Action<Page> build)
		{
			var sw = new StringWriter();
			var ctx = Web.Request(Web.WebDir, "default.aspx", "", sw);
			((IHttpHandler)new ASP.rhymix_aspx(build)).ProcessRequest(ctx);
			ctx.Response.Flush();
			return sw.ToString();
		}

		class AtLoad : Control
		{
			readonly Action a;
			public AtLoad(Action a) { this.a = a; }
			protected override void OnLoad(EventArgs e) { a(); }
		}

		[Fact]
		public void R3_JsonTag_WritesRegisteredValuesAsEscapedJson()
		{
			var html = Render(p =>
			{
				p.Controls.Add(new AtLoad(() =>
				{
					JsUtils.RegisterJsVariable("msg", "a\"b'c\n\\");
					JsUtils.RegisterJsVariable("n", new[] { 1, 2 });
				}));
				p.Controls.Add(new JsonTag());
			});
			Assert.Equal("<div class=\"jsonData\">{\"msg\":\"a\\\"b'c\\n\\\\\",\"n\":[1,2]}</div>", html);
			Assert.Equal("\"x\\ty\"", ((JsonValue)"x\ty").ToString());
		}

		[Fact]
		public void R4_DivAndSpan_RenderTagAttributesAndClasses()
		{
			var html = Render(p =>
			{
				var d = new Div { tag = "p", ID = "x", writeID = true, title = "a \"b\" <c>" };
				d.AddClass("one two");
				CssUtils.AddClass(d, "two three");
				d.Controls.Add(new Span { Text = "hi" });
				d.Controls.Add(new Span { Text = "you", CssClass = "b" });
				p.Controls.Add(d);
			});
			Assert.Equal("<p id=\"x\" title=\"a &quot;b&quot; &lt;c&gt;\" class=\"one two three\">hi<span class=\"b\">you</span></p>", html);
		}

		[Fact]
		public void R7_Select_RendersItemsWithTheSelectedValue()
		{
			Select s = null;
			var html = Render(p =>
			{
				s = new Select { ID = "sel" };
				s.AddItem(1, "Jedna");
				s.AddItem(2, "Dva & tři");
				s.Value = 2;
				p.Controls.Add(s);
			});
			Assert.Equal(2, s.Value);
			Assert.Equal("<select size=\"1\" name=\"sel\"><option value=\"1\">Jedna</option>"
				+ "<option selected=\"selected\" value=\"2\">Dva &amp; tři</option></select>", html.Replace("\r\n", ""));
		}

		[Fact]
		public void R10_TreeRepeater_IndexesRowsLevelsAndCollapsedGroups()
		{
			var html = Render(p =>
			{
				p.Controls.Add(new TreeRepeater
				{
					ID = "rp",
					DataSource = new[]
					{
						new { Id = 1, Name = "A", Level = 0 }, new { Id = 2, Name = "A1", Level = 1 },
						new { Id = 3, Name = "B", Level = 0 }, new { Id = 4, Name = "B1", Level = 1 }
					},
					ExpandedItems = new RpItemIds(new[] { 1 }),
					Item = new CompiledTemplateBuilder(c =>
					{
						var row = new RpRow { tag = "tr", IdField = "Id", LevelField = "Level" };
						row.Controls.Add(new RpTreeIcon());
						row.Controls.Add(new RpItem { Field = "Name" });
						c.Controls.Add(row);
					})
				});
				p.Controls.Add(new JsTag());
			});
			Assert.StartsWith("<tr id=\"rp-0\"><span id=\"groupIcon-rp-0\" class=\"s1\"></span>A</tr>"
				+ "<tr id=\"rp-1\"><span id=\"groupIcon-rp-1\" class=\"s0\" style=\"margin-left:1em\"></span>A1</tr>"
				+ "<tr id=\"rp-2\"><span id=\"groupIcon-rp-2\" class=\"s0\"></span>B</tr>"
				+ "<tr id=\"rp-3\" class=\"jCollapsedRow\">", html);
			Assert.Contains("var rpAlevels = [0, 1, 0, 1];", html);
			Assert.Contains("var rpAstate = [1, 2, 0, 2];", html);
			Assert.Contains("var rpAnames = ['1', '2', '3', '4'];", html);
		}
	}
}

namespace ASP
{
	// A page as the ASP.NET compiler makes it (namespace ASP): ControlUtils.AspContainer looks for it.
	class rhymix_aspx : System.Web.UI.Page
	{
		readonly Action<System.Web.UI.Page> build;
		public rhymix_aspx(Action<System.Web.UI.Page> build) { this.build = build; }
		protected override void FrameworkInitialize()
		{
			base.FrameworkInitialize();
			build(this);
		}
	}
}
