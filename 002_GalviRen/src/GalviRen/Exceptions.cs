/*
 * Defines the exceptions the library throws: one for broken program logic (ErrMsg.errTypeName
 * throws it for an ErrType it does not handle), one for tests, and a family for ordering and
 * sorting. Most constructors that take a message and args pass them through String.Format before
 * handing the text to the base class. SortException and its subclasses derive from
 * ArgumentException. OrderException is raised when an Order string fails to parse.
 * SortExecuteException also keeps the Order that was in use when a sort failed.
 */
using System;

namespace GalviRen {
  /// <summary>Výjímka vyvolaná při špatné implementaci logiky programu - měla by zasáhnout programátora a nikoliv uživatele
  /// </summary>
  public class WrongImplementationException: Exception {
    public WrongImplementationException() {
    }
    /// <summary>Vytvoří výjímku
    /// </summary>
    public WrongImplementationException(string mess) : base(mess) {
    }
    /// <summary>Vytvoří výjímku
    /// </summary>
    public WrongImplementationException(string mess, params object[] args) : base(String.Format(mess, args)) {
    }
  }
  /// <summary>Výjimka zvýrazňuje potřebu více vývoje - tato výjimka nebude nikdy hozena finálním programem
  /// </summary>
  [Obsolete("pouzij WrongImplementationException", true)]
  public class BadImplementationException: Exception {
    /// <summary>
    /// Marked Obsolete with error set to true, so any code that uses this type fails to compile.
    /// </summary>
    public BadImplementationException() {
    }
  }
  /// <summary>Výjimka zvyraznuje situaci, kdy test nemohl probehnout dle ocekavani
  /// </summary>
  public class TestException: Exception {
    public TestException() {
    }
    public TestException(string msg): base(msg) {
    }
    public TestException(string msg, params object[] args): base(String.Format(msg, args)) {
    }
  }

  #region Order exceptions

  public class IntroException: ArgumentException {
    public IntroException() : base() { }
    public IntroException(string msg) : base(msg) { }
    public IntroException(Exception innerException, string msg) : base(msg, innerException) { }
    public IntroException(string msg, params object[] args) : base(String.Format(msg, args)) { }
    public IntroException(Exception innerException, string msg, params object[] args) : base(String.Format(msg, args), innerException) { }
  }
  public class SortException: ArgumentException {
    public SortException() : base() { }
    public SortException(string msg) : base(msg) { }
    public SortException(string msg, Exception innerException) : base(msg, innerException) { }
    /// <summary>
    /// A call with only a message string binds to the plain string overload, not this one, so
    /// braces in such a message are left as they are.
    /// </summary>
    public SortException(string msg, params object[] args) : base(String.Format(msg, args)) { }
  }
  public class OrderException: SortException {
    public OrderException() : base() { }
    public OrderException(string msg) : base(msg) { }
    public OrderException(string msg, params object[] args) : base(String.Format(msg, args)) { }
  }
  public class SortExecuteException: SortException {
    /// <summary>
    /// Set only by the constructors; the parameterless constructor leaves it null.
    /// </summary>
    public Order order { get; protected set; }
    public SortExecuteException() : base() { }
    public SortExecuteException(Order order, string msg) : base(msg) { this.order = order; }
    /// <summary>
    /// Permutation.Sort&lt;T&gt; uses this to wrap the InvalidOperationException from List.Sort,
    /// passing that exception's inner exception and the comparer's order.
    /// </summary>
    public SortExecuteException(Exception innerException, Order order, string msg) : base(msg, innerException) { this.order = order; }
    public SortExecuteException(Order order, string msg, params object[] args): base(String.Format(msg, args)) { this.order = order; }
    public SortExecuteException(Exception innerException, Order order, string msg, params object[] args) : base(String.Format(msg, args), innerException) { this.order = order; }
  }

  #endregion Order exceptions


} // namespace GalviRen
