/*
 * Maps paths onto the local application root from Glob.LocalAppPath and tests whether a path
 * resolves inside it. Both public methods go through the private two-argument CalcFullLocalPath.
 */
namespace Bet.JellyPot
{
  using System.IO;
  using GalviRen;

  public static class IoPathUtils
  {
    /// <summary>
    /// Calculate if path lies inside the application root.
    /// </summary>
    public static bool IsInRoot(string path)
    {
      string ap = CalcFullLocalPath(path);
      string rp = CalcFullLocalPath("/");

      return ap.StartsWith_ext(rp, Case.Insenzitive);
    }

    /// <summary>
    /// Calculate full application path with local slashes.
    /// </summary>
    public static string CalcFullLocalPath(string p)
    {
      return CalcFullLocalPath(Glob.LocalAppPath, p);
    }

    [GalviRen.HasTestAttribute("T_FullLocPath")]
    private static string CalcFullLocalPath(string rootPath, string p)
    {
      if (p == "")
      {
        return "";
      }

      // A path with no root is joined to the root. A path with a one-character root is appended to
      // it, so "/img/a.png" under C:\site becomes C:\site\img\a.png. Trailing separators are then
      // trimmed.
      if (Path.GetPathRoot(p).Length == 0)
      {
        p = Path.Combine(rootPath, p);
        p = Path.GetFullPath(p);
      }
      else if (Path.GetPathRoot(p).Length == 1)
      {
        p = rootPath + p;
        p = Path.GetFullPath(p);
      }

      p = p.Replace('/', Path.DirectorySeparatorChar).TrimEnd(new char[1] { Path.DirectorySeparatorChar });
      return p;
    }

  }
}
