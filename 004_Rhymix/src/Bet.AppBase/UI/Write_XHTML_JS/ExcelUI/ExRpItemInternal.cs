/*
 * Base for data-bound cell content. At binding it picks a value from the current data item, lets
 * showWhen and ManipulateMethod act, and turns the value into text through an overridable
 * FormatContent. OnDataBinding composes the content first and only then runs the ExDiv binding.
 * MakeManipulation is left empty here, so the manipulation method runs once, from OnManipulate.
 */
using System;
using GalviRen;
using Bet.AppBase.UI;

namespace Bet.AppBase.ExcelUI
{
  abstract public class ExRpItemInternal : ExDiv
  {
    public string field { get; set; }
    public string method { get; set; }
    public object itemData { get; set; }
    public ExRpItemInternal(params string[] names)
      : base(names)
    {
    }
    sealed override protected void OnDataBinding(EventArgs e)
    {
      object dataItem = null;
      IDataContainer dt = ControlUtils.DataContainer(this);
      if (dt != null)
        dataItem = dt.DataItem;

      this.ComposeContent(dataItem);
      base.OnDataBinding(e);
    }
    virtual protected void ComposeContent(object dataItem)
    {
      object content = GetContentItem(dataItem);
      // Visibility is set before the manipulation method runs. Both happen before formatting, so
      // the manipulation can still change the properties that FormatContent reads.
      this.OnShowWhen();
      this.OnManipulate(dataItem, content);
      this.FormatContent(content);
    }
    /// <summary>
    /// Sources in priority order: method (needs a data item), field equal to "" for the whole data
    /// item, a non-empty field read as a property of the data item, then itemData, and finally the
    /// existing text. For example, field "Price" on a row yields that row's Price value. With no
    /// data item, only itemData or text can apply.
    /// </summary>
    virtual protected object GetContentItem(object dataItem)
    {
      object contentItem = null;
      if (dataItem != null && method != null && method != "")
      {
        try
        {
          // The method is called with the container, the data item and this control, and its
          // return value becomes the content.
          contentItem = Intro.MethodObject(method, ControlUtils.AspContainer(this), dataItem, this);
        }
        catch (IntroException ex)
        {
          throw new IntroException("{0} ({1})", ex.Message, ControlUtils.AspContainer(this));
        }
      }
      else if (dataItem != null && field != null && field == "")
      {
        // A ContentContainer is unwrapped to its inner dataItem, so the whole-item case gives the
        // underlying object.
        if (dataItem is ContentContainer)
          contentItem = ((ContentContainer)dataItem).dataItem;
        else
          contentItem = dataItem;
      }
      else if (dataItem != null && field != null && field != "")
      {
        try
        {
          contentItem = ContentContainer.PropertyObject(field, dataItem);
        }
        catch (IntroException ex)
        {
          throw new IntroException("{0} ({1})", ex.Message, ControlUtils.AspContainer(this));
        }
      }
      else if (itemData != null)
      {
        contentItem = itemData;
      }
      else
      {
        contentItem = text;
      }
      return contentItem;
    }
    virtual protected void FormatContent(object contentItem)
    {
      // Default formatting is plain ToString. Null content leaves text null, and Render then
      // writes nothing for it.
      text = contentItem == null ? null : contentItem.ToString();
    }
    protected void OnManipulate(object dataItem, object contentItem)
    {
      try
      {
        if (this.ManipulateMethod != null && this.ManipulateMethod != "")
          Intro.ManipulateMethod(ManipulateMethod, ControlUtils.AspContainer(this), dataItem, this);
      }
      catch (IntroException ex)
      {
        throw new IntroException("{0} ({1})", ex.Message, ControlUtils.AspContainer(this));
      }

    }
    sealed override protected void MakeManipulation()
    {
      // this se dela v OnManipulate()
    }
  }
}
