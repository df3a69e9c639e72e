/*
 * Holds the string keys of the cache slots. Ca names application cache slots, Cx names per-request
 * slots, and ThreadSlot names thread slots. Each key is a mutable static field rather than a
 * constant, so code that assigns one would change every later lookup made through it.
 */
namespace Bet.JellyPot {
	// Názvy cachovacích slotů aplikace.
	internal class Ca {
		/// <summary>
		/// If two keys in the same store had the same text, they would read and overwrite one
		/// shared entry.
		/// </summary>
		internal static string IsUsers = "cmsIsUsers";
		internal static string User = "cmsUserInfo";
		internal static string GroupSet = "cmsGroupSet";
		internal static string DataCache = "cmsDataCache";
		internal static string RuntimeCache = "cmsRuntimeCache";
		internal static string SiteConfigCache = "cmsSiteConfigCache";
		internal static string XmlVarsFile = "cmsXmlVarsFile";
		internal static string XmlUsersFile = "cmsXmlUsersFile";
		internal static string UserPrefs = "cmsUserPrefs";
		internal static string ImgCacheItem = "cmsImgCacheItem";
		internal static string FileCacheItem = "cmsFileCacheItem";
		internal static string UploadInfo = "cmsUploadInfo";
		internal static string UploadJFileInfo = "cmsUploadJFileInfo";
		internal static string MimeTypes = "cmsMimeTypes";
		internal static string Robots = "cmsRobots";
		internal static string LoginTimeout = "cmsLoginTimeout";
		internal static string PageSlugs = "cmsPageSlugs";
	}

	// Názvy cachovacích slotů požadavku.
	internal class Cx {
		/// <summary>
		/// Most request keys use the Cms prefix, but ColByIds and MessageBoxContent are used
		/// exactly as written.
		/// </summary>
		internal static string DisableCxCaching = "CmsDisableCxCaching";
		internal static string RequestInfo = "CmsRequestInfo";
		internal static string TreeCollection = "CmsTreeCol";
		internal static string ColByIds = "ColByIds";
		internal static string Pagers = "CmsPagers";
		internal static string SecureControls = "CmsSecureControls";
		internal static string TextFile = "CmsTextFile";
		internal static string SearchItemCheck = "CmsSearchItemCheck";
		internal static string MastersRegions = "CmsMastersRegions";
		internal static string MastersContents = "CmsMastersContents";
		internal static string AjaxContents = "CmsAjaxContents";
		internal static string VirtualForms = "CmsVirtualForms";
		internal static string Title = "CmsTitleContent";
		internal static string SecureImgInfo = "CmsSecureImgInfo";
		internal static string SecureFileInfo = "CmsSecureFileInfo";
		internal static string SecureControlStatusI = "CmsSecureControlStatusI";
		internal static string SecureControlStatusF = "CmsSecureControlStatusF";
		internal static string SecureControlErrMsgs = "CmsSecureControlErrMsgs";
		internal static string SecureControlMsgs = "CmsSecureControlMsgs";
		internal static string SecureControlTestMode = "CmsSecureControlTestMode";
		internal static string DbTran = "CmsDbTran";
		internal static string MessageBoxContent = "MessageBoxContent";
	}

	internal class Co {}
	internal class ThreadSlot {
		/// <summary>
		/// RequestInfo here uses a namespace-qualified text, while DbTran has the same text as
		/// Cx.DbTran.
		/// </summary>
		internal static string RequestInfo = "Bet.JellyPot.RequestInfo";
		internal static string DbTran = "CmsDbTran";
	}
}
