/*
 * Decides whether the current user may edit a file field, and reads that field's definition from
 * site configuration. The constructor resolves a type name from the type path and clears it when
 * the user lacks edit rights on the definition. A null typeName therefore means no access, and the
 * members check it first. An empty typeName marks a field defined globally under /Vars rather than
 * on a type. The static CalculateGetRights answers the same question for an existing file record
 * without building an instance.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.Security;
using System.Xml;
using System.IO;

using GalviRen;

namespace Bet.JellyPot.Admin {
[Serializable]
public class FileFieldRights {

	public string	typePath	{ get; protected set; }
	public string	typeName	{ get; protected set; }
	public string	fieldName	{ get; protected set; }

	public bool		canEdit		{ get { return typeName!=null; } }
	public bool		canEditAlt	{ get {
					if(typeName==null) return false;
					XmlElement definition=GetDefinitionElement();
					return Conv.ToBool(XmlUtils.Attribute(definition, "useAlt"));
		} }


	public string	fieldNameForDb {
		get {
			// A single File field keeps its own name, and collection or gallery files are stored
			// as "item". Example: field "doc" defined as File on a type gives "doc", as
			// FileCollection gives "item", and any /Vars field gives "item".
			string result="item";
			if(typeName!=null && typeName!="") {
				XmlElement definition=GetDefinitionElement();
				if(definition.Name=="File") {
					result=fieldName;
				}
			}
			return result;
		}
	}

	#region Constructors

	public FileFieldRights(string typePath, string fieldName) {
		this.typePath =typePath;
		this.fieldName=fieldName;

		if(typePath=="") {
			typeName="";
		} else {
			typeName=CmsVarType.ParseTypePath(this.typePath, CmsVarType.ParseOptions.IncludeEditRights);
		}

		if(typeName!=null) {
			XmlElement definition=GetDefinitionElement();
			bool canEdit=Glob.User.HaveEditRights(definition);
			if(!canEdit) typeName=null;
		}

	}

	#endregion

	protected XmlElement GetDefinitionElement() {
		XmlElement fDef=null;

		if(typeName!=null) {

			// Global fields are searched as collections first, then galleries, matched by name
			// anywhere under /Vars.
			if(typeName=="") {

				if(fDef==null) fDef=(XmlElement)SiteConfig.Current.
										GetNode("/Vars//FileCollection[@name=\"{0}\"]"			,fieldName);
				if(fDef==null) fDef=(XmlElement)SiteConfig.Current.
										GetNode("/Vars//FileGallery[@name=\"{0}\"]"				,fieldName);

			} else {

				if(fDef==null) fDef=(XmlElement)SiteConfig.Current.
										GetNode("/Types/Type[@name=\"{0}\"]/File[@name=\"{1}\"]"			,typeName, fieldName);
				if(fDef==null) fDef=(XmlElement)SiteConfig.Current.
										GetNode("/Types/Type[@name=\"{0}\"]/FileCollection[@name=\"{1}\"]"	,typeName, fieldName);

			}
		}

		return fDef;
	}


	public bool VerifyForFile(FileInfo fileInfo) {

		bool result=false;

		if(fileInfo.varID>0) {

			Variable v=Variable.GetById(fileInfo.varID);
			// For a file tied to a variable, both the field name and the variable's type path must
			// agree with this instance, directly or through the joined collection path.
			result=
					 (this.fieldName==fileInfo.fieldName && this.typePath==v.typePath)			//we have copied image to the variable as in file
				 ||	("item"==fileInfo.fieldName && PathUtils.JoinVF(this.typePath, this.fieldName)==v.typePath);	//we have dropped image in the varpath

		} else {
			// A file not yet tied to a variable is allowed when user logins are off, and otherwise
			// only to its uploader.
			result= ! LoginUtils.IsUsers()
				 || fileInfo.userID==Glob.User.userID;
		}

		return result;
	}

	public PathInfo GetPathInfo() {
		XmlElement definition=GetDefinitionElement();

		return PathInfo.GetForFile(definition);

	}

	/// <summary>
	/// This replicates the possibilities in class ImgFieldRights
	/// </summary>
	public static bool CalculateGetRights(FileInfo fInfo) {

		bool result=false;

		if(fInfo.varID>0) {

			Variable v=Variable.GetById(fInfo.varID);

			string typeName=CmsVarType.ParseTypePath(v.typePath, CmsVarType.ParseOptions.IncludeEditRights);
			if(typeName==null) result=false;

			XmlElement fDef=(XmlElement)SiteConfig.Current.
									GetNode("/Types/Type[@name=\"{0}\"]/File[@name=\"{1}\"]"			,typeName, fInfo.fieldName);

			// Collection members are stored as "item", so the collection's name is taken from the
			// last segment of the variable path and searched on the type, then under /Vars.
			if(fDef==null && fInfo.fieldName=="item") {
				string vName=v.varPath[v.varPath.Count-1].fieldName;
				if(fDef==null) fDef=(XmlElement)SiteConfig.Current.
										GetNode("/Types/Type[@name=\"{0}\"]/FileCollection[@name=\"{1}\"]"	,typeName, vName);

				if(fDef==null) fDef=(XmlElement)SiteConfig.Current.
										GetNode("/Vars//FileCollection[@name=\"{0}\"]"						,vName);

				if(fDef==null) fDef=(XmlElement)SiteConfig.Current.
										GetNode("/Vars//FileGallery[@name=\"{0}\"]"							,vName);
			}


			// Access needs both a definition and edit rights on it; in every other case result
			// stays false.
			if(fDef!=null && Glob.User.HaveEditRights(fDef)) result=true;


		} else {
			result= ! LoginUtils.IsUsers()
				 || fInfo.userID==Glob.User.userID;
		}

		return result;
	}




} // FileFieldRights

} // namespace
