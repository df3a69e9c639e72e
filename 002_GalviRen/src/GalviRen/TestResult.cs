/*
 * Holds a test outcome as a pass flag and HTML text, both fixed once the constructor sets them.
 */
namespace GalviRen {
  /// <summary>Výsledek jednoduchého testu (SimpleTest.GetResult)
  /// </summary>
  public class TestResult {
    public bool ok { get; private set; }
    public string html { get; private set; }

    public TestResult(bool ok, string html) {
      this.ok = ok;
      this.html = html;
    }
  }
}
