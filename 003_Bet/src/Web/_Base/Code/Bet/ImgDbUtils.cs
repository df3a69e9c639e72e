/*
 * Keeps Img records of the shared variable XML document in step with ImgCacheItem entries; each
 * image can hold named Size child elements with their own path and dimensions. Add creates the Img
 * element and ImgCacheItem.CreateNew assigns the id. Edit and EditSimpleImg change attributes on
 * the cached element, and SaveSize hands a new Size element to the cached item. PathEdit writes
 * one size's paths into the document, saves the Vars file and evicts the cached image. ImgParser
 * and ImgCoder convert between a field's Img element and an id string.
 */
using System;
using System.Xml;
using System.Drawing;
using GalviRen;


namespace Bet.JellyPot
{
	/// <summary>
	/// Pomocné funkce pro záznamy obrázků v datovém souboru.
	/// </summary>
	public class ImgDbUtils
	{

		/// <summary>
		/// A protected constructor allows static use and subclasses, as in FileDbUtils.
		/// </summary>
		protected ImgDbUtils() { }


		public static int Add(int preferredImgID, string fieldName, string originalName, string alt, string linkUrl)
		{


			XmlElement i = VarDbUtils.GetVarXDoc().CreateElement("Img");

			i.SetAttribute( "originalName", originalName);
			i.SetAttribute( "fieldName", fieldName);
			XmlUtils.SetNotEmptyAttribute( i, "alt", alt);
			XmlUtils.SetNotEmptyAttribute( i, "linkUrl", linkUrl);
			
			XmlUtils.SetAttributeX( i, "userID", Glob.User.userID);

			// preferredImgID is passed on, and the method returns the id the new item carries.
			ImgCacheItem c = ImgCacheItem.CreateNew(i, preferredImgID);

			return c.imgId;

		}



		/// <summary>
		/// Provede editaci alt a linkUrl pro obrázek imgID.
		/// </summary>
		/// <param name="imgID"></param>
		/// <param name="alt"></param>
		/// <param name="linkUrl"></param>
		public static void Edit(int imgID, string alt, string linkUrl)
		{

			// Changes go to the cached element only, and nothing is saved here, unlike PathEdit;
			// an unknown id is ignored.
			ImgCacheItem img = ImgCacheItem.Get(imgID);

			if ( img != null) 
			{
				XmlUtils.SetNotEmptyAttribute ( img.imgElement , "alt", alt);
				XmlUtils.SetNotEmptyAttribute ( img.imgElement , "linkUrl", linkUrl);
			}
		}




		/// <summary>
		/// Editace jednoduchého obrázku:
		/// Alt text
		/// Link URL
		/// Width
		/// Height
		/// </summary>
		/// <param name="imgID"></param>
		/// <param name="alt"></param>
		/// <param name="linkUrl"></param>
		/// <param name="width"></param>
		/// <param name="heigth"></param>
		public static void EditSimpleImg(int imgID, string alt, string linkUrl, int width, int heigth)
		{


			ImgCacheItem img = ImgCacheItem.Get(imgID);

			if (img != null)
			{
				XmlUtils.SetNotEmptyAttribute(img.imgElement, "alt", alt);
				XmlUtils.SetNotEmptyAttribute(img.imgElement, "linkUrl", linkUrl);
				// Only a Size named "default" anywhere below the Img element gets the new width
				// and height; without one, alt and linkUrl still change.
				XmlElement defSize = (XmlElement)img.imgElement.SelectSingleNode(string.Format(@".//Size[@name=""{0}""]", "default"));

				if (defSize != null)
				{
					XmlUtils.SetAttributeX(defSize, "w", width);
					XmlUtils.SetAttributeX(defSize, "h", heigth);
				}
			}


		}



		/// <summary>
		/// Uloží velikost obrázku.
		/// </summary>
		/// <param name="sizeName">Název velikosti.</param>
		public static void SaveSize(int imgID, string sizeName, PathInfo pInfo, int width, int height, bool isOrigRatio)
		{


            ImgCacheItem img = ImgCacheItem.Get(imgID);

            if (img != null)
            {

                // The element is created from the image element's own document so it can be
                // attached to it.
                XmlElement cNode = img.imgElement.OwnerDocument.CreateElement("Size");

                cNode.SetAttribute("name", sizeName);

                XmlUtils.SetNotEmptyAttribute(cNode, "securePath", pInfo.securePathName);
                cNode.SetAttribute("path", pInfo.dbPath);

                XmlUtils.SetAttributeX(cNode, "w", width);
                XmlUtils.SetAttributeX(cNode, "h", height);
                XmlUtils.SetAttributeX(cNode, "isOrigRatio", isOrigRatio);

                img.AddSize(cNode, sizeName);

            }



		}



		public static void PathEdit( int imgID, string sizeName, PathInfo pInfo )
		{

			XmlDocument doc = VarDbUtils.GetVarXDoc();

			// Both the coded id and the size name must match, so the new path lands on that one
			// size.
			XmlElement imgSize = (XmlElement) doc.SelectSingleNode( String.Format( @"//Img[@id=""{0}""]/Size[@name=""{1}""]" , VarIdUtils.CodeInt(imgID) ,  sizeName) );

            XmlUtils.SetNotEmptyAttribute(imgSize, "securePath", pInfo.securePathName);
			imgSize.SetAttribute("path", pInfo.dbPath);

			DbXUtils.SaveXmlFile( DbXUtils.DataFile.Vars , doc);

            

            // Eviction follows the save so the next read rebuilds from the updated document.
            ImgCacheItem c = ImgCacheItem.GetFromCache(imgID);

            if ( c != null)
            {
                c.RemoveFromCache();

            }



		}





		public static void DeleteUnlinked()
		 {

		 
		 
		 }

		
		internal static string ImgParser( XmlNode n)
		{

			if (!n.HasChildNodes || n.FirstChild.NodeType != XmlNodeType.Element || n.FirstChild.Name != "Img")
			{

				return "";

			}
			else 
			{

				XmlElement iNode = (XmlElement)n.FirstChild;
				// The id attribute is stored in coded form and decoded here.
				int id = VarIdUtils.DecodeInt( XmlUtils.Attribute( iNode, "id"));
				ImgCacheItem i = ImgCacheItem.GetFromCache(id);

				// An image that is not cached is built from the stored element.
				if (i==null) i = ImgCacheItem.CreateFromDbElement(iNode);

				return i.imgId.ToString();
				

			}

		}



		internal static void ImgCoder( XmlTextWriter w, CmsFieldType fType, string value )
		{

			// A value that is not a number becomes -1.
			int id = Conv.ToInt( value, -1);

			ImgCacheItem c = ImgCacheItem.GetFromCache(id);

			if (c != null)
			{

				XmlElement i = c.imgElement ;
				i.RemoveAttribute( "userID"); // te je doplňy provider
				i.RemoveAttribute( "fieldName"); // te je doplňy provider
				w.WriteRaw ( i.OuterXml);
				// After writing, the item leaves the cache without its userID and fieldName
				// attributes.
				c.RemoveFromCache();

			}

		}




	}

}
