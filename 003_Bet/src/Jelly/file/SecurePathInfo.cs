/*
 * Holds one configured secure path as read from a SecurePath XML element: its name, raw path,
 * download page and mapTo prefix. Get and GetAllSecurePaths read through RuntimeCacheObject.
 * GetAllSecurePathsForCache builds a fresh array from the /SecurePaths/SecurePath nodes of the
 * runtime config.
 */
namespace Bet.JellyPot
{
  using System;
  using System.Collections.Generic;
  using System.Xml;
  using GalviRen;

  [Serializable]
  public class SecurePathInfo
  {
    public string name { get; protected set; }

    internal string rawPath { get; private set; }

    public string downloadPage { get; protected set; }

    public string mapTo { get; protected set; }

    /// <summary>
    /// Resolved on each read, so a relative or slash-leading configured path is taken relative to
    /// the application root.
    /// </summary>
    public string fullLocalPath
    {
      get
      {
        return IoPathUtils.CalcFullLocalPath(rawPath);
      }
    }

    public bool isDefault
    {
      get
      {
        return downloadPage.Compare("default", Case.Insenzitive);
      }
    }

    /// <summary>
    /// Any non-empty downloadPage, "default" included, makes the path true secure, which removes
    /// its web path in PathInfo.fullName.
    /// </summary>
    public bool isTrueSecure
    {
      get
      {
        return downloadPage != "";
      }
    }

    public SecurePathInfo(XmlElement el)
    {
      name = XmlUtils.Attribute(el, "name");
      rawPath = XmlUtils.Attribute(el, "path");
      downloadPage = XmlUtils.Attribute(el, "downloadPage");
      mapTo = XmlUtils.Attribute(el, "mapTo");
    }

    public static SecurePathInfo Get(string securePathName)
    {
      return RuntimeCacheObject.GetSecurePath(securePathName);
    }

    /// <summary>
    /// Tests only for the attribute's presence, so securePath="" still counts.
    /// </summary>
    internal static bool CalcIsOnNamesPath(XmlElement el)
    {
      return el.HasAttribute("securePath");
    }

    public static SecurePathInfo[] GetAllSecurePaths()
    {
      return RuntimeCacheObject.GetSecurePaths();
    }

    internal static SecurePathInfo[] GetAllSecurePathsForCache()
    {
      List<SecurePathInfo> l = new List<SecurePathInfo>();
      foreach (XmlElement xSecPath in RuntimeConfig.Current.GetNodes("/SecurePaths/SecurePath"))
      {
        l.Add(new SecurePathInfo(xSecPath));
      }

      return l.ToArray();
    }
  }
}
