/*
 * Stores one 32-bit value as bit flags, read and written through mask indexers and converted
 * implicitly to and from int and uint.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace GalviRen {
	/// <summary>
	/// Representation of one uint/int used as flags of the bits.
	/// </summary>
	[Serializable]
	public struct BitFlags {
		uint _value;
		public int IntValue { get { return (int)_value; } }
		public uint UIntValue { get { return _value; } }
		public bool this[uint mask] {
			// True when any mask bit is set, not all; a zero mask reads false.
			get { return (_value & mask) != 0;	}
			// False clears every mask bit: 0x7 with mask 0x6 set false gives 0x1.
			set { if (value) _value |= mask;	else _value &= ~mask; }
		}
		public bool this[int mask] { get { return this[(uint) mask]; } set { this[(uint)mask] = value; } }
		public bool this[Bits bit] { get { return this[(uint)bit]; } set { this[(uint)bit] = value; } }
		public BitFlags(int value) { _value = (uint)value; }
		public BitFlags(uint value) { _value = value; }
		public static implicit operator int(BitFlags bf) { return bf.IntValue; }
		public static implicit operator uint(BitFlags bf) { return bf.UIntValue; }
		public static implicit operator BitFlags(int value) { return new BitFlags(value); }
		public static implicit operator BitFlags(uint value) { return new BitFlags(value); }
	}
}
