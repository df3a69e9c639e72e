/*
 * Two span controls that display Glob.projectTitle. View state is switched off in OnInit and the
 * text is set in OnPreRender, so the title is read on every request and never kept in view state.
 * ProjectName is the obsolete twin with identical behaviour.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Bet.AppBase.UI;

namespace Bet.JellyPot.UI 
{
    public class ProjectTitle : Span {
        protected override void OnInit(EventArgs e) {
            base.OnInit(e);
            this.EnableViewState = false;
        }
        protected override void OnPreRender(EventArgs e) {
            base.OnPreRender(e);
            this.Text = Glob.projectTitle;
        }
    }

    [Obsolete("use ProjectTitle control")]
    public class ProjectName: Span {
        protected override void OnInit(EventArgs e) {
            base.OnInit(e);
            this.EnableViewState = false;
        }
        protected override void OnPreRender(EventArgs e) {
            base.OnPreRender(e);
            this.Text = Glob.projectTitle;
        }
    }
}
