/*
 * Describes a CMS field type as an abstract base: subclasses supply the type name, sort and
 * language behaviour, formatting, value parsing and comparison. The base class classifies each
 * instance into families (text, numeric, date, image, media, collection, reference) by testing its
 * runtime subclass. Per-field settings such as default value, title, description, required flag,
 * edit rights and export permission are looked up on demand. The lookups combine the owning
 * variable type's name with the field name, in site configuration or export options. When no
 * variable type is attached, each setting falls back to a fixed value instead of being looked up.
 */
using System;
using System.Xml;

using Bet.JellyPot.CmsFieldTypes;
using GalviRen;

namespace Bet.JellyPot  {
  // třída, která v sobě zapouzdřuje typ véku
  [Serializable]
  public abstract class CmsFieldType {
    public const string sorterFieldName = "orderField";
    internal const string InnerVarTypeName = "InnerVarType";
    protected string _fieldName;
    protected CmsVarType _varType;

    public abstract CmsFieldTypeName typeName { get; }
    public abstract bool isSortable { get; }
    public abstract LangDepend langDepend { get; }
    public string varTypeName { get { return _varType == null ? null : _varType.name; } }
    public string fieldName { get { return _fieldName; } }
    public bool isEmptyType { get { return typeName == CmsFieldTypeName.Empty; } }
    public bool isConstType { get { return typeName == CmsFieldTypeName.Const; } }
    /// <summary>
    /// Reference collections count as collections but not as core collections, so isFieldType below
    /// still treats them as ordinary fields.
    /// </summary>
    public bool isCollectionType { get { return isCollectionCoreType || this is ReferenceCollectionType; } }
    public bool isCollectionCoreType { get { return this is CollectionType || this is ImgCollectionType || this is FileCollectionType; } }
    public bool isReferenceType { get { return this is ReferenceType || this is ReferenceCollectionType; } }
    public bool isSorterType { get { return this is SorterType; } }
    /// <summary>
    /// A type is an ordinary field unless it is Empty, Const, Compound, Custom or a core collection
    /// (plain, image or file).
    /// </summary>
    public bool isFieldType { get { return !isEmptyType && !isCollectionCoreType && !isConstType && typeName != CmsFieldTypeName.CompoundField && typeName != CmsFieldTypeName.CustomField; } }

    /// <summary>
    /// Compares against a type name given as a string, using this instance's family, so an IntType
    /// matches "Int" and "Decimal". Unlike the enum overload, it has no exact-name shortcut, so a
    /// type outside the four families never matches even its own name.
    /// </summary>
    public bool IsSameFamily(string type) {
      if (isNumericType) {
        return type == "Int" || type == "Decimal";
      }
      else if (isTextType) {
        return type == "SimpleText" || type == "Text" || type == "TinyText";
      }
      else if (isDateType) {
        return type == "Date" || type == "DateTime";
      } else if (isImg) {
        return type == "SimpleImg" || type == "Img";
      } else {
        return false;
      }
    }

    /// <summary>
    /// Exact type-name equality wins first; otherwise the family rules apply, so TextType matches
    /// TinyText, while two CompoundField types match only through the equality check.
    /// </summary>
    public bool IsSameFamily(CmsFieldTypeName type) {
      if (typeName == type) {
        return true;
      } else if (isNumericType) {
        return type == CmsFieldTypeName.Int || type == CmsFieldTypeName.Decimal;
      }
      else if (isTextType) {
        return type == CmsFieldTypeName.SimpleText || type == CmsFieldTypeName.Text || type == CmsFieldTypeName.TinyText;
      }
      else if (isDateType) {
        return type == CmsFieldTypeName.Date || type == CmsFieldTypeName.DateTime;
      } else if (isImg) {
        return type == CmsFieldTypeName.SimpleImg || type == CmsFieldTypeName.Img;
      } else {
        return false;
      }
    }


    public virtual bool isSearchable { get { return false; } }

    public virtual bool isTextType { get { return this is SimpleTextType || this is TextType || this is TinyTextType; } }
    public virtual bool isNumericType { get { return this is IntType || this is DecimalType; } }
    public virtual bool isDateType { get { return this is DateTimeType || this is DateType; } }
    public virtual bool isMedia { get { return this is ImgType || this is SimpleImgType || this is FileType; } }
    public virtual bool isImg { get { return this is ImgType || this is SimpleImgType; } }

    public abstract string Format(Language lang, string value, string formatName);

    public virtual string FormatAdmin(Language lang, string value, string formatName) {
      return Format(lang, value, formatName);
    }

    public abstract object RealValue(string value);

    public virtual string DefaultValue {
      get {
        if (_varType == null) {
          return "";
        } else {
          return SiteConfig.Current.GetNodeValue("/Types/Type[@name=\"{0}\"]/*[@name=\"{1}\"]/@defaultValue", _varType.name, _fieldName);
        }
      }
    }

    /// <summary>
    /// A title lookup that returns an empty string falls back to the field name, so a field without
    /// a configured title is shown by its name.
    /// </summary>
    public virtual string Title {
      get {
        if (_varType == null) {
          return this.fieldName;
        }
        string s = SiteConfig.Current.GetNodeValue("/Types/Type[@name=\"{0}\"]/*[@name=\"{1}\"]/@title", _varType.name, _fieldName);
        if (s == "") {
          s = this.fieldName;
        }
        return s;
      }
    }
    public virtual string Desc {
      get {
        if (_varType == null) {
          return "";
        } else {
          return SiteConfig.Current.GetNodeValue("/Types/Type[@name=\"{0}\"]/*[@name=\"{1}\"]/@desc", _varType.name, _fieldName);
        }
      }
    }

    public virtual bool isRequired {
      get {
        if (_varType == null) {
          return false;
        } else {
          string s = SiteConfig.Current.GetNodeValue("/Types/Type[@name=\"{0}\"]/*[@name=\"{1}\"]/@required", _varType.name, _fieldName);
          return Conv.ToBool(s);
        }
      }
    }

    /// <summary>
    /// Sorter fields are never editable. Without a variable type, HaveEditRights receives a null
    /// node, and the answer is left to that method.
    /// </summary>
    public bool isEditingAllowed {
      get {
        if (this.isSorterType) {
          return false;
        }
        XmlElement node = _varType == null ? null : (XmlElement)SiteConfig.Current.GetNode("/Types/Type[@name=\"{0}\"]/*[@name=\"{1}\"]", _varType.name, _fieldName);
        return Glob.User.HaveEditRights(node);
      }
    }

    /// <summary>
    /// A field with no variable type is always exportable. Otherwise the decision comes from the
    /// export options for this variable type and field.
    /// </summary>
    public virtual bool IsExportAllowed {
      get {
        if (this._varType == null) {
          return true;
        }
        ExiOptions eo = ExiOptions.GetForField(_varType, _fieldName);
        return eo.IsExportAllowed;
      }
    }

    public abstract int CompareWith(string valueA, string valueB);
  }
}
