/*
 * Checks and resolves the lists of fields used to display search results. A list holds
 * comma-separated names of the form type.field or type.middle.field, and an empty type part
 * matches any type. CheckFields checks the syntax, checks that each name matches some field of the
 * searched types and, unless empty assignment is allowed, checks that every type is covered by at
 * least one name. GetField returns the first name that resolves to a non-empty field of a given
 * variable. Two-part names are looked up in the site configuration XML; longer names are checked
 * by loading variables along each root path of the type.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using GalviRen;

namespace Bet.JellyPot.Search
{
  /// <summary>
  /// Summary description for SearchUiUtils.
  /// </summary>
  public class SearchUiUtils
  {
    #region  ...  Public section  ...

    /// <summary>
    /// Names are checked against the distinct type names taking part in the search.
    /// </summary>
    public static ErrCol CheckFields(SearchFields prohledavanaPole, string fields, bool allowEmptyAssign)
    {
      return CheckFields(prohledavanaPole.typeNames, fields, allowEmptyAssign);
    }

    #endregion
    #region  ...  Protected section  ...

    #region  CheckFields

    private static ErrCol CheckFields(string[] types, string fields, bool allowEmptyAssign)
    {
      ErrCol errs = new ErrCol();

      string[] fieldStrs = Strings.SplitAndTrim(fields, ",");
      List<FieldName> fs = new List<FieldName>();
      // This flag only decides the coverage check below: if any name is not simple, all names, the
      // simple ones included, are checked through variable paths.
      bool simpleNames = true;

      // vytvoreni serezenejch info o fieldName
      foreach (string fStr in fieldStrs)
      {
        if (FieldName.VerifyName(fStr) == false)
        {
          errs.Add("Název pole {0} není není syntakticky správný", fStr);
          continue;
        }
        FieldName f = new FieldName(fStr);
        fs.Add(f);
        simpleNames = simpleNames && f.isSimpleName;
      }
      // Syntax errors end the check early, because the later steps need parsed names.
      if (!errs.isNoErrs)
      {
        return errs;
      }

      // priprava pro variable.typePath
      string[] tpaths = null;
      string[] varPaths = null;
      // Builds two parallel arrays with one entry per root path: tpaths[i] is the type and
      // varPaths[i] a path where a variable of that type can be. A type with two possible paths
      // therefore adds two pairs.
      if (simpleNames == false)
      {
        List<string> ltpaths = new List<string>();
        List<string> lvPaths = new List<string>();

        foreach (string type in types)
        {
          string[] rootPaths = CmsVarType.GetAllPosiblePaths(type);
          foreach (string rootP in rootPaths)
          {
            ltpaths.Add(type);
            lvPaths.Add(rootP);
          }
        }
        tpaths = ltpaths.ToArray();
        varPaths = lvPaths.ToArray();
      }

      // verify 'fields' are existing
      foreach (FieldName f in fs)
      {
        bool ok =  false;
        // Existence is decided per name, so the two kinds of name can be mixed in one list.
        if (f.isSimpleName)
        {
          ok = f.IsExistsInSomeType(types);
        }
        else
        {
          ok = f.IsExistsInSomeVar(tpaths, varPaths);
        }
        if (!ok) { errs.Add("Pole *{0}* neodpovídá žádnému poli, které se účastní tohoto hledání.", f.fullName); }
      }
      if (!allowEmptyAssign)
      {
        string[] problemTypes = null;
        if (simpleNames)
        {
          problemTypes = FieldName.DoesEveryTypeHaveSomeField(types, fs.ToArray());
        }
        else
        {
          problemTypes = FieldName.DoesEveryTypeHaveSomeField(tpaths, varPaths, fs.ToArray());
        }
        if (problemTypes != null)
        {
          foreach (string pt in problemTypes)
          {
            errs.Add("Proměnné typu *{0}*, která může být výsledkem hledání, neodpovídá ani jedno uvedené pole.", pt);
          }
        }
      }
      return errs;
    }

    #endregion
    #region  GetField

    /// <summary>
    /// Names are tried in the order given, and the first non-null field wins. With
    /// "A.title,A.name", a variable of type A uses title when it has one and name otherwise. The
    /// names are not checked for syntax here.
    /// </summary>
    public static IField GetField(Variable v, string fields)
    {
      string[] fieldStrs = Strings.SplitAndTrim(fields, ",");
      List<FieldName> fs = new List<FieldName>();

      // vytvoreni seznamu FieldName objektu
      foreach (string fStr in fieldStrs)
      {
        FieldName f = new FieldName(fStr);
        fs.Add(f);
      }
      //vlastni podstata
      foreach (FieldName f in fs)
      {
        IField ff =  f.GetField(v);
        if (ff != null) { return ff; }
      }
      return null;
    }

    #endregion
    #region  FieldName

    /// <summary>
    /// Parsed form of one dotted name: the first part is the type, the last part is the field, and
    /// any parts between are middle fields. A name is simple when it has exactly two parts and its
    /// field is not in Variable.internalFieldNames, so "Article.title" is simple and
    /// "Article.author.name" is not.
    /// </summary>
    private class FieldName
    {
      protected List<PathPart> names;
      protected string _fullName;

      public string typeName
      {
        get
        {
          if (names.Count > 0) { return names[0].fullName; }
          return null;
        }
      }
      public string fieldName
      {
        get
        {
          // Needs at least two parts; with a single part, fieldName is null even though typeName
          // is set.
          if (names.Count > 1) { return names[names.Count-1].fullName; }
          return null;
        }
      }
      public string fullName
      {
        get
        {
          return _fullName;
        }
      }
      public bool isSimpleName
      {
        get
        {
          // simpleName = (typeName.fieldName) bez middleFields
          bool simpleName = (names.Count == 2) && !Variable.internalFieldNames.Contains(fieldName);
          return simpleName;
        }
      }
      public string middleFields
      {
        get
        {
          // Gives the parts between the first and the last, so "A.b.c.d" yields "b.c" and a
          // two-part name yields an empty string.
          string[] midPars = names.Skip(1).Take(names.Count-2).Select(p => p.fullName).ToArray();
          return Strings.Join(".", midPars);
        }
      }

      protected FieldName()
      {
        names = new List<PathPart>();
      }

      public FieldName(string n)
        : this()
      {

        _fullName = n;
        string[] parts = Strings.Split_ext(n, ".");
        foreach (string p in parts)
        {
          names.Add(new PathPart(p));
        }
      }

      public static bool VerifyName(string n)
      {
        string[] parts = Strings.Split_ext(n, ".");
        // Only the number of parts is checked, not their characters.
        return (parts.Length >= 2);
      }

      [HasTest("T1")]
      public bool IsExists()
      {
        // An empty type part matches the field in any type.
        if (typeName == "")
        {
          return SiteConfig.Current.IsNodeExists("/Types/Type/*[@name=\"{0}\"]", fieldName);
        }
        else
        {
          if (isSimpleName)
          {
            return SiteConfig.Current.IsNodeExists("/Types/Type[@name=\"{0}\"]/*[@name=\"{1}\"]", typeName, fieldName);
          }
          // For names that are not simple, only two things are checked: that the type exists and
          // that some type has a field with the last name.
          bool exists = true;
          exists = exists && SiteConfig.Current.IsNodeExists("/Types/Type[@name=\"{0}\"]", typeName);
          exists = exists && SiteConfig.Current.IsNodeExists("/Types/Type/*[@name=\"{0}\"]", fieldName);
          return exists;
        }
      }

      [HasTest("T2")]
      public bool IsExistsInSomeType(string[] types)
      {
        if (isSimpleName == false) { throw new WrongImplementationException(); }

        if (typeName == "")
        {
          // Collects the types that declare a field of this name and keeps only those among the
          // searched types.
          XmlNodeList fields = SiteConfig.Current.GetNodes("/Types/Type/*[@name=\"{1}\"]", typeName, fieldName);
          HashSet<string> fonds = new HashSet<string>();
          foreach (XmlElement el in fields)
          {
            fonds.Add(el.ParentNode.Attributes["name"].Value);
          }
          fonds.IntersectWith(types);
          return fonds.Count > 0;
        }
        else
        {
          return (Arr.Contains(types, typeName)) && (IsExists() == true);
        }
      }

      [HasTest("T2")]
      public bool IsExistsInSomeVar(string[] types, string[] varPaths)
      {
        if (isSimpleName == true) { throw new WrongImplementationException(); }
        if (types.Length != varPaths.Length) { throw new ArgumentException(); }
        bool ok = false;

        // moznost nejaka promenna odpovida prvni casti (typeName)
        for (int i = 0; i < varPaths.Length; i++)
        {
          if ((typeName == "") || (Strings.Compare(typeName, types[i], Case.Insenzitive)))
          {
            string path = PathUtils.JoinVF(varPaths[i], middleFields);
            Variable v = null;
            try
            {
              v = Variable.Get(path);
            }
            catch (CmsVariableNameException) // promenne nemusi existovat
            {
            }
            if (v != null)
            {
              IField f = v.GetField(fieldName, NotFoundMode.ReturnsNull);
              ok = f != null && !f.Type.isEmptyType;
            }

            if (ok) { break; } // nemusi se pokracovat dal v 'for'. staci ze je to vyse
          } 
        }
        return ok;
      }

      [HasTest("T3")]
      public static string[] DoesEveryTypeHaveSomeField(string[] types, FieldName[] fields)
      {
        // Accepts only simple names; the path-based overload handles the rest.
        if (fields.Any(f => f.isSimpleName == false)) { throw new WrongImplementationException(); }

        List<string> problemItems = new List<string>();
        foreach (string type in types)
        {
          // A type is covered as soon as one name gives an existing field of that type, either
          // through an empty type part or a matching type name.
          bool ok = false;
          foreach (FieldName f in fields)
          {
            if (f.typeName == "")
            {
              ok = SiteConfig.Current.IsNodeExists("//Types/Type[@name=\"{0}\"]/*[@name=\"{1}\"]", type, f.fieldName);
            }
            else if (Strings.Compare(f.typeName, type, Case.Insenzitive))
            {
              ok = SiteConfig.Current.IsNodeExists("//Types/Type[@name=\"{0}\"]/*[@name=\"{1}\"]", type, f.fieldName);
            }
            if (ok) { break; }
          }
          if (!ok)
          {
            problemItems.Add(type);
          }
        }
        return problemItems.ToArray();
      }

      [HasTest("T3")]
      public static string[] DoesEveryTypeHaveSomeField(string[] types, string[] varPaths, FieldName[] fields)
      {
        // Needs at least one name that is not simple, the mirror of the simple overload's rule.
        if (!fields.Any(f => f.isSimpleName == false)) { throw new WrongImplementationException(); }
        if (types.Length != varPaths.Length) { throw new ArgumentException(); }

        List<string> problemItems = new List<string>();
        for (int i = 0; i < varPaths.Length; i++)
        {
          // A type fails as soon as one of its root paths has no matching field, and it is
          // reported only once.
          if (problemItems.Contains(types[i])) continue; // typ uz prosvistnul a nema tu smysl odchytavat i dalsi vyskyt
          bool ok = false;
          foreach (FieldName f in fields)
          {
            if ((f.typeName == "") || (Strings.Compare(f.typeName, types[i], Case.Insenzitive)))
            {
              string path = PathUtils.JoinVF(varPaths[i], f.middleFields);
              Variable v = null;
              try
              {
                v = Variable.Get(path);
              }
              catch (CmsVariableNameException)
              {
              }
              if (v != null)
              {
                IField ff = v.GetField(f.fieldName, NotFoundMode.ReturnsNull);
                ok = ff != null && !ff.Type.isEmptyType;
              }
              if (ok) { break; }
            }
          }
          if (!ok)
          {
            problemItems.Add(types[i]);
          }
        }
        return problemItems.ToArray();
      }

      public IField GetField(Variable v)
      {
        // A typed name only applies to a variable whose typePath equals that type, ignoring case.
        // Otherwise it returns null, so SearchUiUtils.GetField tries the next name.
        if ((typeName != "") && (!Strings.Compare(typeName, v.typePath, Case.Insenzitive)))
        {
          return null;
        }
        IField f = null;
        if (isSimpleName)
        {
          f = v.GetField(fieldName, NotFoundMode.ReturnsNull); 
        }
        else
        {
          // Unlike middleFields, this keeps the last part, so "A.b.c" passes "b.c" to
          // GetFieldComplex.
          string[] midPars = names.Skip(1).Select(p => p.fullName).ToArray();
          string fn = Strings.Join(".", midPars);
          f = v.GetFieldComplex(fn);

        }
        // A field whose type is empty counts as not found.
        if (f != null && f.Type.isEmptyType)
        {
          f = null;
        }
        return f;
      }
    }
    #endregion

    #endregion
  }
}
