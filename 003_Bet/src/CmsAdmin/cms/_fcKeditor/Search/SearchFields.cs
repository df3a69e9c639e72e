/*
 * Builds and checks the list of fields a search runs over. The fields come either from every field
 * marked searchable in the site configuration or from a comma-separated "type.field" list, which
 * can be paired with a comma-separated priority list. VerifyAndCreate is the checked entry point.
 * It validates the raw specification, then builds the collection, then checks that each type
 * involved has a result page in PageMap.config. Each check gathers all its messages and raises
 * them as one CmsException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalviRen;

namespace Bet.JellyPot.Search
{
  /// <summary>
  /// Every Add overload ends in Add(SearchField), which appends to _al; the constructor creates
  /// _al.
  /// </summary>
  [Serializable]
  public class SearchFields : IACol<SearchField>
  {
    #region  ...  public  ...


    public void Add(string typeName, string fieldName, int priority)
    {
      SearchField sf = new SearchField(typeName, fieldName, priority);
      Add(sf);
    }
    public void Add(string typeAndFiledName, int priority)
    {
      SearchField sf = new SearchField(typeAndFiledName, priority);
      Add(sf);

    }
    public void Add(string typeAndFiledName)
    {
      SearchField sf = new SearchField(typeAndFiledName);
      Add(sf);
    }
    public void Add(SearchField sf)
    {
      _al.Add(sf);
    }
    
    /// <summary>
    /// A HashSet removes repeats, so a type with several fields appears once.
    /// </summary>
    public string[] typeNames
    {
      get
      {
        HashSet<string> typeN = new HashSet<string>();
        foreach (SearchField f in this) { typeN.Add(f.typeName); }
        return typeN.ToArray();
      }
    }

    #endregion
    #region  ...  code  ...

    public SearchFields()
    {
      _al = new List<SearchField>();
    }

    /// <summary>
    /// When includeAllFiels is true, fields and priorities are ignored.
    /// </summary>
    public static SearchFields Create(string fields, string priorities, bool includeAllFiels)
    {
      if (includeAllFiels)
      {
        return GetAll();
      } 
      return Parse(fields, priorities);
    }

    internal static SearchFields Parse(string fields)
    {
      SearchFields sf = new SearchFields();
      string[] types = Strings.SplitAndTrim(fields, ",");
      foreach (string type in types)
      {
        SearchField _sf = new SearchField(type);
        // Without explicit priorities, each field takes the searchPriority configured for it, or
        // 10 when none is set.
        _sf.SetPriority(SearchUtils.GetFieldPriority(_sf.typeName, _sf.fieldName));
        sf.Add(_sf);
      }
      return sf;
    }

    internal static SearchFields Parse(string fields, string priorities)
    { 
      // A null or empty priority list switches to the configured priorities.
      if (priorities == null || priorities == "")
      {
        return Parse(fields);
      }
      SearchFields sf = new SearchFields();
      string[] types = Strings.SplitAndTrim(fields, ",");
      int[] prs = Strings.SplitToInt(priorities, ",");
      // Priorities are matched to fields by position, so "A.x,B.y" with "5,3" gives A.x priority 5
      // and B.y priority 3. Search_VerifySpecs checks that the two counts agree.
      for (int i = 0; i < types.Length; i++)
      {
        SearchField _sf = new SearchField(types[i], prs[i]);
        sf.Add(_sf);
      }
      return sf;
    }

    public static SearchFields GetAll()
    {
      return SearchUtils.GetAllSearchFields();
    }

    public static SearchFields VerifyAndCreate(string fields, string priorities, 
      bool includeAllFiels)
    {
      Search_VerifySpecs(fields, priorities, includeAllFiels);
      SearchFields sfs = Create(fields, priorities, includeAllFiels);
      Search_VerifyPages(sfs);
      return sfs;
    }

    protected static void Search_VerifySpecs(string fields, string priorities, bool includeAllFiels)
    {
      ErrCol errs = new ErrCol();

      bool isF = fields != null && fields != "";
      // Exactly one of includeAllFiels and a non-empty fields list must be given; both or neither
      // is an error.
      if (includeAllFiels == isF)
      {
        errs.Add("Definice hledání musí obsahovat právě jeden z atributů includeAllFields, fields.");
      }

      if (isF)
      {
        SearchFields sfs = Parse(fields);
        foreach (SearchField sf in sfs)
        {
          // A field that is not searchable is sorted into one of two cases, an existing field
          // without the searchable flag or a field that does not exist at all, and each case gets
          // its own message.
          if (SearchUtils.IsSearchableFieldExists(sf.typeName, sf.fieldName) == false)
          {
            if (SearchUtils.IsFieldExists(sf.typeName, sf.fieldName) == true)
            {
              errs.Add("Definice hledání odkazuje na pole *{0}*, které však není označeno jako prohledavatelné (searchable).", sf.fullName);
            }
            else
            {
              errs.Add("Definice hledání odkazuje na neexistující pole *{0}*.", sf.fullName);
            }
          }
        }
        // Priorities are checked only when a fields list is given. A count mismatch and any zero
        // priority each add their own message.
        if (priorities != "" && priorities != null)
        {
          int[] prs = Strings.SplitToInt(priorities, ",");
          if (prs.Length != sfs.Count)
          {
            errs.Add("V definice hledání neodpovídá počet uvedených priorit počtu uvedených vyhledávácích polí.");
          }
          bool valid = true;
          foreach (int pr in prs)
          {
            if (pr == 0) { valid = false; }
          }
          if (!valid)
          {
            errs.Add("Priority uvedené v definice hledání obsahují neplatnou hodnotu.");
          }
        }
      }
      // Messages are collected before throwing, so one exception reports every problem found.
      if (errs.isErrs)
      {
        ZobrazChyby(errs);
      }

    }

    protected static void Search_VerifyPages(SearchFields sfs)
    {
      ErrCol errs = new ErrCol();
      foreach (string type in sfs.typeNames)
      {
        // The page definition is looked up only for the default language.
        PageMapConfig.TypeDefinition td = PageMapConfig.TypeDefinition.GetForType(type, LangUtils.DefaultLang);
        if (td == null)
        {
          errs.Add("Zobrazení výsledků hledání není možné pro typ {0}, pro nějž není v souboru PageMap.config určena stránka pro zobrazení.", type);
        }
      }
      if (errs.isErrs)
      {
        ZobrazChyby(errs);
      }
    }

    /// <summary>
    /// Always throws, so callers never go on after calling it. The message is a heading, a blank
    /// line, and then one error per line.
    /// </summary>
    protected static void ZobrazChyby(ErrCol errs)
    {
      string cntS =  Strings.Join(Environment.NewLine, errs.errMsgs);
      throw new CmsException("Chyba definice hledání.{0}{0}{1}", Environment.NewLine, cntS);
    }

    #endregion

  }
}
