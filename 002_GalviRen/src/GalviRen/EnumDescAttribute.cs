using System;

namespace GalviRen {
  /// <summary>Atribut nese popis hodnoty výčtu (pouze dokumentace)
  /// </summary>
  [AttributeUsage(AttributeTargets.Field)]
  public class EnumDescAttribute: Attribute {

    /// <summary>
    /// The description is not stored; the attribute only marks source.
    /// </summary>
    public EnumDescAttribute(string desc) {
    }

  } // class EnumDescAttribute

} // namespace GalviRen
