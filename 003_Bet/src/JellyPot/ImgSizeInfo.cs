/*
 * Reads image size definitions from the Size child elements of a field's element in the site
 * configuration. It turns each one into an ImgSizeInfo holding the size name, path info, resize
 * definition, ratio, resolution, quality and always-resize flag. ReadSizes(typeName, fieldName)
 * finds the field through SiteConfig.Current and hands the element to ReadSizes(XmlElement), which
 * builds one ImgSizeInfo per Size child in document order. The nested ImgSizesLiteInfo walks the
 * same children but keeps only the names and secure-path flags, looked up by lower-cased name.
 */
namespace Bet.JellyPot {
	using System;
	using System.Collections.Generic ;
	using System.Xml;
	using Bet.JellyPot.ImgResizing ;
	using GalviRen ;
	using Bet.WebUtils ;


	public class ImgSizeInfo {
		public const string simpleImgSizeName = "default" ;

		/// <summary>
		/// Nazev nebo rozmery, ve kterych se vraci velikost.
		/// </summary>
		public string sizeName { get ; protected set ; }

		public ResizeDefinition resizeDef { get ; protected set ; }

		/// <summary>
		/// Starts from the library defaults and overrides only the ratio and resolution, so the
		/// quality and allwaysResize values read from configuration are not carried into the
		/// result.
		/// </summary>
		public ResizeParams GetResizeParams() {
			ResizeParams p = ResizeParams.GetDefault() ;
			p.resizeRatio = resizeRatio ;
			p.resolution = resolution ;
			return p ;
		}


		/// <summary>
		/// Pro jakou velikost v cilove ose je obrazek zmensovan ?
		/// </summary>
		public double resizeRatio { get ; protected set ; }

		/// <summary>
		/// Pozadovana resolution.
		/// </summary>
		public float resolution { get ; protected set ; }

		/// <summary>
		/// Kvalita zmensovani.
		/// </summary>
		public int quality { get ; protected set ; }


		public bool allwaysResize { get ; protected set ; }


		public PathInfo pathInfo { get ; protected set ; }


		/// <summary>
		/// The element must be named Size, otherwise CmsArgumentException is thrown; missing
		/// resolution and quality attributes fall back to the ImgUtils defaults.
		/// </summary>
		protected ImgSizeInfo( XmlElement xEl ) {
			if( xEl.Name != "Size" ) {
				throw new CmsArgumentException() ;
			}
			sizeName = GetSizeName(xEl) ;

			pathInfo = PathInfo.GetForImg(xEl) ;

			resizeDef = new ResizeDefinition(xEl) ;

			resizeRatio = ImgUtils.ReadResizeValue( XmlUtils.Attribute(xEl, "resizeTo") ) ;

			resolution = (float)Conv.ToDec(xEl, "resolution", ImgUtils.defaultResolution) ;
			quality = XmlUtils.Attribute(xEl, "quality").ToInt(ImgUtils.defaultQuality) ;
			allwaysResize = XmlUtils.Attribute(xEl, "allwaysResize").ToBool() ;
		}

		/// <summary>
		/// A Size element without a name attribute makes the indexer return null, so reading Value
		/// then throws.
		/// </summary>
		protected static string GetSizeName( XmlElement x ) {
			return x.Attributes["name"].Value ;
		}



		/// <summary>
		/// Keeps document order and duplicate names, skipping text, comments and elements other
		/// than Size.
		/// </summary>
		internal static string[] ReadSizeNames( XmlElement xEl ) {
			List<string> sizes = new List<string>() ;

			foreach( XmlNode xN in xEl.ChildNodes ) {
				if( xN.NodeType == XmlNodeType.Element && xN.Name == "Size" ) {
					string sName = GetSizeName((XmlElement)xN) ;
					sizes.Add(sName) ;
				}
			}

			return sizes.ToArray() ;
		}


		internal static ImgSizeInfo[] ReadSizes( string typeName, string fieldName ) {
			// The Img element is tried first and the ImgCollection element only when no Img
			// matches; the field is expected to exist as one of them.
			XmlElement xEl = (XmlElement)SiteConfig.Current.GetNode("/Types/Type[@name=\"{0}\"]/Img[@name=\"{1}\"]", typeName, fieldName) ;
			if( xEl == null ) {
				xEl = (XmlElement)SiteConfig.Current.GetNode("/Types/Type[@name=\"{0}\"]/ImgCollection[@name=\"{1}\"]", typeName, fieldName) ;
			}
			return ReadSizes(xEl) ;
		}


		internal static ImgSizeInfo[] ReadSizes( XmlElement x ) {
			List<ImgSizeInfo> ii = new List<ImgSizeInfo>() ;
			foreach( XmlNode xNode in x.ChildNodes ){
				if( xNode.NodeType == XmlNodeType.Element && xNode.Name == "Size" ) {
					ImgSizeInfo i = new ImgSizeInfo((XmlElement) xNode) ;
					ii.Add(i) ;
				}
			}
			return ii.ToArray() ;
		}


		/// <summary>
		/// Serializovatelna, nejvice udajova verze ImgSizesInfo - obsahuje pouze vlastnosti sizeNames, isOnSecurePath,
		/// isSizeDefined a isOnSecurePath a nese se tedy za ni minimum informaci.
		/// </summary>
		[Serializable] public class ImgSizesLiteInfo {
			protected List<string> _sizeNames ;
			protected List<bool> _isOnSecurePath ;

			/// <summary>
			/// Maps a lower-cased size name to its position in the two parallel lists, which are
			/// always appended together.
			/// </summary>
			protected Dictionary<string, int> _index ;


			public string declaringType { get ; protected set ; }

			public string declaringField { get ; protected set ; }


			public string[] sizeNames {
				get {
					return _sizeNames.ToArray() ;
				}
			}

			public bool isSizeDefined(string sizeName) {
				return _index.ContainsKey(sizeName.ToLower()) ;
			}


			public bool isOnSecurePath(string sizeName) {
				// An undefined name throws KeyNotFoundException from the dictionary, so callers
				// should check isSizeDefined first.
				return _isOnSecurePath[_index[sizeName.ToLower()]] ;
			}


			protected ImgSizesLiteInfo(CmsVarType t, XmlElement xEl) {
				// A null type yields an empty declaringType rather than null.
				declaringType = t == null ? "" : t.name ;
				declaringField = xEl.Attributes["name"].Value ;

				_sizeNames = new List<string>() ;
				_isOnSecurePath = new List<bool>() ;
				_index = new Dictionary<string,int>() ;
				
				foreach( XmlNode xN in xEl.ChildNodes ) {
					if( xN.NodeType == XmlNodeType.Element && xN.Name == "Size" ) {
						string sName = GetSizeName((XmlElement)xN) ;
						bool sIsOnSecurePath = SecurePathInfo.CalcIsOnNamesPath((XmlElement) xN) ;
						_sizeNames.Add(sName) ;
						_isOnSecurePath.Add( sIsOnSecurePath ) ;
						// Names differing only in case share a key, so for Thumb then thumb the
						// key thumb maps to 1, while sizeNames still lists both.
						_index[sName.ToLower()] = _sizeNames.Count -1 ;
					}
				}
			}


			internal static ImgSizesLiteInfo ReadSizes( CmsVarType t, XmlElement xEl ) {
				ImgSizesLiteInfo s = new ImgSizesLiteInfo(t, xEl) ;
				return s ;
			}
		}

	}
}
