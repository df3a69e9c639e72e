using System;

using GalviRen;


namespace Bet.AppBase.UI
{

/// <summary>
/// The exception that is always thrown constructing JavaScript.
/// Throwing of this type of exceptions always signals a programme error (mistake in implementation),
/// if this exception is raised, debugging is needed. This exception should not be usually catched.
/// </summary>
public class JsException : Exception
{
	
	public JsException() {
	}

	public JsException(String msg) : base(msg) {
	}

	public JsException(String msg, params object[] args) : base(String.Format(msg, args)) {
	}

}
}
