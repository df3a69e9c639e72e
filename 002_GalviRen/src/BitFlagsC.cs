using System;

namespace GalviRen
{
    /// <summary>
    /// Class with bit flags in uint or int parameter. It's easy to set bit by name or create event meaning every change bit.
    /// </summary>
    [Serializable]
    public class BitFlagsC
    {
        /// <summary>
        /// Value of bit flags.
        /// </summary>
        uint _value;

        /// <summary>
        /// Value of bits like integer.
        /// </summary>
        public int IntValue
        {
            get { return unchecked((int)_value); }
        }

        /// <summary>
        /// Value of bits like unsigned integer.
        /// </summary>
        public uint UIntValue
        {
            get { return _value; }
        }

        /// <summary>
        /// Set/get specific bit value.
        /// </summary>
        /// <param name="mask">Index of bit - for example 0x00000008.</param>
        public bool this[uint mask]
        {
            get { return (_value & mask) != 0; }
            set
            {
                if (value) _value |= mask;
                else _value &= ~mask;
                OnValueSet();
            }
        }

        /// <summary>
        /// Set/get specific bit value.
        /// </summary>
        /// <param name="mask">Index of bit - for example 0x00000008.</param>
        public bool this[int mask]
        {
            get { return this[unchecked((uint)mask)]; }
            set
            {
                this[unchecked((uint)mask)] = value;
            }
        }

        /// <summary>
        /// Set/get specific bit value.
        /// </summary>
        /// <param name="bit">Index of bit - use enum Bits for help. As default it uses as bit.</param>
        public bool this[Bits bit]
        {
            get { return this[unchecked((uint)bit)]; }
            set { this[unchecked((uint)bit)] = value; }
        }

        protected virtual void OnValueSet() { }

        /// <summary>
        /// Initializes BitFlags.
        /// </summary>
        public BitFlagsC(int value)
        {
            _value = unchecked((uint)value);
        }

        /// <summary>
        /// Initializes BitFlags.
        /// </summary>
        public BitFlagsC(uint value)
        {
            _value = value;
        }

        /// <summary>
        /// Implicit conversion to int.
        /// </summary>
        public static implicit operator int(BitFlagsC bf)
        {
            return bf.IntValue;
        }

        /// <summary>
        /// Implicit conversion to uint.
        /// </summary>
        public static implicit operator uint(BitFlagsC bf)
        {
            return bf.UIntValue;
        }

        /// <summary>
        /// Implicit conversion from int.
        /// </summary>
        public static implicit operator BitFlagsC(int value)
        {
            return new BitFlagsC(value);
        }

        /// <summary>
        /// Implicit conversion from uint.
        /// </summary>
        public static implicit operator BitFlagsC(uint value)
        {
            return new BitFlagsC(value);
        }
    }
}
