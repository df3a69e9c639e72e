/*
 * Locates an uploaded image or file as a relative directory part plus a file name. The base is
 * either a named secure path or the upload folder for its media type. Constructors fill these
 * parts from XML attributes, from a secure path name plus relative path, or by copying; GetFor11
 * first reshapes older-style arguments. The properties combine the parts into local disk paths,
 * web paths and the stored path. CopyForUniqueFileName adds a numbered overflow subdirectory and a
 * file name not yet used there.
 */
namespace Bet.JellyPot
{
  using System;
  using System.IO;
  using System.Xml;
  using System.Text.RegularExpressions;
  using GalviRen;

  [Serializable]
  public class PathInfo
  {
    /// <summary>
    /// Number of files after which CalculateSubDir treats a directory as full and moves on to the
    /// next numbered subdirectory.
    /// </summary>
    private readonly int filesLimit = 1000;
    protected MediaType _mediaType;
    protected SecurePathInfo _securePathInfo;
    protected string _relativePart;
    protected string _fileName;

    internal static bool restrictNameToAscii
    {
      get { return true; }
    }

    public SecurePathInfo securePathInfo
    {
      get { return _securePathInfo; }
    }


    public string securePathName
    {
      get { return _securePathInfo == null ? null : _securePathInfo.name; }
    }

    public bool isOnSecurePath
    {
      get { return _securePathInfo != null; }
    }

    public bool isOnTrueSecurePath
    {
      get { return _securePathInfo != null && _securePathInfo.isTrueSecure; }
    }

    /// <summary>
    /// A secure path takes precedence over the media type. Null is returned when neither applies,
    /// and backslashes become forward slashes.
    /// </summary>
    public string fullDirLocalPath
    {
      get
      {
        string path = null;

        if (isOnSecurePath)
        {
          path = _securePathInfo.fullLocalPath + _relativePart;
        }
        else if (_mediaType == MediaType.Img)
        {
          path = Glob.UpImgsLocalPath + _relativePart;
        }
        else if (_mediaType == MediaType.File)
        {
          path = Glob.UpFilesLocalPath + _relativePart;
        }

        if (path != null)
        {
          path = path.Replace('\\', '/');
        }

        return path;
      }
    }

    public string fileName
    {
      get { return _fileName; }
    }

    public string fullLocalName
    {
      get { return fullDirLocalPath + "/" + _fileName;  }
    }

    [Obsolete("Use fullLocalName instead.")]
    public string fullLocalPath
    {
      get { return fullLocalName; }
    }

    public string fullName
    {
      get
      {
        // The true-secure check comes first, so such files get an empty web path even though they
        // are also on a secure path. Other secure paths are served under their mapTo prefix.
        if (isOnTrueSecurePath)
        {
          return "";
        }

        if (isOnSecurePath)
        {
          return Glob.AppPath + _securePathInfo.mapTo + _relativePart + "/" + _fileName;
        }

        if (_mediaType == MediaType.Img)
        {
          return Glob.AppPath + Glob.UpImgsPath + _relativePart + "/" + _fileName;
        }

        if (_mediaType == MediaType.File)
        {
          return Glob.AppPath + Glob.UpFilesPath + _relativePart + "/" + _fileName;
        }

        return "";
      }
    }

    [Obsolete("Use fullName instead.")]
    public string rootPath
    {
      get { return fullName; }
    }

    /// <summary>
    /// Holds no root, e.g. "/photos/a.png", so it stays valid if the upload or secure base moves.
    /// </summary>
    internal string dbPath
    {
      get { return _relativePart + "/" + _fileName; }
    }

    internal string exi21path
    {
      get
      {
        return _relativePart + "/" + _fileName;
      }
    }
    
    internal string exi11securePathName
    {
      get 
      {
        if (isOnSecurePath)
        {
          return securePathName + _relativePart;
        }
        return ""; 
      }
    }

    internal string exi11path
    {
      get 
      {
        if (isOnSecurePath)
        {
          return fullLocalName.Replace('\\', '/');
        }

        if (_mediaType == MediaType.Img)
        {
          return Glob.UpImgsPath + _relativePart + "/" + _fileName;
        }

        if (_mediaType == MediaType.File)
        {
          return Glob.UpFilesPath + _relativePart + "/" + _fileName;
        }

        return "";
      }
    }

    /// <summary>
    /// Only the directory part is read from XML here; _fileName is left unset by this constructor.
    /// </summary>
    protected PathInfo(XmlElement x, MediaType mediaType)
    {
      string xmlSecurePath = XmlUtils.Attribute(x, "securePath");
      if (xmlSecurePath == "")
      {
        _securePathInfo = null;
      }

      _mediaType = mediaType;

      if (xmlSecurePath != "")
      {
        // The first segment names the secure path and the rest form the relative part. "docs/a/b"
        // gives name "docs" and "/a/b", and "docs" alone gives "/" trimmed to "".
        string[] pathParts = xmlSecurePath.SplitAndTrim("/");
        _securePathInfo = SecurePathInfo.Get(pathParts[0]);
        _relativePart = "/" + string.Join("/", pathParts, 1, pathParts.Length - 1);
        _relativePart = _relativePart.TrimEnd(new char[] { '/' });
      }
      else
      {
        _securePathInfo = null;
        // Surrounding slashes are stripped and one leading slash is added, so "/x/y/" becomes
        // "/x/y" and an empty attribute stays "".
        string xp = XmlUtils.Attribute(x, "path").Trim(new char[] { '/' });
        _relativePart = xp != "" ? "/" + xp : "";
      }
    }

    public static PathInfo GetForImg(string securePathName, string relativePart)
    {
      return new PathInfo(securePathName, relativePart, MediaType.Img);
    }

    /// <summary>
    /// relativePart carries directory and file name together. "/a/b/x.png" yields file "x.png" and
    /// directory "/a/b", with Windows separators turned back into forward slashes.
    /// </summary>
    protected PathInfo(string securePathName, string relativePart, MediaType mediaType)
    {
      _mediaType = mediaType;

      _fileName = Path.GetFileName(relativePart);
      string rootlessDir = Path.GetDirectoryName(relativePart);
      _relativePart = rootlessDir.Replace('\\', '/').TrimEnd(new char[] { '/' });

      if (securePathName != null && securePathName != "")
      {
        _securePathInfo = SecurePathInfo.Get(securePathName);
      }
      else
      {
        _securePathInfo = null;
      }
    }

    protected PathInfo(PathInfo pInfo)
    {
      _mediaType = pInfo._mediaType;

      // The secure path is looked up again by name instead of reusing the source's instance.
      _securePathInfo = SecurePathInfo.Get(pInfo.securePathName);
      _relativePart = pInfo._relativePart;
      _fileName = pInfo._fileName;
    }

    internal static PathInfo GetForImg(XmlElement x)
    {
      return new PathInfo(x, MediaType.Img);
    }

    internal static PathInfo GetForFile(XmlElement x)
    {
      return new PathInfo(x, MediaType.File);
    }

    public static PathInfo GetForFile(string securePathName, string relativePart)
    {
      return new PathInfo(securePathName, relativePart, MediaType.File);
    }

    internal static PathInfo GetForImg11(string securePathName, string relativePart)
    {
      return GetFor11(securePathName, relativePart, MediaType.Img);
    }

    internal static PathInfo GetForFile11(string securePathName, string relativePart)
    {
      return GetFor11(securePathName, relativePart, MediaType.File);
    }

    /// <summary>
    /// With a secure path name, any segments after its first become the directory and only the file
    /// name of relativePart is kept. "docs/a" with "x/y.pdf" gives "docs" and "/a/y.pdf". Without
    /// one, the media's upload prefix is stripped case-insensitively.
    /// </summary>
    protected static PathInfo GetFor11(string securePathName, string relativePart, MediaType media)
    {
      string spn;
      string rel;

      if (securePathName != null && securePathName.Trim() != "")
      {
        string[] pathParts = securePathName.SplitAndTrim("/");
        spn = pathParts[0];
        string fn = Path.GetFileName(relativePart);
        rel = "/" + string.Join("/", pathParts, 1, pathParts.Length - 1);
        rel = rel.TrimEnd(new char[] { '/' }) + "/" + fn;
      }
      else if (media == MediaType.Img)
      {
        spn = null;
        rel = relativePart.RemovePrefix(Glob.UpImgsPath, Case.Insenzitive);
      }
      else if (media == MediaType.File)
      {
        spn = null;
        rel = relativePart.RemovePrefix(Glob.UpFilesPath, Case.Insenzitive);
      }
      else
      {
        spn = null;
        rel = null;
      }

      return new PathInfo(spn, rel, media);
    }

    /// <summary>
    /// Create copy of PathInfo object for unique filename. This PathInfo is not changed.
    /// </summary>
    public PathInfo CopyForUniqueFileName(string fileName)
    {
      // The subdirectory is computed from this object's directory. The unique name is then
      // computed in the copy's directory, which includes that subdirectory, so the two steps must
      // stay in this order.
      PathInfo c = new PathInfo(this);

      string sub = CalculateSubDir();
      c._relativePart = _relativePart + sub;

      fileName = Path.GetFileName(fileName);

      fileName = FileUtils.UniqueFileName(c.fullDirLocalPath, fileName, 0, 4); // jen vypocita, nic nevytvari

      c._fileName = fileName;

      return c;
    }

    /// <summary>
    /// Only names of exactly three digits count as overflow subdirectories.
    /// </summary>
    private static Regex reDirectoryName = new Regex(@"^\d{3}$", RegexOptions.Compiled);

    private string CalculateSubDir()
    {
      string sub = "";

      DirectoryInfo di = new DirectoryInfo(fullDirLocalPath);

      if (!di.Exists)
      {
        return sub;
      }

      DirectoryInfo[] subDirs = di.GetDirectories();

      int count = 0;

      // Tracks the highest numbered subdirectory and steps past it when it is full. With "001"
      // full and "002" holding 10 files, the result is 2 whichever order they are listed in. A
      // full "002" would give 3.
      foreach (DirectoryInfo d in subDirs)
      {
        if (reDirectoryName.IsMatch(d.Name))
        {
          int x = Conv.ToInt(d.Name);
          if (x >= count)
          {
            count = x;
            if (d.GetFiles().Length >= this.filesLimit)
            {
              count++;
            }
          }
        }
      }

      // No numbered subdirectory and a non-full base directory mean files stay in the base. A full
      // base with no subdirectories yields 0, clamped up to "/001".
      if (count == 0 && di.GetFiles().Length < this.filesLimit)
      {
        sub = "";
      }
      else
      {
        // Clamping keeps the name at three digits, so a full "999" still yields "/999".
        count = count.MoveToInterval(1, 999);
        sub = string.Format(@"/{0:D3}", count);
      }

      return sub;
    }

    /// <summary>
    /// Same name computation as in CopyForUniqueFileName, but in the current directory and without
    /// choosing a subdirectory.
    /// </summary>
    protected string GetUniqueFileName(string fileName)
    {
      fileName = Path.GetFileName(fileName);

      fileName = FileUtils.UniqueFileName(fullDirLocalPath, fileName, 0, 4); // jen vypocita, nic nevytvari

      return fileName;
    }

    protected enum MediaType { Img, File };

  }
}
