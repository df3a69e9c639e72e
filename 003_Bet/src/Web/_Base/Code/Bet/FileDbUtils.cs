/*
 * Keeps File records of the shared variable XML document in step with FileCacheItem entries. Add
 * builds a File element from the name, field, alt text, paths and current user, and
 * FileCacheItem.CreateNew assigns the id. PathEdit writes new paths straight into the document,
 * saves the Vars file, then evicts the cached item so it is rebuilt from saved data. FileParser
 * turns a field's File element into an id string, and FileCoder writes a cached item back as raw
 * XML and evicts it.
 */
using System;
using System.Web;
using System.Xml;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using GalviRen;

namespace Bet.JellyPot
{


/// <summary>
/// Pomocné funkce pro záznamy souborů v datovém souboru.
/// </summary>
public class FileDbUtils
{

    /// <summary>
    /// A protected constructor leaves only the static members usable while still allowing
    /// subclasses.
    /// </summary>
    protected FileDbUtils() { }


    /// <summary>
    /// Přidá soubor
	/// </summary>
	/// <returns>Vrací id nově přidaného souboru.</returns>
	public static int Add(int preferredFileID, string fieldName, PathInfo pInfo, string originalName, string alt)
	{
        XmlElement fNode = VarDbUtils.GetVarXDoc().CreateElement("File");

		fNode.SetAttribute( "originalName", originalName);
		fNode.SetAttribute( "fieldName", fieldName);
		
		XmlUtils.SetNotEmptyAttribute( fNode, "alt", alt);

        XmlUtils.SetNotEmptyAttribute(fNode, "securePath", pInfo.securePathName);

        fNode.SetAttribute("path", pInfo.dbPath);
		
        XmlUtils.SetAttributeX( fNode, "userID", Glob.User.userID);

        FileCacheItem dbFile = FileCacheItem.CreateNew(fNode, preferredFileID);

        return dbFile.fileId;


    } // Add


	
	public static void EditAltText( int fileID, string alt )
	{

		FileCacheItem c = FileCacheItem.Get(fileID);

		if ( c != null)
		{
			XmlUtils.SetNotEmptyAttribute ( c.fileElement , "alt", alt);

		}


	}


	public static void PathEdit( int fileID, PathInfo pInfo )
	{

		XmlDocument doc = VarDbUtils.GetVarXDoc();

		// The id is matched in its coded form, as stored in the id attribute.
		XmlElement file = (XmlElement) doc.SelectSingleNode(String.Format ("//File[@id=\"{0}\"]", VarIdUtils.CodeInt(fileID)));

        XmlUtils.SetNotEmptyAttribute(file, "securePath", pInfo.securePathName);
        file.SetAttribute("path", pInfo.dbPath);

		DbXUtils.SaveXmlFile( DbXUtils.DataFile.Vars , doc );

        

        // Eviction follows the save so a cached element with the old path is not reused.
        FileCacheItem c = FileCacheItem.GetFromCache(fileID);

        if ( c != null)
        {
            c.RemoveFromCache();

        }


	}

	
	internal static void FileCoder( XmlTextWriter w, CmsFieldType fType, string value )
	{

		// A value that is not a number becomes -1.
		int id = Conv.ToInt( value, -1);

		FileCacheItem c = FileCacheItem.GetFromCache(id);

		if (c != null)
		{

			XmlElement f = c.fileElement ;
			f.RemoveAttribute( "userID"); // te je doplňy provider
			f.RemoveAttribute( "fieldName"); // te je doplňy provider
			w.WriteRaw ( f.OuterXml);
			c.RemoveFromCache();

		}

		

	}
	
	

	public static void DeleteUnlinked() 
	{



	}





	internal static string FileParser( XmlNode n )
	{

		// Returns an empty string when the node has no File element as its first child.
		if (!n.HasChildNodes || n.FirstChild.NodeType != XmlNodeType.Element || n.FirstChild.Name != "File")
		{
			 return "";

		}
		else 
		{

			XmlElement fNode = (XmlElement)n.FirstChild;

			int id = VarIdUtils.DecodeInt(XmlUtils.Attribute( fNode, "id"));

			FileCacheItem f  = FileCacheItem.GetFromCache(id);

			// A file that is not cached is built from the stored element.
			if (f==null) f= FileCacheItem.CreateFromDbElement(fNode);

			return f.fileId.ToString();


		}

	}




}
}
