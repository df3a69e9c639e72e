/*
 * Plain holders for column and variable type descriptions behind IColType and IVarType. Each class
 * only stores its constructor arguments in properties with protected setters, so outside code can
 * read them but not change them.
 */
using GalviRen;

namespace Bet.JellyPot.Crates
{
  internal class ColTypeData : IColType
  {
    /// <summary>
    /// Pairs a collection type with the path of the variable it belongs to.
    /// </summary>
    public ICmsCollectionType colType { get; protected set; }
    public VarPath varPath { get; protected set; }

    public ColTypeData(ICmsCollectionType colType, VarPath varPath)
    {
      this.colType = colType;
      this.varPath = varPath;
    }
  }

  internal class ReferencedColType : IColType
  {
    public Collection col { get; protected set; }

    public ReferencedColType(Collection col)
    {
      this.col = col;
    }
  }

  /// <summary>
  /// Names a variable together with one of its fields.
  /// </summary>
  internal class CompoundedVarType : IVarType
  {
    public string varName { get; protected set; }
    public string fieldName { get; protected set; }

    public CompoundedVarType(string varName, string fieldName)
    {
      this.varName = varName;
      this.fieldName = fieldName;
    }
  }

  internal class ReferencedVarType : IVarType
  {
    public string varName { get; protected set; }

    public ReferencedVarType(string varName)
    {
      this.varName = varName;
    }
  }

  internal class SysVarType : IVarType
  {
    /// <summary>
    /// Uses the SysVarName enum rather than a string, unlike the other variable types.
    /// </summary>
    public SysVarName varName { get; protected set; }

    public SysVarType(SysVarName varName)
    {
      this.varName = varName;
    }
  }

  internal class ColPropertiesVarType : IVarType
  {
    public string colName { get; protected set; }

    public ColPropertiesVarType(string colName)
    {
      this.colName = colName;
    }
  }
}
