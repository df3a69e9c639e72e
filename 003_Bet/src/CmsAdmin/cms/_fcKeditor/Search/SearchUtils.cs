/*
 * Reads search input from the current HTTP request and answers questions about fields from the
 * /Types/Type elements of the site configuration. Form values take precedence over the query
 * string. Missing values fall back to an empty phrase, Or mode, or priority 10.
 */
using System;
using System.Web;
using System.Xml;
using GalviRen;

namespace Bet.JellyPot.Search
{
  public static class SearchUtils
  {
    internal const string qsSearchPhase = "sq";
    internal const string qsSearchMode = "sm";

    public static string GetSearchPhrase()
    {
      string phrase = HttpContext.Current.Request.Form[qsSearchPhase];
      if (phrase == null)
      {
        phrase = HttpContext.Current.Request.QueryString[qsSearchPhase];
      }
      if (phrase == null)
      {
        phrase = "";
      }
      return phrase;
    }

    public static SearchMode GetSearchMode()
    {
      // -1 marks a value that is missing or cannot be read as a number, so the query string is
      // consulted next. SearchMode.Or is the fallback handed to Conv.ToEnum.
      int modeV = Conv.ToInt(HttpContext.Current.Request.Form[qsSearchMode], -1);
      if (modeV == -1)
      {
        modeV = Conv.ToInt(HttpContext.Current.Request.QueryString[qsSearchMode], -1);
      }
      return (SearchMode)Conv.ToEnum(typeof(SearchMode), modeV, SearchMode.Or);
    }

    internal static SearchFields GetAllSearchFields()
    {
      SearchFields sfs = new SearchFields();

      // The parent element's name attribute gives the type, so each searchable field is added
      // under the type that declares it.
      XmlNodeList fieldInfos = SiteConfig.Current.GetNodes("/Types/Type/*[@searchable=\"true\"]");
      foreach (XmlElement fieldInfo in fieldInfos)
      {
        string type = fieldInfo.ParentNode.Attributes["name"].Value;
        string fieldName = fieldInfo.Attributes["name"].Value;
        // A field without searchPriority gets defaultPriority, which is 10.
        int priority = Conv.ToInt(XmlUtils.Attribute(fieldInfo, "searchPriority"), SearchField.defaultPriority);

        sfs.Add(type, fieldName, priority);
      }
      return sfs;
    }

    internal static bool IsSearchableFieldExists(string typeName, string fieldName)
    {
      // Reads the searchable attribute of the named field. IsFieldExists tells apart a field
      // without the flag from a missing field.
      return Conv.ToBool(
        SiteConfig.Current.GetNodeValue("/Types/Type[@name=\"{0}\"]/*[@name=\"{1}\"]/@searchable",
        typeName, fieldName));
    }

    internal static bool IsFieldExists(string typeName, string fieldName)
    { 
      XmlNode n = SiteConfig.Current.GetNode("/Types/Type[@name=\"{0}\"]/*[@name=\"{1}\"]",
        typeName, fieldName);
      return n != null;
    }

    internal static int GetFieldPriority(string typeName, string fieldName)
    {
      return Conv.ToInt(
        SiteConfig.Current.GetNodeValue("/Types/Type[@name=\"{0}\"]/*[@name=\"{1}\"]/@searchPriority",
        typeName, fieldName), SearchField.defaultPriority);
    }

    /// <summary>
    /// Returns true when at least one field of any type is marked searchable.
    /// </summary>
    internal static bool IsSearchables()
    {
      XmlNodeList fields = SiteConfig.Current.GetNodes("/Types/Type/*[@searchable=\"true\"]");
      return (fields.Count > 0);
    }
  }
}
