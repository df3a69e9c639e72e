/*
 * A row container that configures itself during data binding. It gets an RpIndexer index entry,
 * either the next one from the parent indexer when createIndex is set, or the entry for its data
 * container. From the data item it then sets the row's ID, tree level, collapsed class, two
 * argument texts, click scripts and attributes. Each value can come from a method run through
 * Intro on the ASP container, from a property of the data item, or from a fixed value, checked in
 * that order.
 */
using GalviRen;
using System;
using System.Web.UI;

namespace Bet.AppBase.UI
{
	public class RpRow : Div, IDataContainer, INamingContainer
	{
		public string IdName { get; set; }

		public string IdField { get; set; }

		public string IdMethod { get; set; }
		public Int32? ItemType { get; set; }

		public string ArgText { get; set; }

		public string ArgField { get; set; }

		public string ArgMethod { get; set; }

		public string ArgBText { get; set; }

		public string ArgBField { get; set; }

		public string ArgBMethod { get; set; }

		public string atts { get; set; }

		public string onclickMethod { get; set; }

		public string ondblclickMethod { get; set; }

		public int Level { get; set; }
		public string LevelField { get; set; }
		public string LevelMethod { get; set; }

		public object DataItem
		{
			get
			{
				var cont = ControlUtils.DataContainer(this);
				return cont == null ? null : cont.DataItem;
			}
		}

		/// <summary>
		/// With createIndex the row uses its own indexer position. Otherwise it uses the
		/// container's ItemIndex, or 0 when there is no container.
		/// </summary>
		public int ItemIndex
		{
			get
			{
				if (createIndex)
					return _itemIndex;
				var cont = ControlUtils.DataContainer(this);
				return cont == null ? 0 : cont.ItemIndex;
			}
		}

		public bool createIndex { get; set; }

		protected int _itemIndex;

		public RpRow()
		{
			writeID = true;
			// -1 means no fixed level, because ComposeMe only uses Level when it is above 0.
			Level = -1;
		}

		/// <summary>
		/// Sealed so the order of work stays fixed; subclasses change ComposeMe instead.
		/// </summary>
		protected sealed override void OnDataBinding(EventArgs e)
		{
			object dataItem = null;
			var container = ControlUtils.DataContainer(this);
			if (container != null)
				dataItem = container.DataItem;
			RpIndexer.RpIndex ix;
			if (createIndex)
			{
				ix = RpIndexer.GetIndexControler(this).indexer.GetNextItem();
				_itemIndex = ix.idx;
			}
			else
				ix = RpIndexer.GetIndex(this, container);
			ComposeMe(ix, dataItem);
		}

		protected virtual void ComposeMe(RpIndexer.RpIndex index, object dataItem)
		{
			if (dataItem != null)
			{
				var aspCont = ControlUtils.AspContainer(this);
				try
				{
					object id = null;
					if (IdMethod != null && IdMethod != "")
						id = Intro.MethodObject(IdMethod, aspCont, dataItem);
					else if (IdField != null && IdField != "")
						id = ContentContainer.PropertyObject(IdField, dataItem);
					else if (IdName != null)
						id = IdName;
					// itemName is set whenever any ID source is configured, even if the result is
					// null. It is set before fullName is read, so the ID includes it.
					if ((IdMethod != null && IdMethod != "") || (IdField != null && IdField != "") || IdName != null)
						index.itemName = id;
					ID = index.fullName;

					var lv = 0;
					// Values from a method or field are converted with ToInt(-1). Otherwise Level
					// is used when above 0, and 0 is the fallback. For example, Level 2 with no
					// LevelField gives a level of 2.
					if (LevelMethod != null && LevelMethod != "")
						lv = Intro.MethodObject(LevelMethod, aspCont, dataItem).ToInt(-1);
					else if (LevelField != null && LevelField != "")
						lv = ContentContainer.PropertyObject(LevelField, dataItem).ToInt(-1);
					else if (Level > 0)
						lv = Level;

					index.level = lv;

					if (!index.isInExpandedGroup)
						CssUtils.AddClass(this, "jCollapsedRow");

					// The argument texts are computed before the click scripts and attributes,
					// which substitute them.
					if (ArgMethod != null && ArgMethod != "")
						ArgText = Intro.MethodText(ArgMethod, aspCont, dataItem);
					else if (ArgField != null && ArgField != "")
						ArgText = ContentContainer.PropertyText(ArgField, dataItem);

					if (ArgBMethod != null && ArgBMethod != "")
						ArgBText = Intro.MethodText(ArgBMethod, aspCont, dataItem);
					else if (ArgBField != null && ArgBField != "")
						ArgBText = ContentContainer.PropertyText(ArgBField, dataItem);

					// An onclickMethod result replaces the script entirely. A static onclick only
					// gets {arg} and {argB} substituted.
					if (onclickMethod != null && onclickMethod != "")
						onclick = Intro.MethodText(onclickMethod, aspCont, dataItem);
					else if (onclick != null && onclick != "")
						onclick = ArgReplace(onclick, ArgText, ArgBText);
					if (ondblclickMethod != null && ondblclickMethod != "")
						ondblclick = Intro.MethodText(ondblclickMethod, aspCont, dataItem);
					else if (ondblclick != null && ondblclick != "")
						ondblclick = ArgReplace(ondblclick, ArgText, ArgBText);

					ParseAndFillAttributes(dataItem);

					if (ManipulateMethod != null && ManipulateMethod != "")
						Intro.ManipulateMethod(ManipulateMethod, aspCont, dataItem, this);

					if (ItemType.HasValue)
						index.itemType = ItemType ?? 0;
				}
				catch (IntroException ex)
				{
					// Rethrows with the ASP container added to the message.
					throw new IntroException("{0} ({1})", ex.Message, ControlUtils.AspContainer(this));
				}
			}
			// Runs even without a data item, so visibleMode is always applied.
			Visible = Visible && VisibleMode.MeetMode(visibleMode);
		}

		/// <summary>
		/// A null argValue becomes empty. A null argBValue also removes {argB}, because
		/// String.Replace with a null replacement deletes each occurrence. For example,
		/// "show({arg})" with "5" gives "show(5)".
		/// </summary>
		protected string ArgReplace(string s, string argValue, string argBValue)
		{
			if (argValue == null)
				argValue = "";
			if (s == null)
				return s;
			s = s.Replace("{arg}", argValue);
			s = s.Replace("{argB}", argBValue);
			return s;
		}

		/// <summary>
		/// Left empty because ManipulateMethod runs inside ComposeMe, with the data item available.
		/// </summary>
		protected override void MakeManipulation()
		{
		}

		protected void ParseAndFillAttributes(object dataItem)
		{
			if (Strings.IsNullOrEmpty(atts))
				return;
			// The field names "arg" and "argB" resolve to the row's argument texts. Any other name
			// is read from the data item, and each parsed pair is set as an attribute.
			var its = AttsUtils.ParseDataAttributesWithReplace(atts,
				(fieldName, formatName) =>
				{
					if (fieldName == "arg")
						return ArgText;
					if (fieldName == "argB")
						return ArgBText;
					return AttsUtils.GetVarValue(dataItem, fieldName, formatName, this);
				}, this);
			if (its != null)
			{
				foreach (var key in its.Keys)
				{
					var val = its[key];
					setAtt(key, val);
				}
			}
		}
	}
}
