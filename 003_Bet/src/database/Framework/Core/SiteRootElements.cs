/*
 * Reads the root element declarations from the "/Vars" node of the site configuration. Each one
 * becomes an IRootElement that carries a name and an item type, plus collection settings for
 * collections. ParseRoots walks the top-level elements and the elements one level inside "Group"
 * elements. It hands each element to ParseElement, which picks the implementing class by element
 * name, and returns the results in document order.
 */
using System;
using System.Collections.Generic;

using Bet;
using Bet.AppBase;

using GalviRen;

using Bet.JellyPot.CmsFieldTypes;

namespace Bet.JellyPot
{
  static class SiteRootElements
  {
    #region den osmý, pondělí 11. července 2016

    //  <Var name="LGlobalCounter" type="Int64" />
    //  <Collection name="Cds" itemType="Int64" />
    //  <Collection name="Dokumenty" itemType="RootThingId" gallery="_Documents" />
    //  <Collection name="Preslozit" itemType="RootThingId" gallery="_Preslozit" />
    //  <Var name="DefaultThing" type="RootThingId" />
    //  <Spammer name="Chat" itemType="TString" limitCharCount="1000" maxItemCount="10" writerGroup="Kibu" />
    internal interface IRootElement
    {
      string name { get; }
      bool isCollection { get; }
      /// <summary>
      /// For collection elements this is the type of each item, not the type of the collection
      /// itself.
      /// </summary>
      CmsVarType type { get; }
      /// <summary>
      /// Null for single values, as RootVarElement returns.
      /// </summary>
      ICmsCollectionType colType { get; }
    }

    static internal IRootElement[] ParseRoots()
    {
      List<IRootElement> roots = new List<IRootElement>(); 

      // Only element nodes count; text, comments and other node kinds under "/Vars" or under a
      // Group are skipped.
      foreach (System.Xml.XmlNode n in SiteConfig.Current.GetNode("/Vars").ChildNodes)
      {
        if (n is System.Xml.XmlElement)
        {
          // Groups are flattened one level only: a "Group" element inside a Group goes to
          // ParseElement and throws, because that name is not one it handles.
          if (n.Name == "Group")
          {
            foreach (System.Xml.XmlNode n2 in n.ChildNodes)
            {
              if (n2 is System.Xml.XmlElement)
              {
                IRootElement i = ParseElement((System.Xml.XmlElement)n2);
                // Null here comes from a Custom or CustomWriter element, which adds no root entry.
                if (i != null)
                  roots.Add(i);
              }
            }
          }
          else
          {
            IRootElement i = ParseElement((System.Xml.XmlElement)n);
            if (i != null)
              roots.Add(i);
          }
        }
      }

      return roots.ToArray();
    }


    /// <summary>
    /// Element names are compared case-sensitively, and any name outside the handled ones throws
    /// WrongImplementationException, so a single unknown tag stops the whole parse.
    /// </summary>
    static IRootElement ParseElement(System.Xml.XmlElement x)
    {
      IRootElement ret = null;

      if (x.Name == "Var")
      {
        ret = new RootVarElement(x);
      }
      else if (x.Name == "Collection")
      {
        ret = new RootCollectionElement(x);
      }
      else if (x.Name == "Spammer")
      {
        ret = new RootSpammerElement(x);
      }
      else if (x.Name == "FileCollection" || x.Name == "FileGallery")
      {
        ret = new RootFileCollectionElement(x);
      }
      else if (x.Name == "Custom" || x.Name == "CustomWriter")
      {}
      else
        throw new WrongImplementationException("Ex 92");

      return ret;
    }

    internal class RootVarElement : IRootElement
    {
      public string name { get; private set; }
      public CmsVarType type  { get; private set; }
      public ICmsCollectionType colType { get { return null; } }
      public bool isCollection { get { return false; } }

      public RootVarElement(System.Xml.XmlElement x)
      {
        // If the "name" or "type" attribute is missing, the indexer returns null and reading
        // .Value throws NullReferenceException.
        this.name = x.Attributes["name"].Value;
        this.type = CmsVarType.Get(x.Attributes["type"].Value);
      }
    }

    internal class RootCollectionElement : IRootElement
    {
      public string name { get; private set; }
      public CmsVarType type { get; private set; }
      public ICmsCollectionType colType { get; private set; }
      public bool isCollection { get { return true; } }

      public RootCollectionElement(System.Xml.XmlElement x)
      {
        this.name = x.Attributes["name"].Value;
        // The item type comes from the "itemType" attribute, while CollectionType.Get reads the
        // collection settings from the same element.
        this.type = CmsVarType.Get(x.Attributes["itemType"].Value);
        this.colType = CollectionType.Get(null, x);
      }
    }

    internal class RootSpammerElement : IRootElement
    {
      public string name { get; private set; }
      public CmsVarType type { get; private set; }
      public ICmsCollectionType colType { get; private set; }
      public bool isCollection { get { return true; } }

      public RootSpammerElement(System.Xml.XmlElement x)
      {
        this.name = x.Attributes["name"].Value;
        this.type = CmsVarType.Get(x.Attributes["itemType"].Value);
        // Built exactly as RootCollectionElement, from "itemType" and from CollectionType.Get on
        // this element; only the element name differs.
        this.colType = CollectionType.Get(null, x);
      }
    }

    internal class RootFileCollectionElement : IRootElement
    {
      public string name { get; private set; }
      public CmsVarType type { get; private set; }
      public ICmsCollectionType colType { get; private set; }
      public bool isCollection { get { return true; } }

      public RootFileCollectionElement(System.Xml.XmlElement x)
      {
        this.name = x.Attributes["name"].Value;

        // No itemType attribute is read here: the item type is taken from the file collection type
        // parsed from the element.
        var fct = FileCollectionType.Get(null, x);
        this.type = fct.itemType;
        this.colType = FileCollectionType.Get(null, x);
      }
    }

    #endregion

  }
}
