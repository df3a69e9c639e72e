namespace GalviRen {
  /// <summary>Typ chyby (ErrMsg, ErrorStruct). Jména téhož významu jsou aliasy jedné hodnoty.
  /// </summary>
  public enum ErrType {
    None = 0,
    /// <summary>Chyba</summary>
    Err = 1,
    ERR = Err,
    Error = Err,
    Chyba = Err,
    Data = Err,
    Fatal = Err,
    Critical = Err,
    Unexpected = Err,
    /// <summary>Varování</summary>
    Wrn = 2,
    WRN = Wrn,
    Warning = Wrn,
    Varovani = Wrn,
    RecoverableData = Wrn,
    Expected = Wrn,
    /// <summary>Informace</summary>
    Inf = 3,
    /// <summary>Zpráva</summary>
    Msg = 4,
    Undefined = 5,
    // druhy evidovaných chyb (ErrorStruct)
    UnhandledException = 10,
    Exception = 11,
    System = 12,
    ApplicationError = 13,
    FrameworkError = 14,
    CmsApplication = 15,
    AppConfiguration = 16,
    Check = 17,
    Should = 18,
    RegularError = 19
  }
}
