using System;

namespace GalviRen
{
#region Item
	/// <summary>
	/// The basic item of the class ones
	/// </summary>
	[Serializable]
    public class CiselnikItem: ICiselnikItem
	{
        #region public properties
		/// <summary>
        /// Index záznamu č. 
		/// </summary>
        public int id { get; protected set; }
        /// <summary>
        /// Název záznamu
        /// </summary>
        public string nazev { get; protected set; }

        public bool isValid { get; protected set;  }
        #endregion
        #region constructor
        protected CiselnikItem()
        {
            // Constructor
        }

        public CiselnikItem(int id, string nazev)
        {
            this.id = id;
            this.nazev = nazev;
            this.isValid = true;
        }

        public CiselnikItem(int id, string nazev, bool isValid)
        {
            this.id = id;
            this.nazev = nazev;
            this.isValid = isValid;
        }
        #endregion
    }
    #endregion
}
