/*
 * Image counterpart of the file field rights check. It resolves a type name from a type path and
 * drops it to null when the user cannot edit the field definition. The edit, alt-text and
 * clickable answers then come from that definition's attributes. Definitions are looked up only on
 * types, in the order SimpleImg, Img, ImgCollection, and an empty or null type name finds none.
 * GetPathInfo serves SimpleImg fields and GetSizes serves Img and ImgCollection fields, and each
 * throws for the other kinds. The static CalculateGetRights checks rights for an existing image
 * record.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.Security;
using System.Xml;

using GalviRen;

namespace Bet.JellyPot.Admin {
[Serializable]
public class ImgFieldRights {

	public string	typePath	{ get; protected set; }
	public string	typeName	{ get; protected set; }
	public string	fieldName	{ get; protected set; }

	public bool		canEdit		{ get { return typeName!=null; } }
	public bool		canEditAlt	{ get {
					if(typeName==null) return false;
					XmlElement definition=GetDefinitionElement();
					return Conv.ToBool(XmlUtils.Attribute(definition, "useAlt"));
		} }

	/// <summary>
	/// Read from the definition's clickable attribute, and false whenever the constructor refused
	/// access.
	/// </summary>
	public bool		isClickable	{ get {
					if(typeName==null) return false;
					XmlElement definition=GetDefinitionElement();
					return Conv.ToBool(XmlUtils.Attribute(definition, "clickable"));
		} }


	public string	fieldNameForDb {
		get {
			string result="item";
			if(typeName!=null && typeName!="") {
				XmlElement definition=GetDefinitionElement();
				// Single-image fields keep their own name in the database, and ImgCollection
				// members are stored as "item".
				if(definition.Name=="Img" || definition.Name=="SimpleImg") {
					result=fieldName;
				}
			}
			return result;
		}
	}

	#region Constructors

	public ImgFieldRights(string typePath, string fieldName) {
		this.typePath =typePath;
		this.fieldName=fieldName;

		typeName=CmsVarType.ParseTypePath(this.typePath, CmsVarType.ParseOptions.IncludeEditRights);

		if(typeName!=null) {
			XmlElement definition=GetDefinitionElement();
			bool canEdit=Glob.User.HaveEditRights(definition);
			if(!canEdit) typeName=null;
		}

	}

	#endregion

	protected XmlElement GetDefinitionElement() {
		XmlElement iDef=null;

		if(typeName!=null && typeName!="") {

				if(iDef==null) iDef=(XmlElement)SiteConfig.Current.
										GetNode("/Types/Type[@name=\"{0}\"]/SimpleImg[@name=\"{1}\"]"		,typeName, fieldName);
				if(iDef==null) iDef=(XmlElement)SiteConfig.Current.
										GetNode("/Types/Type[@name=\"{0}\"]/Img[@name=\"{1}\"]"				,typeName, fieldName);
				if(iDef==null) iDef=(XmlElement)SiteConfig.Current.
										GetNode("/Types/Type[@name=\"{0}\"]/ImgCollection[@name=\"{1}\"]"	,typeName, fieldName);
		}

		return iDef;
	}


	public bool VerifyForImg(ImgInfo imgInfo) {

		bool result=false;

		if(imgInfo.varID>0) {
			Variable v=Variable.GetById(imgInfo.varID, NotFoundMode.ReturnNull);
			// Here the variable lookup returns null instead of failing, and a missing variable
			// denies access.
			if(v==null) return false;

			result=
					 (this.fieldName==imgInfo.fieldName && this.typePath==v.typePath)			//we have copied image to the variable as in file
				 ||	("item"==imgInfo.fieldName && PathUtils.JoinVF(this.typePath, this.fieldName)==v.typePath);	//we have dropped image in the varpath

		} else {
			// An image not yet tied to a variable is allowed when user logins are off, and
			// otherwise only to its uploader.
			result= ! LoginUtils.IsUsers()
				 || imgInfo.userID==Glob.User.userID;
		}

		return result;
	}

	public PathInfo GetPathInfo() {
		XmlElement definition=GetDefinitionElement();
		if(definition.Name!="SimpleImg") throw new WrongImplementationException("Ex 141");

		return PathInfo.GetForImg(definition);

	}

	public ImgSizeInfo[] GetSizes() {
		XmlElement definition=GetDefinitionElement();
		if(definition.Name!="Img" && definition.Name!="ImgCollection") throw new WrongImplementationException("Ex 150");

		return ImgSizeInfo.ReadSizes(definition);
	}

	/// <summary>
	/// This replicates the possibilities in class ImgFieldRights
	/// </summary>
	public static bool CalculateGetRights(ImgInfo imgInfo) {

		bool result=false;

		if(imgInfo.varID>0) {

			Variable v=Variable.GetById(imgInfo.varID);

			string typeName=CmsVarType.ParseTypePath(v.typePath, CmsVarType.ParseOptions.IncludeEditRights);
			if(typeName==null) result=false;

			XmlElement iDef =null;
				// Unlike the instance lookup, this tries Img before SimpleImg.
				if(iDef==null) iDef=(XmlElement)SiteConfig.Current.
										GetNode("/Types/Type[@name=\"{0}\"]/Img[@name=\"{1}\"]"				,typeName, imgInfo.fieldName);
				if(iDef==null) iDef=(XmlElement)SiteConfig.Current.
										GetNode("/Types/Type[@name=\"{0}\"]/SimpleImg[@name=\"{1}\"]"		,typeName, imgInfo.fieldName);

			// For a collection member, the collection name is the last segment of the variable's
			// path.
			if(iDef==null && imgInfo.fieldName=="item") {
				string vName=v.varPath[v.varPath.Count-1].fieldName;
				if(iDef==null) iDef=(XmlElement)SiteConfig.Current.
										GetNode("/Types/Type[@name=\"{0}\"]/ImgCollection[@name=\"{1}\"]"	,typeName, vName);
			}


			// Access requires a definition found by one of these lookups and edit rights on it.
			if(iDef!=null && Glob.User.HaveEditRights(iDef)) result=true;


		} else {
			result= ! LoginUtils.IsUsers()
				 || imgInfo.userID==Glob.User.userID;
		}

		return result;
	}




} // ImgFieldRights

} // namespace
