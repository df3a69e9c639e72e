/*
 * Two exception types, TextException and ControlAttributeException, each with the three usual
 * constructors. The params overload runs the message through string.Format with the arguments, so
 * a brace in the message that isn't a valid placeholder makes the constructor itself throw
 * FormatException.
 */
using System;

namespace Bet.AppBase
{
    public class TextException : Exception
    {
        public TextException()
            : base()
        {
        }

        public TextException(string mess)
            : base(mess)
        {
        }

        public TextException(string mess, params object[] args)
            : base(string.Format(mess, args))
        {
        }
    }

    public class ControlAttributeException : Exception
    {
        public ControlAttributeException()
            : base()
        {
        }

        public ControlAttributeException(string mess)
            : base(mess)
        {
        }

        public ControlAttributeException(string mess, params object[] args)
            : base(string.Format(mess, args))
        {
        }
    }
}
