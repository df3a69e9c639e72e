/*
 * Argument exception type for serialization errors. The overloads taking args run string.Format
 * during construction, so placeholders that don't match the arguments throw FormatException before
 * the exception exists.
 */
using System;

namespace GalviRen
{
    // --------------------------------------------------------------------------------
    // třída SerializationException
    // - chyba při serializaci
    // --------------------------------------------------------------------------------
	public class SerializationException: ArgumentException
	{
        #region constructors
        public SerializationException() { }
		public SerializationException(string msg):
			base(msg)
		{
		}
		public SerializationException(Exception innerException, string msg):
			base(msg, innerException)
		{
		}

		public SerializationException(string msg, params object[] args):
			base(string.Format(msg, args))
		{
		}
		public SerializationException(Exception innerException, string msg, params object[] args):
			base(string.Format(msg, args), innerException)
		{
		}
        #endregion
	}
}
