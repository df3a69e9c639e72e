/*
 * Persists CMS variables in the variables XML data file. Each operation loads the document, finds
 * Variable, Collection and Items elements by name with XPath, and edits them. It then saves the
 * file, clears the data cache and raises an edit, add or delete event, so handlers run only after
 * the write. Ids are stored in encoded form via VarIdUtils.CodeInt.
 */
namespace Bet.JellyPot
{
  using System;
  using System.Collections.Generic;
  using System.Xml;
  using GalviRen;

  public class VarDbUtils
  {
    internal static XmlDocument GetVarXDoc()
    {
      XmlDocument doc = DbXUtils.GetXmlFile(DbXUtils.DataFile.Vars);
      return doc;
    }

    /// <summary>
    /// startId is tried first when it is positive and valid, and the generator supplies every later
    /// candidate. Each candidate's encoded id is searched for among all Variable descendants. The
    /// method throws after 1000 attempts rather than looping forever.
    /// </summary>
    protected static int GenerateUniqueVarID(XmlDocument xDoc, int startId)
    {
      VarIdUtils.IdGenerator generator = new VarIdUtils.IdGenerator();

      int neverInfiniteLoopKiller = 0;

      int id = VarIdUtils.IsValidInt(startId) ? startId : 0;

      XmlElement xVarExists = null;

      do
      {
        if (++neverInfiniteLoopKiller > 1000)
        {
          throw new CmsException("Chyba v generovani id promenne, ex. 81");
        }

        if (xVarExists != null || id <= 0)
        {
          id = generator.Next();
        }

        string hex36Id = VarIdUtils.CodeInt(id);

        xVarExists = (XmlElement)xDoc.DocumentElement.SelectSingleNode(string.Format("/JellyPotData/Variables//Variable[@id=\"{0}\"]", hex36Id));
      }
      while (xVarExists != null);

      return id;
    }

    internal static void SaveVariable(ITran itran, Variable v, int treeParentId, bool preserveVarTimes)
    {
      if (v.varType.isVirtualType)
      {
        return;
      }

      // An id of zero or below means the variable was never stored. Collection items must go
      // through AddToCollection and root variables through AddRootVariable.
      if (v.id <= 0)
      {
        if (v.parentColName != "")
        {
          throw new CmsException("Proměnnou - prvek kolekce - je zapotřebí přidat do kolekce pomocí metody Collection.Add.");
        }
        else
        {
          throw new CmsException("První uložení kořenové proměnné je zapotřebí provést metodou AddRootVariable.");
        }
      }

      //--------
      // updateXmlFile - hlavní část procedury 
      //--------
      XmlDocument xDoc = GetVarXDoc();

      XmlElement xVars = (XmlElement)xDoc.DocumentElement.SelectSingleNode("/JellyPotData/Variables");

      XmlElement xVarExist = (XmlElement)xDoc.DocumentElement.SelectSingleNode(string.Format("/JellyPotData/Variables//Variable[@name=\"{0}\"]", v.name));
      // The parent Collection element, when found, gets the same type attribute so collection and
      // item stay in step.
      XmlElement xColItem = (XmlElement)xDoc.DocumentElement.SelectSingleNode(string.Format("/JellyPotData/Variables//Collection[@name=\"{0}\"]", v.parentColName));

      if (xVarExist == null)
      {
        throw new CmsDataException("Chyba datového souboru. Proměnná *{0}* v datovém souboru neexistuje. Ex 128.", v.name);
      }

      xVarExist.SetAttribute("type", v.varType.name);

      if (xColItem != null)
      {
        xColItem.SetAttribute("type", v.varType.name);
      }

      if (!preserveVarTimes)
      {
        xVarExist.SetAttribute("changed", XmlUtils.FormatCzDateTime(DateTime.Now));
      }

      // Removing "timeChanged" leaves "changed" as the only value TimeCreatedChanged.Parse can
      // pick.
      xVarExist.RemoveAttribute("timeChanged");

      // Media items referenced by the variable's fields are loaded into their caches before the
      // variable writes its XML.
      LoadMediaDataToCache(v);
      v.XmlCode(ref xVarExist);

      SaveParentId(xVarExist, treeParentId);

      //--------
      // zapis do souboru - konec vetve updateXmlFile
      //--------
      DbXUtils.SaveXmlFile(DbXUtils.DataFile.Vars, xDoc);
      DataCacheManager.ClearCache();

      Main.RaiseAfterEditEvent(v);
    }

    internal static void AddRootVariable(ITran itran, Variable v, int treeParentId, int preferredId, TimeCreatedChanged t)
    {
      if (v.varType.isVirtualType)
      {
        return;
      }

      //--------
      // updateXmlFile - hlavní část procedury 
      //--------
      XmlDocument xDoc = GetVarXDoc();

      XmlElement xVars = (XmlElement)xDoc.DocumentElement.SelectSingleNode("/JellyPotData/Variables");
      XmlElement xVarElement = null;

      // kdyz jde o editaci, tak se stary zaznam odstranuje
      if (v.id > 0)
      {
        XmlElement xVarNode = (XmlElement)xDoc.DocumentElement.SelectSingleNode(string.Format("/JellyPotData/Variables//Variable[@name=\"{0}\"]", v.name));
        xVarNode.ParentNode.RemoveChild(xVarNode);
      }

      int varId = GenerateUniqueVarID(xDoc, preferredId);
      xVarElement = CreateVarElement(xDoc, v, varId, t);

      xVars.AppendChild(xVarElement);
      LoadMediaDataToCache(v);
      v.XmlCode(ref xVarElement);

      SaveParentId(xVarElement, treeParentId);

      //--------
      // zapis do souboru - konec vetve updateXmlFile
      //--------
      DbXUtils.SaveXmlFile(DbXUtils.DataFile.Vars, xDoc);
      DataCacheManager.ClearCache();

      Main.RaiseAfterEditEvent(v);
    }

    internal static int AddToCollection(Variable v, int parentId, int preferredId, TimeCreatedChanged t)
    {
      if (v.varType.isVirtualType)
      {
        return -1;
      }

      XmlDocument xDoc = GetVarXDoc();

      // The id is generated before Complete so that the variable's path and parent collection are
      // known when the collection is looked up.
      int varId = GenerateUniqueVarID(xDoc, preferredId);

      v.Complete(varId);
      string colName = v.varPath.parentCollection;

      XmlElement xColection = (XmlElement)xDoc.DocumentElement.SelectSingleNode(string.Format("/JellyPotData/Variables//Collection[@name=\"{0}\"]/Items", colName));

      // With no Items element yet, a Collection with Items is created under the variables root for
      // a root collection, or else under the parent variable's element. It throws if that parent
      // is missing.
      if (xColection == null)
      {
        if (v.parentCollection.isRootCollection)
        {
          xColection = (XmlElement)xDoc.DocumentElement.SelectSingleNode("/JellyPotData/Variables");
        }
        else
        {
          xColection = (XmlElement)xDoc.DocumentElement.SelectSingleNode(string.Format("/JellyPotData/Variables//Variable[@name=\"{0}\"]", v.parentCollection.parentName));
        }

        if (xColection == null)
        {
          throw new CmsDataException("Nelze zapisovat položku ještě neexistující kolekce. Ex. 163");
        }

        XmlElement xColNode = xDoc.CreateElement("Collection");
        xColNode.SetAttribute("name", colName);
        xColection.AppendChild(xColNode);

        xColection = xDoc.CreateElement("Items");
        xColNode.AppendChild(xColection);
      }

      ((XmlElement)xColection.ParentNode).SetAttribute("type", v.varType.name);
      XmlElement xVarElement = CreateVarElement(xDoc, v, varId, t);
      xColection.AppendChild(xVarElement);

      string orderFieldName = "orderField";
      // An order value of 0 means unset. The item is placed after the existing ones at SorterSeed
      // plus the collection's highest sort value, and it is set before XmlCode so it is written
      // out.
      if ((int)v.GetField(orderFieldName).RealValue(Language.Empty) == 0)
      {
        int sortValue = Glob.SorterSeed + v.parentCollection.GetMaxSortValue();
        v.SetFieldValue(Language.Empty, orderFieldName, sortValue.ToString());
      }

      v.XmlCode(ref xVarElement);
      SaveParentId(xVarElement, parentId);

      //--------
      // zapis do souboru - konec vetve updateXmlFile
      //--------
      DbXUtils.SaveXmlFile(DbXUtils.DataFile.Vars, xDoc);
      DataCacheManager.ClearCache();

      Main.RaiseAfterAddEvent(v);

      return varId;
    }

    protected static XmlElement CreateVarElement(XmlDocument xDoc, Variable v, int variableID, TimeCreatedChanged t)
    {
      XmlElement xVarElement = xDoc.CreateElement("Variable");
      xVarElement.SetAttribute("name", v.name);
      xVarElement.SetAttribute("id", VarIdUtils.CodeInt(variableID));

      xVarElement.SetAttribute("type", v.varType.name);
      if (v.lang != Language.Empty)
      {
        xVarElement.SetAttribute("lang", v.lang.name);
      }

      // One captured time is used, so when t is null both created and changed get the same value.
      DateTime now = DateTime.Now;

      xVarElement.SetAttribute("created", XmlUtils.FormatCzDateTime((t == null || t.timeCreated == Glob.NullDate) ? now : t.timeCreated));
      xVarElement.SetAttribute("changed", XmlUtils.FormatCzDateTime((t == null || t.timeChanged == Glob.NullDate) ? now : t.timeChanged));

      return xVarElement;
    }

    /// <summary>
    /// For image, file and image-collection-item fields, every inner value that parses to a
    /// positive id is fetched through ImgCacheItem or FileCacheItem. Non-numeric values become -1
    /// and are skipped.
    /// </summary>
    protected static void LoadMediaDataToCache(Variable v)
    {
      XmlDocument xDoc = GetVarXDoc();
      foreach (CmsFieldType ft in v.varType)
      {
        if (ft.typeName == CmsFieldTypeName.SimpleImg || ft.typeName == CmsFieldTypeName.Img)
        {
          IField imgField = v.GetField(ft.fieldName);
          foreach (string innerId in Field.InnerValuesOf(imgField))
          {
            int mediaId = Conv.ToInt(innerId, -1);
            if (mediaId > 0)
            {
              ImgCacheItem.Get(mediaId);
            }
          }
        }
        else if (ft.typeName == CmsFieldTypeName.File)
        {
          IField fileField = v.GetField(ft.fieldName);
          foreach (string innerId in Field.InnerValuesOf(fileField))
          {
            int mediaId = Conv.ToInt(innerId, -1);
            if (mediaId > 0)
            {
              FileCacheItem.Get(mediaId);
            }
          }
        }
        else if (ft.typeName == CmsFieldTypeName.ImgColItem)
        {
          IField fileField = v.GetField(ft.fieldName);
          foreach (string innerId in Field.InnerValuesOf(fileField))
          {
            int mediaId = Conv.ToInt(innerId, -1);
            if (mediaId > 0)
            {
              ImgCacheItem.Get(mediaId);
            }
          }
        }
      }
    }

    protected static void SaveParentId(XmlElement xVar, int parentId)
    {
      // -1 clears the parent and a positive id sets it. 0 and other negatives leave any existing
      // attribute as it is.
      if (parentId == -1)
      {
        xVar.RemoveAttribute("parentId");
        return;
      }

      if (parentId > 0)
      {
        xVar.SetAttribute("parentId", VarIdUtils.CodeInt(parentId));
      }
    }

    internal static void DeleteVariable(string colName, int id)
    {
      if (colName == null)
      {
        throw new ArgumentNullException("colName");
      }

      if (colName == "")
      {
        throw new ArgumentException("colName nesmí být prázdný řetězec");
      }

      // A missing variable or one from another collection returns quietly, so repeated or
      // mismatched deletes do nothing.
      Variable v = Variable.GetById(id, NotFoundMode.ReturnNull);

      if (v == null)
      {
        return; // Bylo smazano
      }

      if (v.parentColName != colName)
      {
        return;
      }

      List<Variable> deletedVars = null;

      // The list of deleted variables is kept only when Main reports a delete event.
      if (Main.IsDeleteEvent())
      {
        deletedVars = new List<Variable>();
      }

      XmlDocument xDoc = GetVarXDoc();
      Collection col = Collection.GetEmpty(colName);

      // pokud je stromova kolekce, odstrani se vsechny deti promenne
      if (col != null && col.colType.defaultOrderType == DefaultOrderType.Tree)
      {
        Collection children = Collection.GetTree(Language.Empty, colName, id);
        children.Reverse();

        foreach (Variable xChild in children)
        {
          if (deletedVars != null)
          {
            deletedVars.Add(xChild);
          }

          DeleteVariableIntrenal(xDoc, colName, xChild);
        }
      }

      if (deletedVars != null)
      {
        deletedVars.Add(v);
      }

      DeleteVariableIntrenal(xDoc, colName, v);

      //--------
      // zapis do souboru - konec vetve updateXmlFile
      //--------
      DbXUtils.SaveXmlFile(DbXUtils.DataFile.Vars, xDoc);
      DataCacheManager.ClearCache();
      if (deletedVars != null)
      {
        foreach(Variable childOrMe in deletedVars)
        {
          Main.RaiseAfterDeleteEvent(childOrMe);
        }
      }
    }

    protected static void DeleteVariableIntrenal(XmlDocument xDoc, string colName, Variable v)
    {
      // The item is located by collection and variable name. Every Collection element whose name
      // starts with the variable's name is then removed as well.
      XmlElement xVarNode = (XmlElement)xDoc.DocumentElement.SelectSingleNode(string.Format("/JellyPotData/Variables//Collection[@name=\"{0}\"]/Items/Variable[@name=\"{1}\"]", colName, v.name));

      xVarNode.ParentNode.RemoveChild(xVarNode);

      XmlNodeList colChildElements = xDoc.DocumentElement.SelectNodes(string.Format("/JellyPotData/Variables//Collection[starts-with(@name,\"{0}\")]", v.name));

      foreach (XmlElement el in colChildElements)
      {
        el.ParentNode.RemoveChild(el);
      }
    }

    /// <summary>
    /// Protected so the class serves only through its static members or subclasses.
    /// </summary>
    protected VarDbUtils()
    {
    }
  }
}
