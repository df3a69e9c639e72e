/*
 * Resolves the icon for a file extension within an icon set. It tries "<ext>.png", then
 * "<ext>.gif", then "default.png" under the set's path. When none exists, it uses "default.gif"
 * without checking for it. For example, ext "pdf" with set path "/icons" first tries
 * "/icons/pdf.png". Existence is tested on the physical path mapped through the current request,
 * and the returned path is prefixed with Glob.AppPath.
 */
using System.Web;
using System.IO;

namespace Bet.JellyPot {
  public class FileIconInfo {
    public string path { get; protected set; }
    public int width { get; protected set; }
    public int height { get; protected set; }
    public string alt { get; protected set; }

    protected FileIconInfo(FileIconSet fs, string iconPath) {
      path = Glob.AppPath + iconPath;
      width = fs.width;
      height = fs.height;
      alt = "";
    }

    public static FileIconInfo Get(string ext, FileIconSet fs) {

      string iconPath = fs.path + "/" + ext + ".png";
      if (IsFileIconExists(Glob.AppPath + iconPath)) {
        return new FileIconInfo(fs, iconPath);
      }
      iconPath = fs.path + "/" + ext + ".gif";
      if (IsFileIconExists(Glob.AppPath + iconPath)) {
        return new FileIconInfo(fs, iconPath);
      }

      iconPath = fs.path + "/default.png";
      if (IsFileIconExists(Glob.AppPath + iconPath)) {
        return new FileIconInfo(fs, iconPath);
      }
      iconPath = fs.path + "/default.gif";
      return new FileIconInfo(fs, iconPath);
    }

    protected static bool IsFileIconExists(string file) {
      string url = HttpContext.Current.Server.MapPath(file);
      return File.Exists(url);
    }


  }
}
