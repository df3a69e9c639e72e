/*
 * Describes one searchable field as a type name, a field name and a priority. The names can be
 * given separately or as one dotted "type.field" string, and the priority is 10 when none is
 * given.
 */
using System;

namespace Bet.JellyPot.Search
{
  using GalviRen;

  [Serializable]
  public class SearchField
  {
    #region  ...  public  ...

    internal const int defaultPriority = 10;

    public string typeName { get; protected set; }
    public string fieldName { get; protected set; }
    /// <summary>
    /// Built again on each read, so "Article" and "Title" give "Article.Title".
    /// </summary>
    public string fullName { get { return string.Format("{0}.{1}",typeName, fieldName); } }
    public int priority { get; protected set; }

    /// <summary>
    /// SearchFields.Parse uses this to set the priority after construction, once the parsed type
    /// and field names are known.
    /// </summary>
    internal void SetPriority(int priority)
    {
      this.priority = priority;
    }
    #endregion
    #region  ...  code  ...

    public SearchField(string typeName, string fieldName, int priority)
    {
      this.typeName = typeName;
      this.fieldName = fieldName;
      this.priority = priority;
    }

    public SearchField(string typeName, string fieldName)
      : this(typeName, fieldName, defaultPriority)
    {
    }

    internal SearchField(string typeAndFiledName, int priority)
    {
      // Only the first two dot-separated parts are used: "Article" alone gives an empty fieldName,
      // and any parts after the second are dropped.
      string[] parts = Strings.Split_ext(typeAndFiledName, ".");
      this.typeName = parts[0];
      this.fieldName = parts.Length > 1 ? parts[1] : "";
      this.priority = priority;
    }

    internal SearchField(string typeAndFiledName) : this(typeAndFiledName, defaultPriority)
    {
    }
    #endregion

  }
}
