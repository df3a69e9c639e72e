using System;

namespace GalviRen
{
    /// <summary>
    /// Structure to catch bool parrameter to method as case sensitive or case insensitive thanks to implicit convert.
    /// </summary>
    public struct Case
    {
        private enum innerCase { Senzitive, Insenzitive }

        /// <summary>
        /// Case Senzitive.
        /// </summary>
        public static Case Senzitive { get { return new Case(innerCase.Senzitive); } }

        /// <summary>
        /// Case Insenzitive.
        /// </summary>
        public static Case Insenzitive { get { return new Case(innerCase.Insenzitive); } }

        /// <summary>
        /// Creates Case.
        /// </summary>
        private Case(innerCase c)
        {
            _c = c;
        }

        /// <summary>
        /// Inner case value.
        /// </summary>
        private innerCase _c;

        /// <summary>
        /// Implicit convert to bool.
        /// </summary>
        /// <returns>Case Senzitive returns False. Case Insenzitive returns True.</returns>
        public static implicit operator bool(Case value)
        {
            bool r = false;
            if (value._c == innerCase.Insenzitive) r = true;
            return r;
        }

        /// <summary>
        /// Implicit convert from bool.
        /// </summary>
        /// <param name="value">True == Case.Insenzitive | False == Case.Senzitive.</param>
        public static implicit operator Case(bool value)
        {
            if (value == false) return Senzitive;
            else return Insenzitive;
        }

        /// <summary>
        /// Comparetion Are they the same? Both case sensitive or both not.
        /// </summary>
        /// <param name="c1">First Case.</param>
        /// <param name="c2">Second Case.</param>
        /// <returns>True if they are the same. Otherwise False.</returns>
        public static bool operator ==(Case c1, Case c2)
        {
            return (c1._c == c2._c);
        }

        /// <summary>
        /// Comparetion Are they the different? One is case sensitive secound is not.
        /// </summary>
        /// <param name="c1">First Case.</param>
        /// <param name="c2">Second Case.</param>
        /// <returns>True if they are the different. Otherwise False.</returns>
        public static bool operator !=(Case c1, Case c2)
        {
            return (c1._c != c2._c);
        }

        /// <summary>
        /// Compares itself to obj.
        /// </summary>
        /// <param name="obj">Compare itself to obj.</param>
        /// <returns>True if they are the same. Otherwise False.</returns>
        public override bool Equals(object obj)
        {
            if (!(obj is Case)) return false;
            return _c.Equals(((Case)obj)._c);
        }

        /// <summary>
        /// Obtains the hash code for itself.
        /// </summary>
        /// <returns>Hash code for itself.</returns>
        public override int GetHashCode()
        {
            return _c.GetHashCode();
        }
    }
}
