using System;

namespace GalviRen {
  /// <summary>Atributem nese datazmen, která může pomoci najít test aktuální implementace
  /// </summary>
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Enum | AttributeTargets.Constructor |
                  AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field)]
  public class HasTestAttribute: Attribute {

    public HasTestAttribute() {
    }
    /// <summary>
    /// Arguments are not stored in fields; they can be read only from the attribute's metadata.
    /// </summary>
    public HasTestAttribute(string testName) {
    }
    public HasTestAttribute(string testName, string poznamky) {
    }
    
  } // class HasTestAttribute

} // namespace GalviRen
