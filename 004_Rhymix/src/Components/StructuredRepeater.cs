/*
 * Adds expanded items and an onChange script to SimpleRepeater. Its own indexer is built with
 * ExpandedItems. Both features are rejected when the repeater uses another repeater's indexer
 * through isNested or indexerID.
 */
using System;
using GalviRen;

namespace Bet.AppBase.UI
{
	public class StructuredRepeater : SimpleRepeater
	{
		public RpItemIds ExpandedItems
		{
			get { return _expandedItems; }
			set
			{
				// Checked when assigned, so isNested and indexerID must already be set for the
				// check to apply.
				if (isNested || indexerID.NotNullOrEmpty())
					throw new ArgumentException("Pokud je Repeater oznacen jako nested, pak nelze urcovat rozbalene polozky.");
				_expandedItems = value;
			}
		}

		/// <summary>
		/// javascriptova funkce, ktera se spusti, pokud uzivatel zmeni skupinu polozek kliknutim na skupinovou ikonu.
		/// </summary>
		public string onChange { get; set; }

		private RpItemIds _expandedItems;

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			var nested = isNested || indexerID.NotNullOrEmpty();
			if (onChange != null & nested)
				throw new ArgumentException("Pokud je Repeater oznacen jako nested, pak nesmi mit urcenu vlastnost -onChange-.");
		}

		public override void DataBind()
		{
			base.DataBind();
			// Registered as a JS variable named after the ID plus "OnChange".
			if (onChange.NotNullOrEmpty())
				JsUtils.RegisterJsVariable(ID + "OnChange", onChange);
		}

		/// <summary>
		/// Only called when the repeater owns its indexer.
		/// </summary>
		protected override void InitializeIndexer()
		{
			indexer = new RpIndexer(this, ExpandedItems);
		}
	}
}
