using System;

namespace GalviRen
{
    // --------------------------------------------------------------------------------
    // třída NotFoundException
    // - prvek v kolekci nenalezen
    // --------------------------------------------------------------------------------
	public class NotFoundException: Exception
	{
        #region constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public NotFoundException(){}
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="msg">Error message</param>
		public NotFoundException(string msg):
			base(msg)
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="msg">Error message</param>
		/// <param name="args">Error message arguments</param>
		public NotFoundException(string msg, params object[] args):
			base(string.Format(msg, args))
		{
		}
        #endregion region
	}

}
