/*
 * Ajax endpoint for admin image uploads. Each request must have admin enabled and editor rights,
 * and then the action parameter, matched case-insensitively, picks a step. startUpload checks
 * field rights and opens an upload, finishUpload saves the uploaded temporary file as an image,
 * and altEdit changes an existing image's alt text. sizeQuery and every other action go to
 * UploadUtils.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Linq;
using System.Web.Security;


using GalviRen;
using Bet.AppBase.UI;
using Bet.JellyPot.Upload;

namespace Bet.JellyPot.Admin {
public class ImgLoadAjax : Page {

	protected override void OnLoad(EventArgs e) {

		PageUtils.Expires();

		if(!Glob.IsAdminEnabled) UploadUtils.Deny();
		if(!Glob.User.rights.isEditor) UploadUtils.Deny();

		string action=Page.Request["action"];
		if(Strings.Compare(action, "startUpload"	, Case.Insenzitive)	) { BeginUpload()																; return; }
		if(Strings.Compare(action, "sizeQuery"		, Case.Insenzitive)	) { UploadUtils.FileSizeQuery()													; return; }
		if(Strings.Compare(action, "finishUpload"	, Case.Insenzitive)	) { FinishUpload()																; return; }
		if(Strings.Compare(action, "altEdit"		, Case.Insenzitive)	) { AltEdit()																	; return; }
																			  // A missing or unknown action ends up in
																			  // UploadUtils.UploadFile.
																			  UploadUtils.UploadFile()												;

	}






	protected void BeginUpload() {
		string typePath		= Page.Request["typePath"];
		string fieldName	= Page.Request["fieldName"];

		ImgFieldRights ifRights=new ImgFieldRights(typePath, fieldName);

		if(!ifRights.canEdit) UploadUtils.Deny();

		UploadUtils.StartUpload(typePath, fieldName);

	}

	protected void FinishUpload() {
		ErrCol  errCol	= new ErrCol();

		int     imgID	= 0;
		bool    ok		= true;

		int     uploadID= Conv.ToInt(			Page.Request["uploadID"]	);
		string  alt		= 						Page.Request["alt"]			;



		// The upload set is found in the cache by the uploadID the client sends, and an unknown or
		// expired id becomes an error message rather than an exception.
		UploadSetInfo    usInfo=UploadSetInfo.GetFromCache(uploadID);

		if(usInfo==null) {
			errCol.Add("Object not found - Ex 95"); ok=false;
		}

		if(ok) {

			ImgFieldRights ifRights=new ImgFieldRights(usInfo.typePath, usInfo.fieldName);
			if(!ifRights.canEdit) UploadUtils.Deny();

			int[] keys=usInfo.GetKeys();

			// Only a set holding one file under key 0 is supported, and any other set throws.
			if(keys.Length==1 && keys[0]==0) { 
				int key = 0;
				string tempPath	= UploadUtils.LocalTempFilePath(usInfo.uploadID,key);
				imgID= ImgDiscUtils.SaveImg(ifRights, tempPath, usInfo[key].originalName, alt, ref errCol);
			} else {
				throw new WrongImplementationException("Ex 109");
			}

			usInfo.Delete();

		}

		// SaveImg must either return an id or report an error, and getting neither throws.
		if(errCol.Count==0 && imgID==0) throw new WrongImplementationException("Ex 118");

		// Errors are sent back as JSON with status 409 and the messages joined by <br />; success
		// returns the bare image id.
		if(errCol.Count>0) {
			Json json=new Json();
			json["errMsg"]=Strings.Join("<br />", errCol.errMsgs);
			Page.Response.StatusCode=409;
			Page.Response.Write(json.ToString());
		} else {
			Page.Response.Write(imgID.ToString());
		}
		RedirectUtils.End();
	}

	protected void AltEdit() {

		string  typePath= Page.Request["typePath"];
		string  fieldName= Page.Request["fieldName"];
		int imgId		= Conv.ToInt(	Page.Request["imgId"]	);

		ImgFieldRights	ifRights=new ImgFieldRights(typePath, fieldName);
		if(!ifRights.canEdit   ) UploadUtils.Deny();
		if(!ifRights.canEditAlt) UploadUtils.Deny();

		ImgInfo imgInfo=ImgInfo.GetCore(imgId);

		if(imgInfo==null) RedirectUtils.End();

		// Confirms that the image belongs to this field before its alt text is changed.
		bool vr=ifRights.VerifyForImg(imgInfo);
		if(!vr) UploadUtils.Deny();

		string  alt= Page.Request["alt"];
		ImgDbUtils.Edit(imgInfo.imgID, alt, "");

		RedirectUtils.End();
	}







}

}
