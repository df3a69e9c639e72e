using System;

namespace GalviRen {
  /// <summary>Atribut nese popis výchozí hodnoty vlastnosti (pouze dokumentace)
  /// </summary>
  [AttributeUsage(AttributeTargets.Property)]
  public class DefaultAttribute: Attribute {

    /// <summary>
    /// The description is not stored; the attribute only marks source.
    /// </summary>
    public DefaultAttribute(string desc) {
    }

  } // class DefaultAttribute

} // namespace GalviRen
