/*
 * Emits a JavaScript variable named jsName that holds the JSON built from the child controls. When
 * writeToJsTag is set it is registered through JsUtils during Load; otherwise it is written inline
 * at Render, and isWriten prevents a second output.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Bet.AppBase.UI;
using GalviRen;


namespace Bet.JellyPot.UI
{
	public class JsonContent : Control
	{
		protected bool isWriten;

		public string jsName { get; set; }
		public bool parse { get; set; }
		public bool writeToJsTag { get; set; }

		public JsonContent() {
			parse = true;
		}

		protected override void OnInit(EventArgs e) {
			base.OnInit(e);
			if(jsName == null) {
				throw new CmsException("Control JsonContent musi mit zadan atribut jsName.");
			}
		}

		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);
			if(writeToJsTag) {
				string js = GetContent();
				JsUtils.RegisterJs(js);
				isWriten = true;
			}
		}

		protected string GetContent() {
			Json json = AjaxUtils.GetJsonContent(Controls);
			string content;
			if(Glob.runMode == RunMode.Development) {
				content = json.ToString(false);
				content = content.Replace("\\", "\\\\");
				content = content.Replace("'", "\\'");
				content = content.Replace(Environment.NewLine, "' +" + Environment.NewLine + "'");
			}
			else {
				content = json.ToString(true);
				content = content.Replace("\\", "\\\\");
				content = content.Replace("'", "\\'");
			}
			content = content.Replace("<", "\\u003c");

			if(parse) {
				content = "var " + jsName + " = JSON.parse('" + content + "');";
			}
			else {
				content = "var " + jsName + " = '" + content + "';";
			}
			return content;
		}

		protected override void Render(HtmlTextWriter w) {
			if(!isWriten) {
				string js = GetContent();
				w.Write(js);
			}
		}
	}
}
