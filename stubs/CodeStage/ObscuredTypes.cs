// Stand-in for CodeStage Anti-Cheat Toolkit's obscured types (CodeStage.AntiCheat.ObscuredTypes):
// each value is kept XOR'd with its type's crypto key, as of the moment it was stored (the key goes
// with the value, so a later SetNewCryptoKey does not spoil values stored before it). Implicit
// conversions to and from the plain type do the rest; JsonFx's stand-in writes them as plain values.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	/// <summary>
	/// Only the XOR'd value and its key are held; this stub keeps no plain decoy copy and never
	/// reports a mismatch to a cheat detector, unlike the toolkit, whose obscured types can notify
	/// its ObscuredCheatingDetector when a value is tampered with.
	/// </summary>
	public struct ObscuredInt
	{
		static int _cryptoKey = 0x2F3C1D;
		readonly int _key, _hidden;

		ObscuredInt(int value) { _key = _cryptoKey; _hidden = value ^ _key; }
		public static void SetNewCryptoKey(int newKey) { _cryptoKey = newKey; }
		int Value { get { return _hidden ^ _key; } }

		public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
		public static implicit operator int(ObscuredInt value) { return value.Value; }
		public override bool Equals(object obj) { return obj is ObscuredInt o && Value == o.Value; }
		public override int GetHashCode() { return Value.GetHashCode(); }
		public override string ToString() { return Value.ToString(); }
	}

	public struct ObscuredLong
	{
		static long _cryptoKey = 0x5A17C3E2L;
		readonly long _key, _hidden;

		ObscuredLong(long value) { _key = _cryptoKey; _hidden = value ^ _key; }
		public static void SetNewCryptoKey(long newKey) { _cryptoKey = newKey; }
		long Value { get { return _hidden ^ _key; } }

		public static implicit operator ObscuredLong(long value) { return new ObscuredLong(value); }
		public static implicit operator long(ObscuredLong value) { return value.Value; }
		public override bool Equals(object obj) { return obj is ObscuredLong o && Value == o.Value; }
		public override int GetHashCode() { return Value.GetHashCode(); }
		public override string ToString() { return Value.ToString(); }
	}

	public struct ObscuredULong
	{
		static ulong _cryptoKey = 0x3E91A7B5UL;
		readonly ulong _key, _hidden;

		ObscuredULong(ulong value) { _key = _cryptoKey; _hidden = value ^ _key; }
		public static void SetNewCryptoKey(ulong newKey) { _cryptoKey = newKey; }
		ulong Value { get { return _hidden ^ _key; } }

		public static implicit operator ObscuredULong(ulong value) { return new ObscuredULong(value); }
		public static implicit operator ulong(ObscuredULong value) { return value.Value; }
		public override bool Equals(object obj) { return obj is ObscuredULong o && Value == o.Value; }
		public override int GetHashCode() { return Value.GetHashCode(); }
		public override string ToString() { return Value.ToString(); }
		public string ToString(string format) { return Value.ToString(format); }
	}

	/// <summary>The float's bit pattern is what gets XOR'd.</summary>
	public struct ObscuredFloat
	{
		static int _cryptoKey = 0x1B7D42;
		readonly int _key, _hidden;

		ObscuredFloat(float value) { _key = _cryptoKey; _hidden = BitConverter.SingleToInt32Bits(value) ^ _key; }
		public static void SetNewCryptoKey(int newKey) { _cryptoKey = newKey; }
		float Value { get { return BitConverter.Int32BitsToSingle(_hidden ^ _key); } }

		public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat(value); }
		public static implicit operator float(ObscuredFloat value) { return value.Value; }
		public override bool Equals(object obj) { return obj is ObscuredFloat o && Value.Equals(o.Value); }
		public override int GetHashCode() { return Value.GetHashCode(); }
		public override string ToString() { return Value.ToString(); }
	}

	/// <summary>The double's bit pattern is what gets XOR'd.</summary>
	public struct ObscuredDouble
	{
		static long _cryptoKey = 0x6C0F93D4L;
		readonly long _key, _hidden;

		ObscuredDouble(double value) { _key = _cryptoKey; _hidden = BitConverter.DoubleToInt64Bits(value) ^ _key; }
		public static void SetNewCryptoKey(long newKey) { _cryptoKey = newKey; }
		double Value { get { return BitConverter.Int64BitsToDouble(_hidden ^ _key); } }

		public static implicit operator ObscuredDouble(double value) { return new ObscuredDouble(value); }
		public static implicit operator double(ObscuredDouble value) { return value.Value; }
		public override bool Equals(object obj) { return obj is ObscuredDouble o && Value.Equals(o.Value); }
		public override int GetHashCode() { return Value.GetHashCode(); }
		public override string ToString() { return Value.ToString(); }
		public string ToString(string format) { return Value.ToString(format); }
	}

	/// <summary>A string kept as its characters XOR'd with the key's characters; null stays null.</summary>
	public sealed class ObscuredString
	{
		static string _cryptoKey = "4441";
		readonly string _key;
		readonly char[] _hidden;

		ObscuredString(string value) { _key = _cryptoKey; _hidden = Xor(value.ToCharArray(), _key); }
		public static void SetNewCryptoKey(string newKey) { _cryptoKey = string.IsNullOrEmpty(newKey) ? "4441" : newKey; }

		static char[] Xor(char[] chars, string key)
		{
			for (int i = 0; i < chars.Length; i++) chars[i] = (char)(chars[i] ^ key[i % key.Length]);
			return chars;
		}

		public static implicit operator ObscuredString(string value) { return value == null ? null : new ObscuredString(value); }
		public static implicit operator string(ObscuredString value) { return value == null ? null : value.ToString(); }
		public override bool Equals(object obj) { return obj is ObscuredString o && ToString() == o.ToString(); }
		public override int GetHashCode() { return ToString().GetHashCode(); }
		public override string ToString() { return new string(Xor((char[])_hidden.Clone(), _key)); }
	}
}
