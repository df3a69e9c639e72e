/*
 * Describes one stored size of an image, built from the cached XML held by ImgCacheItem: an Img
 * element with id, alt, link and original name, and one Size element with name, dimensions and
 * path. The static getters take an id from a field value, a number or an encoded sid, and read the
 * Size elements under the cached Img element. They keep either one named size, all sizes, or only
 * the sizes the field's IImgType declares. Paths, secure-path checks and file names all come from
 * the PathInfo built in the constructor. ImgExportCoder21 and ImgExportCoder22 write the same data
 * back as Img/Size XML, with two sets of attribute names.
 */
namespace Bet.JellyPot {
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.IO;
	using System.Xml;
	using Bet.JellyPot.Admin;
	using Bet.JellyPot.CmsFieldTypes;
	using GalviRen;
	using Bet.WebUtils;


	public class ImgInfo {

		/// <summary>
		/// Identifikace pres databazi
		/// </summary>
		public int imgID { get; protected set ; }

		/// <summary>
		/// Encoded form of imgID from VarIdUtils.CodeInt; Get(string, string) and
		/// GetForSimpleImg(string) turn it back into a number with DecodeInt.
		/// </summary>
		public string imgSid {
			get {
				return VarIdUtils.CodeInt(imgID) ;
			}
		}

		/// <summary>
		/// Jak je pole pojmenovane ve farmce.
		/// </summary>
		public string fieldName { get ; protected set; }

		/// <summary>
		/// Identifikace pres databazi (ref PrgvarId). Pouze pro CoreRead, CoreReadAll.
		/// </summary>
		public int varID { get; protected set ; }

		/// <summary>
		/// Ukladatel obrazku, pouze pokud je definovan (jinak je 0).
		/// </summary>
		public int userID { get; protected set ; }

		/// <summary>
		/// Alternativni text.
		/// </summary>
		public string alt { get; protected set ; }

		/// <summary>
		/// Url odkazu, odkud je obrazek volan (jde vetsinou pouze na prvni velikost).
		/// </summary>
		public string linkUrl { get; protected set; }

		/// <summary>
		/// All about obrazek path.
		/// </summary>
		public PathInfo pathInfo { get; protected set; }

		/// <summary>
		/// Vraci, zda je obrazek ulozen na zabezpecene ceste.
		/// </summary>
		public bool isOnSecurePath {
			get {
				return pathInfo.isOnSecurePath ;
			}
		}

		/// <summary>
		/// Vraci, zda je obrazek ulozen na zabezpecene ceste s nazvem default.
		/// </summary>
		public bool isOnDefaultSecurePath {
			get {
				return isOnSecurePath && pathInfo.securePathInfo.isDefault ;
			}
		}

		/// <summary>
		/// Rikams, zda je obrazek ulozen na prave zabezpecene ceste,
		/// se ktere se pracuje jako s takovou, ze je na webu....
		/// </summary>
		public bool isOnTrueSecurePath {
			get {
				return pathInfo.isOnTrueSecurePath ;
			}
		}

		/// <summary>
		/// Jmeno souboru na serveru vcetne cesty.
		/// </summary>
		public string fullName {
			get {
				return pathInfo.fullName ;
			}
		}

		/// <summary>
		/// Jmeno souboru na serveru vcetne cesty.
		/// </summary>
		[Obsolete("Use fullName instead.")]
		public string rootPath {
			get {
				return pathInfo.fullName ;
			}
		}

		/// <summary>
		/// Jmeno souboru na serveru vcetne cesty.
		/// </summary>
		public string fullLocalName {
			get {
				return pathInfo.fullLocalName ;
			}
		}

		/// <summary>
		/// Jmeno souboru na serveru vcetne cesty.
		/// </summary>
		[Obsolete("Use fullLocalName instead.")]
		public string fullLocalPath {
			get {
				return pathInfo.fullLocalName ;
			}
		}

		/// <summary>
		/// Jmeno souboru na serveru.
		/// </summary>
		public string nameOnServer {
			get {
				return pathInfo.fileName ;
			}
		}

		/// <summary>
		/// Returns a link to a download handler rather than to the file. The default secure path
		/// goes through ImgGet, and any other secure path goes through that path's own download
		/// page with the size name. A file outside secure paths throws CmsException. The default
		/// check must come first, because isOnDefaultSecurePath also implies isOnSecurePath.
		/// </summary>
		public string GetImgDownloadLink(bool directOpen) {
			string lnk;
			if( isOnDefaultSecurePath ) {
				lnk = ImgGet.LinkImgForUser(imgID, sizeName) ;
			}
			else if( isOnSecurePath ) {
				string downloadPage = pathInfo.securePathInfo.downloadPage ;
				lnk = UI.SecureImgDownload.GetImgLink(downloadPage, imgID, sizeName) ;
			}
			else {
				throw new CmsException("Metodu GetImgDownloadLink lze volat pouze pro obrazky lezici na zabezpecene ceste.") ;
			}
			return lnk ;
		}

		/// <summary>
		/// Makes the same choice as GetImgDownloadLink, but these links carry only the image id,
		/// with no size name.
		/// </summary>
		public string GetSimpleImgDownloadLink(bool directOpen) {
			string lnk;
			if( isOnDefaultSecurePath ) {
				lnk = ImgGet.LinkSimpleImgForUser(imgID) ;
			}
			else if( isOnSecurePath ) {
				string downloadPage = pathInfo.securePathInfo.downloadPage ;
				lnk = UI.SecureImgDownload.GetSimpleImgLink(downloadPage, imgID) ;
			}
			else {
				throw new CmsException("Metodu GetSimpleImgDownloadLink lze volat pouze pro obrazky lezici na zabezpecene ceste.") ;
			}
			return lnk ;
		}

		/// <summary>
		/// Name exactly as read from the XML (originalName, or else clientName); the export writes
		/// this raw value, not the sanitized one.
		/// </summary>
		protected string dbOriginalName { get; set ; }


		/// <summary>
		/// When Glob.UpSanitizeNames is set, the stored name is passed through
		/// FileUtils.SouborNazevAscii; otherwise it is returned unchanged.
		/// </summary>
		public string originalName {
			get {
				string oName = Glob.UpSanitizeNames ? FileUtils.SouborNazevAscii(dbOriginalName): dbOriginalName ;
				return oName ;
			}
		}


		/// <summary>
		/// True only when sanitizing changed more than letter case, since the comparison ignores
		/// case.
		/// </summary>
		internal bool isOriginalNameSanitized {
			get {
				return !Strings.Compare(dbOriginalName, originalName, Case.Insenzitive) ;
			}
		}

		/// <summary>
		/// Pripora sugerovana v oOriginalName.
		/// </summary>
		public string ext {
			// Taken from the raw stored name, lower-cased, with the leading dot removed when
			// anything follows it: "Photo.JPG" gives "jpg", and a name without an extension gives
			// an empty string.
			get {
				string ext = Path.GetExtension(dbOriginalName).ToLower() ;
				if( ext.Length > 1 ) {
					ext = ext.Substring(1) ;
				}
				return ext ;
			}
		}

		/// <summary>
		/// Pozadovana sirka obrazku.
		/// </summary>
		public int width { get; protected set; }

		/// <summary>
		/// Pozadovana vyska obrazku.
		/// </summary>
		public int height { get; protected set; }

		/// <summary>
		/// Pozadovany pomer stran.
		/// </summary>
		public bool isOrigRatio { get; protected set; }

		/// <summary>
		/// Nazev velikosti.
		/// </summary>
		public string sizeName { get; protected set ; }

		/// <summary>
		/// Vrati pozadovanou velikost obrazku.
		/// </summary>
		public Size size {
			get {
				return new Size(width, height) ;
			}
		}


		/// <summary>
		/// -1 means the size has not been read yet; the constructor sets it, and fileSize fills it
		/// on demand.
		/// </summary>
		protected long _fileSize ;

		public long fileSize {
			get {
				// Reads the length from disk once and caches it. While the file does not exist,
				// the getter keeps returning -1 and checks the disk again on the next call.
				if( _fileSize == -1 && File.Exists(fullLocalName) ) {
					System.IO.FileInfo fi = new System.IO.FileInfo(fullLocalName) ;
					_fileSize = fi. Length ;
				}
				return _fileSize ;
			}
		}

		public string fileSizeAsText {
			get {
				return FileUtils.FileSizeAsText(fileSize) ;
			}
		}

		public bool isSWF {
			get { return ImgUtils.IsSWF(this); }
		}

		public bool isFLV {
			get { return ImgUtils.IsFLV(this); }
		}

		public bool isMP3 {
			get { return ImgUtils.IsMP3(this); }
		}

		public bool isSVG {
			get { return ImgUtils.IsSVG(this); }
		}


		/// <summary>
		/// Fills the properties from the Img element and one of its Size elements. With flyData,
		/// fieldName and userID come from attributes on the Img element; otherwise fieldName and
		/// varID come from the element's ancestors.
		/// </summary>
		protected ImgInfo( XmlElement imgEl, XmlElement sizeEl, bool flyData ) {
			imgID = VarIdUtils.DecodeInt(XmlUtils.Attribute(imgEl, "id")) ;
			alt = XmlUtils.Attribute(imgEl, "alt") ;
			linkUrl = XmlUtils.Attribute(imgEl, "linkUrl") ;
			height = XmlUtils.Attribute(sizeEl, "h").ToInt() ;
			width = XmlUtils.Attribute(sizeEl, "w").ToInt() ;
			isOrigRatio = XmlUtils.Attribute(sizeEl, "isOrigRatio").ToBool() ;
			sizeName = XmlUtils.Attribute(sizeEl, "name") ;

			// Prefers originalName and falls back to clientName, the two names ImgExportCoder2x
			// writes for the 2.2 and 2.1 formats.
			string originalAtrName = imgEl.HasAttribute("originalName") ? "originalName" : "clientName" ;
			dbOriginalName = XmlUtils.Attribute(imgEl, originalAtrName) ;

			string securePathName = XmlUtils.Attribute(sizeEl, "securePath") ;
			string path = XmlUtils.Attribute(sizeEl, "path") ;

			pathInfo = PathInfo.GetForImg(securePathName, path) ;

			_fileSize = -1 ;

			// varID stays -1 unless an ancestor Variable element is found below, so items built
			// with flyData always keep -1.
			varID = -1 ;
			if( flyData ) {
				fieldName = XmlUtils.Attribute(imgEl, "fieldName") ;
				userID = XmlUtils.Attribute(imgEl, "userID").ToInt() ;
			}
			else {
				// Walks up the parents: the nearest Field ancestor gives fieldName, and the first
				// Variable ancestor gives varID and ends the walk, so a Field above that Variable
				// is never read.
				XmlElement xEl = imgEl;
				while( xEl != null ) {
					xEl = (XmlElement) xEl.ParentNode ;
					if( fieldName == null && xEl != null && xEl.Name.Equals("Field") ) {
						fieldName = XmlUtils.Attribute(xEl, "name") ;
					}
					if( xEl != null && xEl.Name.Equals("Variable") ) {
						varID = VarIdUtils.DecodeInt( XmlUtils.Attribute(xEl, "id") ) ;
						break ;
					}
				}
			}
		}

		/// <summary>
		/// Returns null for an id of zero or less, or for an image with no sizes; otherwise it
		/// returns the first entry after SortBySize, so which size counts as core depends on that
		/// ordering.
		/// </summary>
		protected static ImgInfo GetCoreInternal( int imgID ) {
			if( imgID <= 0 ) return null ;

			ImgInfo[] vsiSizes = GetAllSizesInternal(imgID) ;
			if( vsiSizes.Length == 0 ) return null ;

			ImgInfoCol ioiImgSizes = new ImgInfoCol() ;
			ioiImgSizes.AddRange(vsiSizes) ;
			ioiImgSizes.SortBySize() ;

			return ioiImgSizes[0] ;
		}

		/// <summary>
		/// Finds the cached image and returns the first Size whose name equals sizeName, ignoring
		/// case; returns null when the image is not cached or no size matches.
		/// </summary>
		protected static ImgInfo GetInternal( int imgID, string sizeName ) {
			ImgCacheItem ici = ImgCacheItem.Get(imgID) ;
			if( ici == null ) return null ;
			
			XmlElement xImg = ici.imgElement ;
			XmlNodeList xNodes = xImg.SelectNodes(".//Size") ;
			foreach( XmlElement xEl in xNodes ) {
				if( Strings.Compare( xEl.Attributes["name"].Value, sizeName, Case.Insenzitive ) ) {
					return new ImgInfo(xImg, xEl, ici.flyData) ;
				}
			}
			return null ;
		}

		/// <summary>
		/// Builds one ImgInfo per Size element anywhere under the cached Img element, in document
		/// order; an uncached image gives an empty array, not null.
		/// </summary>
		protected static ImgInfo[] GetAllSizesInternal( int imgID ) {
			List<ImgInfo> allSizes = new List<ImgInfo>();
			ImgCacheItem ici = ImgCacheItem.Get(imgID) ;
			if( ici != null ) {
				XmlNodeList xNodes = ici.imgElement.SelectNodes(".//Size") ;
				foreach( XmlNode xNode in xNodes ) {
					if( xNode.NodeType == XmlNodeType.Element ) {
						allSizes.Add(new ImgInfo(ici.imgElement, (XmlElement) xNode, ici.flyData) ) ;
					}
				}
			}
			return allSizes.ToArray() ;
		}

		/// <summary>
		/// GetImgId throws for a field that is not an image field, and an id of zero or less gives
		/// an empty collection. Sizes the field's type no longer declares are dropped before
		/// sorting.
		/// </summary>
		public static ImgInfoCol GetAllSizes( Language lang, IField f  ) {
			ImgInfoCol allSizes = new ImgInfoCol() ;

			int imgId = GetImgId(lang, f) ;
			if( imgId <= 0 ) {
				return allSizes ;
			}

			IImgType imgType = (IImgType) f.Type ;

			ImgInfo[] vsiSizes = GetAllSizesInternal( imgId ) ;
			foreach( ImgInfo ii in vsiSizes ) {
				if( imgType.IsSizeExists(ii.sizeName) ) {
					allSizes.Add(ii) ;
				}
			}

			allSizes.SortBySize() ;

			return allSizes ;
		}


		/// <summary>
		/// Only the first size's userID and varID are checked, because every ImgInfo from one image
		/// is built from the same Img element.
		/// </summary>
		internal static ImgInfoCol GetAllSizes( int userID, int imgID ) {
			ImgInfoCol allSizes = new ImgInfoCol() ;
			
			if( imgID <= 0 ) {
				return allSizes ;
			}

			ImgInfo[] icol = ImgInfo.GetAllSizesInternal(imgID) ;
			if( icol.Length == 0 ) {
				return allSizes ;
			}

			// Pokud je obrazek jiny uzivatel, tak je treba rozmery filtrovat jeste podminkou na varID
			if( icol[0].userID == userID ) {
				allSizes.AddRange(icol) ;
			}
			else {
				// The size filter comes from the field type that fieldName names on the owning
				// variable. If that variable is not found, or the type is not an IImgType, imgType
				// stays null and no size is added.
				IImgType imgType = null ;
				Variable ov = Variable.GetById(icol[0].varID, NotFoundMode.ReturnNull) ;
				if( ov != null ) {
					CmsFieldType cFormat = ov.varType[icol[0].fieldName] ;
					if( cFormat is IImgType ) {
						imgType = (IImgType) cFormat ;
					}
				}
				foreach( ImgInfo ii in icol ) {
					if( imgType != null && imgType.IsSizeExists(ii.sizeName) ) {
						allSizes.Add(ii) ;
					}
				}
			}

			allSizes.SortBySize() ;
			return allSizes ;
		}


		public static ImgInfo Get ( Language lang, IField f, string sizeName ) {
			int imgId = GetImgId(lang, f) ;
			return GetInternal( imgId, sizeName ) ;
		}

		internal static ImgInfo Get ( int imgID, string sizeName ) {
			return GetInternal( imgID, sizeName ) ;
		}

		/// <summary>
		/// After the lookup, the result is dropped when Variable.GetById finds no variable for the
		/// image's varID, so an image whose owning variable is missing counts as not found.
		/// </summary>
		public static ImgInfo Get ( string imgSid, string sizeName ) {
			int imgID = VarIdUtils.DecodeInt(imgSid) ;
			ImgInfo ii = GetInternal( imgID, sizeName ) ;
			
			if( ii != null ) {
				Variable v = Variable.GetById(ii.varID, NotFoundMode.ReturnNull) ;
				if( v == null ) {
					ii = null ;
				}
			}
			return ii ;
		}

		public static ImgInfo GetForSimpleImg( Language lang, IField f ) {
			int imgId = GetImgId(lang, f) ;
			return GetInternal( imgId, ImgSizeInfo.simpleImgSizeName ) ;
		}

		internal static ImgInfo GetForSimpleImg( int imgID ) {
			return GetInternal( imgID, ImgSizeInfo.simpleImgSizeName ) ;
		}

		/// <summary>
		/// Makes the same variable check as Get(string, string), but for the simple-image size
		/// name.
		/// </summary>
		public static ImgInfo GetForSimpleImg( string imgSid ) {
			int imgID = VarIdUtils.DecodeInt(imgSid) ;
			ImgInfo ii = GetInternal( imgID, ImgSizeInfo.simpleImgSizeName ) ;
			
			if( ii != null ) {
				Variable v = Variable.GetById(ii.varID, NotFoundMode.ReturnNull) ;
				if( v == null ) {
					ii = null ;
				}
			}
			return ii ;
		}

		internal static ImgInfo GetCore( int imgID ) {
			return GetCoreInternal(imgID) ;
		}


		/// <summary>
		/// Vrati idImg.
		/// </summary>
		internal static int GetImgId( Language lang, IField f ) {
			// Throws CmsArgumentException for any field whose type is not an IImgType; otherwise
			// the field's value in the given language is converted with Conv.ToInt.
			if( !(f.Type is IImgType ) ) {
				throw new CmsArgumentException("Predane pole musi byt typu Img.") ;
			}
			int idImg = Conv.ToInt(f.Value(lang)) ;
			return idImg ;
		}

		internal static void ImgExportCoder21( XmlTextWriter w, CmsFieldType fType, string value ) {
			ImgExportCoder2x(w, fType, value, false) ;
		}

		internal static void ImgExportCoder22( XmlTextWriter w, CmsFieldType fType, string value ) {
			ImgExportCoder2x(w, fType, value, true) ;
		}

		/// <summary>
		/// ver22 selects the 2.2 attribute names originalName and securePath; otherwise clientName
		/// and namedPath are written. A field type that is not an IImgType writes nothing.
		/// </summary>
		private static void ImgExportCoder2x( XmlTextWriter w, CmsFieldType fType, string value, bool ver22 ) {
			int idImg = value.ToInt(-1) ;
			if( !(fType is IImgType) ) return ;
			IImgType cfImg = (IImgType) fType ;
			System.Collections.Generic.List<ImgInfo> iiSizes = new System.Collections.Generic.List<ImgInfo>();

			// Informace o obrazku a jeho velikostech
			ImgInfo[] vsiSizes = ImgInfo.GetAllSizesInternal( idImg ) ;
			foreach( ImgInfo ii in vsiSizes ) {
				// Exportuje se pouze velikosti, ktere jsou definovany ve schema
				if( cfImg.IsSizeExists(ii.sizeName) ) {
					iiSizes.Add(ii) ;
				}
			}
			// Neni co exportovat ...
			if( iiSizes.Count == 0 ) return ;
			// Image-level attributes come from the first exported size, because all sizes share
			// the same Img element; an empty name, alt or link is left out.
			ImgInfo iInfo = iiSizes[0] ;

			w.WriteStartElement("Img") ;
			if( iInfo.dbOriginalName != "" ) {
				string origAttrName = ver22 ? "originalName" : "clientName" ;
				w.WriteAttributeString(origAttrName, iInfo.dbOriginalName) ;
			}
			if( iInfo.alt != "" ) {
				w.WriteAttributeString("alt",  iInfo.alt );
			}
			if( iInfo.linkUrl != "" ) {
				w.WriteAttributeString("linkUrl",  iInfo.linkUrl );
			}
			w.WriteAttributeString("id",  VarIdUtils.CodeInt(iInfo.imgID) );
			foreach( ImgInfo ii in iiSizes ) {
				w.WriteStartElement("Size") ;
				w.WriteAttributeString("name",  ii.sizeName );
				if( ii.isOnSecurePath ) {
					string securePathAttrName = ver22 ? "securePath" : "namedPath" ;
					w.WriteAttributeString(securePathAttrName,  ii.pathInfo.securePathName );
				}
				// This attribute is written for every exported size, from PathInfo.exi21path,
				// whether or not the size lies on a secure path.
				w.WriteAttributeString("path",  ii.pathInfo.exi21path );
				w.WriteAttributeString("w",  ii.width.ToString() );
				w.WriteAttributeString("h",  ii.height.ToString() );
				w.WriteAttributeString("origRatio",  XmlUtils.XBool(ii.isOrigRatio) );
				// Reading fileSize here can read the file length from disk, and it writes -1 when
				// the file is missing.
				w.WriteAttributeString("fileSize",  ii.fileSize.ToString() );
				w.WriteEndElement();  // Size
			}
			w.WriteEndElement();  // Img
		}
	}
}
