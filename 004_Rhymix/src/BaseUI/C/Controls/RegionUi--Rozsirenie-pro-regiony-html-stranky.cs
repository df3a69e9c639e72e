/*
 * Lets a page place markup into named regions. Content blocks register at Init, and Region
 * containers register at Init and require an id. RegionUiUtils matches the two and calls
 * PlaceContent, which moves the content into the region's child controls. Each Content runs
 * CheckContents before rendering.
 */
using System;

using System.Web.UI;

using System.Web.UI.WebControls;
using GalviRen;

namespace Bet.AppBase.UI {
    public class Content : Div,INamingContainer, RegionUiUtils.IContent {

        public string forRegion { get; set; }

        public Content() : base() { }

        protected override void OnInit(EventArgs e) {
            base.OnInit(e);
            RegionUiUtils.RegisterContent(this);
        }

        protected override void Render(HtmlTextWriter w) {
            RegionUiUtils.CheckContents();
            base.Render(w);
        }


    }

    public class Region : Div,RegionUiUtils.IRegion {

        protected override void OnInit(EventArgs e) {
            base.OnInit(e);
            // The id is mandatory because it is what registration uses to identify the region.
            if (ID == null) throw new Exception("Control Region musí mít zadán atribut *id*.");
            RegionUiUtils.RegisterRegion(this);
        }

        public void PlaceContent(RegionUiUtils.IContent c) {
            Controls.Add((Control)c);
        }
    }
}
