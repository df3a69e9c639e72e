using System;
using System.Web;
using System.Web.UI;

using GalviRen;
using Bet.AppBase.UI;

using Bet.JellyPot.UploadFileJQ;
using Bet.JellyPot.UI;


namespace Bet.JellyPot.Frontend
{
	public class FileJQLoadAjax : Page
	{
		protected override void OnLoad(EventArgs e)
		{
			PageUtils.Expires();

			string action = Page.Request["action"];
			if (Strings.Compare(action, "startUpload", Case.Insenzitive))
				BeginUpload();
			else if (Strings.Compare(action, "sizeQuery", Case.Insenzitive))
				UploadUtils.FileSizeQuery();
			else
				UploadUtils.UploadFile();
		}


		/// <summary>
		/// try to determine whether the upload should be accepted
		/// depends on client javascript for some chacks (file size, file types) and server constants
		/// </summary>
		/// <remarks>there is no special protection against returning delayed JS over ajax</remarks>
		protected void BeginUpload()
		{
			string fName = Page.Request["fileName"];
			string inputName = Page.Request["inputName"];
			long fLength = Conv.ToLong(Page.Request["fileSize"]);
			bool feasible = true;


			long fileSizeLimit = Conv.ToLong(Page.Request["maxSize"]);
			string fileTypes = Page.Request["fileTypes"];
			
			feasible = feasible && (fileSizeLimit == 0 || fLength <= fileSizeLimit);

			FileUtils.FileTypeList extList = FileUtils.ParseFileTypes(fileTypes);
			feasible = feasible && extList.IsFileMatches(fName);


			UploadUtils.StartUpload(feasible, fName, fLength, inputName);
		}
	}

}
