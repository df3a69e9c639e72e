/*
 * Wraps a bit-flag set of a user's access rights. The sysAdmin, admin and editor properties each
 * read or write one flag, and a guest is a set whose whole integer value is zero.
 */
using System.Web;
using Bet.Xml;
using GalviRen;
using Bet.AppBase;

namespace Bet.JellyPot
{
	public class Rights
	{
		#region Pristupova prava - vlastnosti
		protected BitFlags _rr;

		public bool isSysAdmin 
		{
			get 
			{
				return _rr[BF.Administrator];
			}
			set 
			{
				_rr[BF.Administrator] = value;
			}
		}
		public bool isAdmin 
		{
			get 
			{
				return _rr[BF.Poweruser];
			}
			set 
			{
				_rr[BF.Poweruser] = value;
			}		
		}
		public bool isEditor 
		{
			get 
			{
				return _rr[BF.User];
			}
			set 
			{
				_rr[BF.User] = value;
			}
		}
		public bool isGuest
		{
			get 
			{
				return _rr.IntValue == 0;
			}
			set 
			{
				_rr = 0;
			}
		}
        internal int IntValue
        {
            get
            {
                return _rr.IntValue;
            }
        }


		#endregion
		#region konstruktory

		internal Rights(int rr)
		{
			_rr = new BitFlags(rr);
		}
        internal Rights(uint rr)
        {
            _rr = new BitFlags(rr);
        }
		/// <summary>
		/// Each read builds a new instance, so changing one result never affects another. All
		/// starts with all 32 bits set.
		/// </summary>
		public static Rights None
		{
			get
			{
				return new Rights(0);
			}
		}
		public static Rights All
		{
			get
			{
				return new Rights(uint.MaxValue);
			}
		}
        #endregion
	}
}
