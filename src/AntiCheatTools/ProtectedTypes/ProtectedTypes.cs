using System;
using System.Runtime.InteropServices;
using UnityEngine;
using AntiCheatTools.CheatDetection;

namespace AntiCheatTools.ProtectedTypes
{

	/// <summary>
	/// Double wrapper that keeps the value XOR-encoded in mValue and a plain copy in mFake. Every
	/// read compares the two and reports a mismatch to CheatDetector.
	/// </summary>
	[Serializable]
	public struct doubleProtected : IComparable, IFormattable, IComparable<doubleProtected>, IEquatable<doubleProtected>
	{

		/// <summary>
		/// Array of keys that obfuscates the value. You can change their values and have multiple
		/// XOR values per value, to avoid hackers have an easy time.
		/// </summary>
		static readonly double[] KEYS;

		/// <summary>
		/// Index of the keys to cycle through. I made it an integer, so it may exceed the cycle of [ keysArray.lenght ], 
		/// meaning you can specifically target which key to use. Useful for internal per device salt strings.
		/// Make sure to allways have this as a value % KEYS.length
		/// </summary>
		static int sIndex = 0;

		/// <summary>
		/// This will generate the KEYS array when the struct is initialized.
		/// </summary>
		static bool sOverrideKeysAutomatically = true;

		/// <summary>
		/// Enables value access outside the object, allowing you to change the KEYS value in real time.
		/// </summary>
		static bool sAllowRuntimeKeysUpdate = false;


		/// <summary>
		/// A array with obfuscation keys that never repeat on this variable's lifetime.
		/// </summary>
		double[] mKeys;

		/// <summary>
		/// The cycle index of the currently used key.
		/// </summary>
		int mIndex;

		/// <summary>
		/// Value obfuscated with a XOR swap between two keys.
		/// </summary>
		[SerializeField]
		double mValue;

		/// <summary>
		/// The fake member that will be inspected via memory.
		/// </summary>
		[SerializeField]
		double mFake;

		// CTOR Initialize the keys and set this[0] as valueKey
		doubleProtected(double value)
		{
			// When runtime key updates are allowed, each instance takes its own snapshot of KEYS.
			// A later UpdateKeys then cannot change the key an existing value was encoded with.
			if (sAllowRuntimeKeysUpdate)
			{
				mKeys = new double[KEYS.Length];
				KEYS.CopyTo(mKeys, 0);
			}
			else
			{
				mKeys = null;
			}

			// Picks a key index in 1..Length-1, so slot 0 is skipped. With 10 keys the divisor is
			// 9: ++sIndex = 1 gives index 2, and ++sIndex = 9 gives 9 % 9 + 1 = 1. The shared
			// counter makes values built one after another start on different keys.
			mIndex = ++sIndex % ((sAllowRuntimeKeysUpdate ? mKeys : KEYS).Length - 1) + 1;

			// mFake must hold the plain value and mValue the same value encoded with Keys[mIndex].
			// Otherwise the first read reports a memory modification.
			mFake = value;
			mValue = CalcDouble(value, (sAllowRuntimeKeysUpdate ? mKeys : KEYS)[mIndex]);
		}

		// Automatically update the key assignments on initialization
		static doubleProtected()
		{
			// These literals are only the starting keys. When sOverrideKeysAutomatically is set,
			// they are replaced by random ones before any instance is built.
			KEYS = new double[10]
			{
			(double)1.9392E+124,
			(double)7.5077E+301,
			(double)2.7968E+37,
			(double)1.3238E+211,
			(double)3.3183E+224,
			(double)1.1337E+199,
			(double)1.421E+89,
			(double)-2.859E+21,
			(double)-1.3798E+301,
			(double)-2.2094E+174
			};
			// This runs once per process inside the static constructor, so the keys differ from
			// one run to the next.
			if (sOverrideKeysAutomatically)
			{
				PrivateUpdateKeys();
			}
		}

		/// <summary>
		/// Randomize Keys once. Use this on login!
		/// Warning: UpdateKeys On Diferent Devices Runtime May Desynchronize values
		/// </summary>
		public static void UpdateKeys()
		{
			// Instances without their own copy read KEYS directly. Replacing KEYS under them would
			// decode existing values with keys they were not encoded with, so this is refused
			// unless per-instance copies are in use.
			if (sAllowRuntimeKeysUpdate)
			{
				PrivateUpdateKeys();
			}
			else
			{
				Debug.LogWarning("Runtime keys modification is disabled! Enable it within the script of " + typeof(doubleProtected));
			}
		}

		/// <summary>
		/// Randomizes keys
		/// </summary>
		private static void PrivateUpdateKeys()
		{
			// 128 bytes are reserved per key, and each key reads from the start of its own block.
			// A double uses the first 8 bytes of the block.
			byte[] randomBytes = new byte[128 * KEYS.Length];
			new System.Security.Cryptography.RNGCryptoServiceProvider().GetBytes(randomBytes);

			for (int i = 0; i < KEYS.Length; i++)
			{
				// Slot 0 is forced to zero and the rotation never selects it. Any other bit
				// pattern works as a key, including NaN or infinity, because CalcDouble only uses
				// the raw bits.
				KEYS[i] = i == 0 ? 0 : BitConverter.ToDouble(randomBytes, i * 128);
			}
		}

		#region Math Operations With KEYS
		/// <summary>
		/// Smart KEYS accessor. Automatically returns a KEYS value based on assignation.
		/// Can be used for updating the KEYS in real time.
		/// </summary>
		/// <value>The available salt keys</value>
		double[] Keys
		{
			get
			{
				// This must return the same array the constructor chose. Otherwise a read would
				// use a different key than the write did.
				return sAllowRuntimeKeysUpdate ? this.mKeys : doubleProtected.KEYS;
			}
		}

		/// <summary>
		/// Check if the fake assigned value has a different value than the private one,
		/// and if it's so the value has been editted in memory.
		/// </summary>
		/// <param name="key">Key.</param>
		private void CheckFakeChange(double key)
		{
			// Decoding mValue with the current key must give back mFake. A mismatch means one of
			// the two fields was changed outside the setters. It is reported only while detection
			// is enabled.
			if ((this.mFake != doubleProtected.CalcDouble(this.mValue, key)) 
			    && CheatDetector.IsDetectingMemoryModifcation)
			{
				CheatDetector.DetectMemoryModification(this.GetType());
			}
		}


		/// <summary>
		/// Gets the key based on the internal incrementer.
		/// </summary>
		private double GetKey(bool onSet = false)
		{
			// Only writes advance the index, and with 10 keys it wraps from 9 back to 1. So
			// storing the same value twice produces different mValue bits. Reads must not advance
			// it, or they would decode with a different key than the last write used.
			if (onSet)
			{
				mIndex = mIndex % (Keys.Length - 1) + 1;
			}
			return Keys [mIndex];
		}

		/// <summary>
		/// Unprotected value accessor. Encodes and Decodes automatically for programming reference.
		/// Try to use as least as possible on lower end hardware.
		/// </summary>
		/// <value>The encapsulated type value.</value>
		private double Unprotected
		{
			get
			{
				// Both calls pass false, so the check and the decode use the same key.
				CheckFakeChange(GetKey(false));

				return doubleProtected.CalcDouble(mValue, GetKey(false));
			}

			set
			{
				// mFake and mValue must always be written together, because CheckFakeChange
				// compares them on every read.
				mFake = value;
				mValue = doubleProtected.CalcDouble(value, GetKey(onSet : true));
			}
		}
		#endregion

		#region Value Accessors and Mutators
		/// <summary>
		/// Actual struct value for usage in the game.
		/// </summary>
		/// <value>The value of the type.</value>
		public double Value
		{
			get
			{
				// Same check as Unprotected, followed by a second pass through slot 0, the slot
				// the rotation never selects.
				CheckFakeChange(GetKey(false));

				// Checks have been made, return value.
				return CalcDouble(CalcDouble(mValue, GetKey(false)), Keys[0]);
			}

			set
			{
				// Writing goes through Unprotected, so each assignment re-encodes with the next
				// key in the rotation.
				Unprotected = value;
			}
		}
        #endregion


		/// <summary>
		/// Quickly obfuscate a value <see cref="doubleProtected"/> such as value and key,
		/// returning the value bits XORed with the shifted key bits.
		/// </summary>
		/// <returns>The <see cref="System.Double"/>.</returns>
		/// <param name="value">Value.</param>
		/// <param name="key">Key.</param>
		static double CalcDouble(double value, double key)
		{
			// The explicit-layout struct exposes the raw 64 bits of the double without unsafe
			// code.
			var dblValue = new doubleAsLongStruct { d = value };
            var dblKey = new doubleAsLongStruct { d = key };

            // The key bits are shifted right by 4 (arithmetic, keeping the sign bit) and XORed
            // into the value bits. XOR undoes itself, so the same call with the same key both
            // encodes and decodes.
            dblValue.l ^= dblKey.l >> 4;
            return dblValue.d;
		}


		#region System Methods
		/// <summary>
		/// Returns a value indicating whether the value of this instance is equal to the
		/// value of the specified <see cref="doubleProtected"/> instance. 
		/// </summary>
		/// <param name="obj">
		/// An <see cref="System.Object"/> to compare to this instance.
		/// </param>
		/// <returns>
		/// A <see cref="System.Int32"/>: zero if <c>obj.Value</c> is equal
		/// to the current instance, greater than zero if it is greater than
		/// the current instance and less than zero if is less than the current
		/// instance.
		/// </returns>
		/// <exception cref="System.ArgumentException">
		/// <c>obj</c> is not an <see cref="doubleProtected"/>.
		/// </exception>
		public int CompareTo(doubleProtected obj)
		{
			// This compares decoded values, so two instances holding equal values compare as equal
			// even though their mValue bits differ.
			return Unprotected.CompareTo(obj.Unprotected);
		}

		/// <summary>
		/// Determines whether the specified <see cref="doubleProtected"/> object is equal to
		/// the obscured value of the current <see cref="doubleProtected"/>.
		/// </summary>
		/// <param name="obj">The <see cref="System.Object"/> to compare with the current <see cref="doubleProtected"/>.
		/// An int or another doubleProtected value.</param>
		public int CompareTo(object obj)
		{
			// A null or any other type fails this test and throws, including a plain double.
			if (obj is doubleProtected)
			{
				return CompareTo((doubleProtected)obj);
			}

			throw new ArgumentException("obj is not an doubleProtected");
		}

		/// <summary>
		/// Determines whether the specified <see cref="doubleProtected"/> object is equal to
		/// the current <see cref="doubleProtected"/> object.
		/// </summary>
		/// <param name="obj">The <see cref="doubleProtected"/> object to compare with the current object.</param>
		public bool Equals(doubleProtected obj)
		{
			// Double.Equals treats NaN as equal to NaN, unlike ==.
			return Unprotected.Equals(obj.Unprotected);
		}

		/// <summary>
		/// Determines whether the specified <see cref="doubleProtected"/> object is equal to the object.
		/// </summary>
		/// <param name="obj">The object to compare.</param>
		public override bool Equals(object obj)
		{
			// A null or another type returns false rather than throwing.
			return obj is doubleProtected ? Unprotected.Equals(((doubleProtected)obj).Unprotected) : false;
		}

		/// <summary>
		/// Serves as a hash function for an <see cref="doubleProtected"/> object, based on the unprotected value.
		/// </summary>
		public override int GetHashCode()
		{
			// Hashes the decoded value, so equal values hash alike whichever key encoded them.
			return Unprotected.GetHashCode();
		}

		/// <summary>
		/// Return the obscured value as a double (string).
		/// </summary>
		public override string ToString()
		{
			return Unprotected.ToString();
		}

		/// <summary>
		/// Converts the obscured value to a string value with a specified culture-specific format.
		/// </summary>
		public string ToString(IFormatProvider provider)
		{
			return Unprotected.ToString(provider);
		}

		/// <summary>
		/// Converts the obscured value to a string value with a specified format.
		/// </summary>
		public string ToString(string format)
		{
			return Unprotected.ToString(format);
		}

		/// <summary>
		/// Converts the obscured value to a string value with a specified format and culture-specific format information.
		/// </summary>
		public string ToString(string format, IFormatProvider provider)
		{
			return Unprotected.ToString(format, provider);
		}


		/// <summary>
		/// Converts the string representation of a number to its obscured double-precision floating-point number equivalent.
		/// </summary>
		public static doubleProtected Parse(string s)
		{
			// Format, overflow and null errors from Double.Parse propagate. Each successful parse
			// advances the shared sIndex like any other construction.
			return new doubleProtected(Double.Parse(s));
		}

		/// <summary>
		/// Converts the string representation of a number in a specified culture-specific format to its obscured double-precision floating-point number equivalent.
		/// </summary>
		public static doubleProtected Parse(string s, IFormatProvider provider)
		{
			return new doubleProtected(Double.Parse(s, provider));
		}

		/// <summary>
		/// Converts the string representation of a number in a specified style to its obscured double-precision floating-point number equivalent.
		/// </summary>
		public static doubleProtected Parse(string s, System.Globalization.NumberStyles style)
		{
			return new doubleProtected(Double.Parse(s, style));
		}

		/// <summary>
		/// Converts the string representation of a number in a specified style and culture-specific format to its obscured double-precision floating-point number equivalent.
		/// </summary>
		public static doubleProtected Parse(string s, System.Globalization.NumberStyles style, IFormatProvider provider)
		{
			return new doubleProtected(Double.Parse(s, style, provider));
		}
		#endregion System Methods


		#region Utility Methods
		/// <summary>
		/// Determines whether the specified value is close to positive or
		/// negative infinity.
		/// </summary>
		public static bool IsInfinity(doubleProtected d)
		{
			// Reading Unprotected here also runs the memory modification check.
			return Double.IsInfinity(d.Unprotected);
		}

		/// <summary>
		/// Determines whether the specified value is a number that is not valid.
		/// </summary>
		public static bool IsNaN(doubleProtected d)
		{
			return Double.IsNaN(d.Unprotected);
		}

		/// <summary>
		/// Determines whether the specified value is close to negative infinity.
		/// </summary>
		public static bool IsNegativeInfinity(doubleProtected d)
		{
			// d is passed through the implicit conversion, which reads Unprotected.
			return Double.IsNegativeInfinity(d);
		}

		/// <summary>
		/// Determines whether the specified value is close to positive infinity.
		/// </summary>
		public static bool IsPositiveInfinity(doubleProtected d)
		{
			return Double.IsPositiveInfinity(d);
		}

		#endregion Utility Methods

		#region Operators
		/// <summary>
		/// Every implicit conversion builds a new instance and so advances sIndex.
		/// </summary>
		public static implicit operator doubleProtected(double obj)
		{
			return new doubleProtected(obj);
		}

		public static implicit operator double(doubleProtected obj)
		{
			// Each conversion to double runs the memory modification check.
			return obj.Unprotected;
		}

		public static doubleProtected operator ++(doubleProtected obj)
		{
			// obj is a copy of the operand. The incremented copy, re-encoded with the next key, is
			// what the caller gets back.
			++obj.Unprotected;
			return obj;
		}

		public static doubleProtected operator --(doubleProtected obj)
		{
			--obj.Unprotected;
			return obj;
		}
		#endregion


		#region Memory Struct
		/// <summary>
		/// Both fields share offset 0, so writing one and reading the other reinterprets the bits
		/// without numeric conversion.
		/// </summary>
		[StructLayout(LayoutKind.Explicit)]
		struct doubleAsLongStruct
		{
			[FieldOffset(0)]
			public double d;
			[FieldOffset(0)]
			public long l;
		}
		#endregion
	}

	/// <summary>
	/// Float counterpart of doubleProtected, using the same key rotation and fake-value check.
	/// </summary>
	[Serializable]
	public struct floatProtected : IComparable, IFormattable, IComparable<floatProtected>, IEquatable<floatProtected>
	{

		/// <summary>
		/// Array of keys that obfuscates the value. You can change their values and have multiple
		/// XOR values per value, to avoid hackers have an easy time.
		/// </summary>
		static readonly float[] KEYS;

		/// <summary>
		/// Index of the keys to cycle through. I made it an integer, so it may exceed the cycle of [ keysArray.lenght ], 
		/// meaning you can specifically target which key to use. Useful for internal per device salt strings.
		/// Make sure to allways have this as a value % KEYS.length
		/// </summary>
		static int sIndex = 0;

		/// <summary>
		/// This will generate the KEYS array when the struct is initialized.
		/// </summary>
		static bool sOverrideKeysAutomatically = true;

		/// <summary>
		/// Enables value access outside the object, allowing you to change the KEYS value in real time.
		/// </summary>
		static bool sAllowRuntimeKeysUpdate = false;


		/// <summary>
		/// A array with obfuscation keys that never repeat on this variable's lifetime.
		/// </summary>
		float[] mKeys;

		/// <summary>
		/// The cycle index of the currently used key.
		/// </summary>
		int mIndex;

		/// <summary>
		/// Value obfuscated with a XOR swap between two keys.
		/// </summary>
		[SerializeField]
		float mValue;

		/// <summary>
		/// The fake member that will be inspected via memory.
		/// </summary>
		[SerializeField]
		float mFake;

		// CTOR Initialize the keys and set this[0] as valueKey
		public floatProtected(float value)
		{
			// A per-instance snapshot keeps existing values decodable if the shared keys are later
			// replaced.
			if (sAllowRuntimeKeysUpdate)
			{
				mKeys = new float[KEYS.Length];
				KEYS.CopyTo(mKeys, 0);
			}
			else
			{
				mKeys = null;
			}

			// Index in 1..Length-1, skipping slot 0. With 10 keys, ++sIndex = 9 gives 9 % 9 + 1 =
			// 1.
			mIndex = ++sIndex % ((sAllowRuntimeKeysUpdate ? mKeys : KEYS).Length - 1) + 1;

			// mFake and mValue must agree under Keys[mIndex], or the first read reports a
			// modification.
			mFake = value;
			mValue = CalcFloat(value, (sAllowRuntimeKeysUpdate ? mKeys : KEYS)[mIndex]);
		}

		// Automatically update the key assignments on initialization
		static floatProtected()
		{
			// Starting keys only; they are replaced by random ones when sOverrideKeysAutomatically
			// is set.
			KEYS = new float[10]
			{
			-2.91739994E+12f,
			-1.4132E+19f,
			-2.3984E+34f,
			-9.11639966E+20f,
			-4.5549E+06f,
			-6.38270006E+14f,
			-1.87759995E+30f,
			-1.19730002E+31f,
			97868000f,
			2.9479E+11f
			};
			if (sOverrideKeysAutomatically)
			{
				PrivateUpdateKeys();
			}
		}

		/// <summary>
		/// Randomize Keys once. Use this on login!
		/// Warning: UpdateKeys On Diferent Devices Runtime May Desynchronize values
		/// </summary>
		public static void UpdateKeys()
		{
			// Refused unless each instance holds its own copy, since replacing shared keys would
			// break decoding of existing values.
			if (sAllowRuntimeKeysUpdate)
			{
				PrivateUpdateKeys();
			}
			else
			{
				Debug.LogWarning("Runtime keys modification is disabled! Enable it within the script of " + typeof(floatProtected));
			}
		}

		/// <summary>
		/// Randomizes keys
		/// </summary>
		private static void PrivateUpdateKeys()
		{
			// A float reads the first 4 bytes of each 128-byte block.
			byte[] randomBytes = new byte[128 * KEYS.Length];
			new System.Security.Cryptography.RNGCryptoServiceProvider().GetBytes(randomBytes);

			for (int i = 0; i < KEYS.Length; i++)
			{
				// Slot 0 is forced to zero and is never selected by the rotation. Only the raw
				// bits of the other keys matter.
				KEYS[i] = i == 0 ? 0 : BitConverter.ToSingle(randomBytes, i * 128);
			}
		}

		#region Math Operations With KEYS
		/// <summary>
		/// Smart KEYS accessor. Automatically returns a KEYS value based on assignation.
		/// Can be used for updating the KEYS in real time.
		/// </summary>
		/// <value>The available salt keys</value>
		float[] Keys
		{
			get
			{
				// Must match the array chosen in the constructor.
				return sAllowRuntimeKeysUpdate ? this.mKeys : floatProtected.KEYS;
			}
		}

		/// <summary>
		/// Check if the fake assigned value has a different value than the private one,
		/// and if it's so the value has been editted in memory.
		/// </summary>
		/// <param name="key">Key.</param>
		private void CheckFakeChange(float key)
		{
			// Decoded mValue must equal mFake. A mismatch is reported only while detection is
			// enabled.
			if ((this.mFake != floatProtected.CalcFloat(this.mValue, key))
					&& CheatDetector.IsDetectingMemoryModifcation)
			{
				CheatDetector.DetectMemoryModification(this.GetType());
			}
		}


		/// <summary>
		/// Gets the key based on the internal incrementer.
		/// </summary>
		private float GetKey(bool onSet = false)
		{
			if (onSet)
			{
				// Only writes advance the index. Reads keep it, so they decode with the key the
				// last write used.
				mIndex = mIndex % (Keys.Length - 1) + 1;
			}
			return Keys[mIndex];
		}

		/// <summary>
		/// Unprotected value accessor. Encodes and Decodes automatically for programming reference.
		/// Try to use as least as possible on lower end hardware.
		/// </summary>
		/// <value>The encapsulated type value.</value>
		private float Unprotected
		{
			get
			{
				// Both calls pass false, so the check and the decode use the same key.
				CheckFakeChange(GetKey(false));

				return CalcFloat(mValue, GetKey(false));
			}

			set
			{
				// mFake and mValue are written together because every read compares them.
				mFake = value;
				mValue = CalcFloat(value, GetKey(onSet: true));
			}
		}
		#endregion

		#region Value Accessors and Mutators
		/// <summary>
		/// Actual struct value for usage in the game.
		/// </summary>
		/// <value>The value of the type.</value>
		public float Value
		{
			get
			{
				// Same check, then a second pass through slot 0, which the rotation never selects.
				CheckFakeChange(GetKey(false));

				// Checks have been made, return value.
				return CalcFloat(CalcFloat(mValue, GetKey(false)), Keys[0]);
			}

			set
			{
				Unprotected = value;
			}
		}
        #endregion


		/// <summary>
		/// Quickly obfuscate a value <see cref="floatProtected"/> such as value and key,
		/// returning the value bits XORed with the shifted key bits.
		/// </summary>
		/// <returns>The <see cref="System.Single"/>.</returns>
		/// <param name="value">Value.</param>
		/// <param name="key">Key.</param>
		static float CalcFloat(float value, float key)
		{
			// The explicit layout exposes the raw 32 bits of the float.
			var floValue = new floatAsIntStruct { f = value };
            var floKey   = new floatAsIntStruct { f = key   };
            // The key bits are shifted right by 2 before the XOR. Applying the same key again
            // restores the original bits.
            floValue.i ^= floKey.i >> 2;
            return floValue.f;
		}


		#region System Methods
		/// <summary>
		/// Returns a value indicating whether the value of this instance is equal to the
		/// value of the specified <see cref="floatProtected"/> instance. 
		/// </summary>
		/// <param name="obj">
		/// An <see cref="System.Object"/> to compare to this instance.
		/// </param>
		/// <returns>
		/// A <see cref="System.Int32"/>: zero if <c>obj.Value</c> is equal
		/// to the current instance, greater than zero if it is greater than
		/// the current instance and less than zero if is less than the current
		/// instance.
		/// </returns>
		/// <exception cref="System.ArgumentException">
		/// <c>obj</c> is not an <see cref="floatProtected"/>.
		/// </exception>
		public int CompareTo(floatProtected obj)
		{
			// Compares decoded values, not the encoded bits.
			return Unprotected.CompareTo(obj.Unprotected);
		}

		/// <summary>
		/// Determines whether the specified <see cref="floatProtected"/> object is equal to
		/// the obscured value of the current <see cref="floatProtected"/>.
		/// </summary>
        /// <param name="obj">The <see cref="System.Object"/> to compare with the current <see cref="floatProtected"/>.
		/// An int or another floatProtected value.</param>
		public int CompareTo(object obj)
		{
			// A null or any other type, including a plain float, throws.
			if (obj is floatProtected)
			{
				return CompareTo((floatProtected)obj);
			}

			throw new ArgumentException("obj is not an floatProtected");
		}

		/// <summary>
		/// Determines whether the specified <see cref="floatProtected"/> object is equal to
		/// the current <see cref="floatProtected"/> object.
		/// </summary>
		/// <param name="obj">The <see cref="floatProtected"/> object to compare with the current object.</param>
		public bool Equals(floatProtected obj)
		{
			// Single.Equals treats NaN as equal to NaN, unlike ==.
			return Unprotected.Equals(obj.Unprotected);
		}

		/// <summary>
		/// Determines whether the specified <see cref="floatProtected"/> object is equal to the object.
		/// </summary>
		/// <param name="obj">The object to compare.</param>
		public override bool Equals(object obj)
		{
			// A null or another type returns false.
			return obj is floatProtected ? Unprotected.Equals(((floatProtected)obj).Unprotected) : false;
		}

		/// <summary>
		/// Serves as a hash function for an <see cref="floatProtected"/> object, based on the unprotected value.
		/// </summary>
		public override int GetHashCode()
		{
			// Hash of the decoded value, so equal values hash alike regardless of key.
			return Unprotected.GetHashCode();
		}

		/// <summary>
		/// Return the obscured value as a float (string).
		/// </summary>
		public override string ToString()
		{
			return Unprotected.ToString();
		}

		/// <summary>
		/// Converts the obscured value to a string value with a specified culture-specific format.
		/// </summary>
		public string ToString(IFormatProvider provider)
		{
			return Unprotected.ToString(provider);
		}

		/// <summary>
		/// Converts the obscured value to a string value with a specified format.
		/// </summary>
		public string ToString(string format)
		{
			return Unprotected.ToString(format);
		}

		/// <summary>
		/// Converts the obscured value to a string value with a specified format and culture-specific format information.
		/// </summary>
		public string ToString(string format, IFormatProvider provider)
		{
			return Unprotected.ToString(format, provider);
		}


		/// <summary>
		/// Converts the string representation of a number to its obscured single-precision floating-point number equivalent.
		/// </summary>
		public static floatProtected Parse(string s)
		{
			// Parse errors propagate. A successful parse advances sIndex.
			return new floatProtected(Single.Parse(s));
		}

		/// <summary>
		/// Converts the string representation of a number in a specified culture-specific format to its obscured single-precision floating-point number equivalent.
		/// </summary>
		public static floatProtected Parse(string s, IFormatProvider provider)
		{
			return new floatProtected(Single.Parse(s, provider));
		}

		/// <summary>
		/// Converts the string representation of a number in a specified style to its obscured single-precision floating-point number equivalent.
		/// </summary>
		public static floatProtected Parse(string s, System.Globalization.NumberStyles style)
		{
			return new floatProtected(Single.Parse(s, style));
		}

		/// <summary>
		/// Converts the string representation of a number in a specified style and culture-specific format to its obscured single-precision floating-point number equivalent.
		/// </summary>
		public static floatProtected Parse(string s, System.Globalization.NumberStyles style, IFormatProvider provider)
		{
			return new floatProtected(Single.Parse(s, style, provider));
		}
		#endregion System Methods


		#region Utility Methods
		/// <summary>
		/// Determines whether the specified value is close to positive or
		/// negative infinity.
		/// </summary>
		public static bool IsInfinity(floatProtected f)
		{
			// Reading Unprotected also runs the modification check.
			return Single.IsInfinity(f.Unprotected);
		}

		/// <summary>
		/// Determines whether the specified value is a number that is not valid.
		/// </summary>
		public static bool IsNaN(floatProtected f)
		{
			return Single.IsNaN(f.Unprotected);
		}

		/// <summary>
		/// Determines whether the specified value is close to negative infinity.
		/// </summary>
		public static bool IsNegativeInfinity(floatProtected f)
		{
			// f is passed through the implicit conversion, which reads Unprotected.
			return Single.IsNegativeInfinity(f);
		}

		/// <summary>
		/// Determines whether the specified value is close to positive infinity.
		/// </summary>
		public static bool IsPositiveInfinity(floatProtected f)
		{
			return Single.IsPositiveInfinity(f);
		}

		#endregion Utility Methods

		#region Operators
		public static implicit operator floatProtected(float obj)
		{
			return new floatProtected(obj);
		}

		public static implicit operator float(floatProtected obj)
		{
			return obj.Unprotected;
		}

		public static floatProtected operator ++(floatProtected obj)
		{
			// Operates on a copy. The returned copy holds the incremented value encoded with the
			// next key.
			++obj.Unprotected;
			return obj;
		}

		public static floatProtected operator --(floatProtected obj)
		{
			--obj.Unprotected;
			return obj;
		}
		#endregion



		#region Memory Struct
		/// <summary>
		/// Both fields share offset 0, so the int view reads the float's raw bits.
		/// </summary>
		[StructLayout(LayoutKind.Explicit)]
		struct floatAsIntStruct
		{
			[FieldOffset(0)]
			public float f;
			[FieldOffset(0)]
			public int i;
		}
		#endregion
	}

	/// <summary>
	/// Int wrapper. Here the encoding is a plain XOR with the selected key, with no shift.
	/// </summary>
	[Serializable]
	public struct intProtected : IComparable, IFormattable, IComparable<intProtected>, IEquatable<intProtected>
	{

		/// <summary>
		/// Array of keys that obfuscates the value. You can change their values and have multiple
		/// XOR values per value, to avoid hackers have an easy time.
		/// </summary>
		static readonly int[] KEYS;

		/// <summary>
		/// Index of the keys to cycle through. I made it an integer, so it may exceed the cycle of [ keysArray.lenght ], 
		/// meaning you can specifically target which key to use. Useful for internal per device salt strings.
		/// Make sure to allways have this as a value % KEYS.length
		/// </summary>
		static int sIndex = 0;

		/// <summary>
		/// This will generate the KEYS array when the struct is initialized.
		/// </summary>
		static bool sOverrideKeysAutomatically = true;

		/// <summary>
		/// Enables value access outside the object, allowing you to change the KEYS value in real time.
		/// </summary>
		static bool sAllowRuntimeKeysUpdate = false;


		/// <summary>
		/// A array with obfuscation keys that never repeat on this variable's lifetime.
		/// </summary>
		int[] mKeys;

		/// <summary>
		/// The cycle index of the currently used key.
		/// </summary>
		int mIndex;

		/// <summary>
		/// Value obfuscated with a XOR swap between two keys.
		/// </summary>
		[SerializeField]
		int mValue;

		/// <summary>
		/// The fake member that will be inspected via memory.
		/// </summary>
		[SerializeField]
		int mFake;

		// CTOR Initialize the keys and set this[0] as valueKey
		public intProtected(int value)
		{
			// A per-instance key snapshot lets existing values survive a later key replacement.
			if (sAllowRuntimeKeysUpdate)
			{
				mKeys = new int[KEYS.Length];
				KEYS.CopyTo(mKeys, 0);
			}
			else
			{
				mKeys = null;
			}

			// Index in 1..Length-1. With 10 keys, ++sIndex = 1 gives 2 and ++sIndex = 9 gives 1.
			mIndex = ++sIndex % ((sAllowRuntimeKeysUpdate ? mKeys : KEYS).Length - 1) + 1;

			mFake  = value;
			// XOR with the selected key. Reading XORs again with the same key to recover the
			// value.
			mValue = value ^ (sAllowRuntimeKeysUpdate ? mKeys : KEYS)[mIndex];
		}

		// Automatically update the key assignments on initialization
		static intProtected()
		{
			// Starting keys only; they are replaced by random ones when sOverrideKeysAutomatically
			// is set.
			KEYS = new int[10]
			{
			-853582278,
			166158932,
			1638028605,
			-1317307935,
			102899578,
			-1268434904,
			1201506340,
			-1379707577,
			999048778,
			641043819
			};
			if (sOverrideKeysAutomatically)
			{
				PrivateUpdateKeys();
			}
		}

		/// <summary>
		/// Randomize Keys once. Use this on login!
		/// Warning: UpdateKeys On Diferent Devices Runtime May Desynchronize values
		/// </summary>
		public static void UpdateKeys()
		{
			// Refused unless instances hold their own key copies, since they would otherwise
			// decode with replaced keys.
			if (sAllowRuntimeKeysUpdate)
			{
				PrivateUpdateKeys();
			}
			else
			{
				Debug.LogWarning("Runtime keys modification is disabled! Enable it within the script of " + typeof(intProtected));
			}
		}

		/// <summary>
		/// Randomizes keys
		/// </summary>
		private static void PrivateUpdateKeys()
		{
			byte[] randomBytes = new byte[128 * KEYS.Length];
			new System.Security.Cryptography.RNGCryptoServiceProvider().GetBytes(randomBytes);

			for (int i = 0; i < KEYS.Length; i++)
			{
				// ToInt32 reads the first 4 bytes of each 128-byte block. Slot 0 is forced to zero
				// and is skipped by the rotation.
				KEYS[i] = i == 0 ? 0 : BitConverter.ToInt32(randomBytes, i * 128);
			}
		}

		#region Math Operations With KEYS
		/// <summary>
		/// Smart KEYS accessor. Automatically returns a KEYS value based on assignation.
		/// Can be used for updating the KEYS in real time.
		/// </summary>
		/// <value>The available salt keys</value>
		int[] Keys
		{
			get
			{
				return sAllowRuntimeKeysUpdate ? this.mKeys : intProtected.KEYS;
			}
		}

		/// <summary>
		/// Check if the fake assigned value has a different value than the private one,
		/// and if it's so the value has been editted in memory.
		/// </summary>
		/// <param name="key">Key.</param>
		private void CheckFakeChange(int key)
		{
			// mValue XOR the current key must equal mFake. A mismatch is reported only while
			// detection is enabled.
			if ((this.mFake != (mValue ^ key)) 
        		&& CheatDetector.IsDetectingMemoryModifcation)
			{
				CheatDetector.DetectMemoryModification(this.GetType());
			}
		}


		/// <summary>
		/// Gets the key based on the internal incrementer.
		/// </summary>
		private int GetKey(bool onSet = false)
		{
			if (onSet)
			{
				// Only writes advance the index, wrapping from 9 back to 1 with 10 keys.
				mIndex = mIndex % (Keys.Length - 1) + 1;
			}
			return Keys [mIndex];
		}

		/// <summary>
		/// Unprotected value accessor. Encodes and Decodes automatically for programming reference.
		/// Try to use as least as possible on lower end hardware.
		/// </summary>
		/// <value>The encapsulated type value.</value>
		private int Unprotected
		{
			get
			{
				CheckFakeChange(GetKey(false));

				// Decodes with the same key the check used, without advancing the index.
				return mValue ^ GetKey(false);
			}

			set
			{
				// mFake and mValue are written together because every read compares them.
				mFake  = value;
				mValue = value ^ GetKey(onSet: true);
			}
		}
		#endregion

		#region Value Accessors and Mutators
		/// <summary>
		/// Actual struct value for usage in the game.
		/// </summary>
		/// <value>The value of the type.</value>
		public int Value
		{
			get
			{
				// Same check, then an extra XOR with slot 0, the slot the rotation never selects.
				CheckFakeChange(GetKey(false));

				// Checks have been made, return value.
				return mValue ^ GetKey(false) ^ Keys[0];
			}

			set
			{
				Unprotected = value;
			}
		}
        #endregion

		#region System Methods
		/// <summary>
		/// Returns a value indicating whether the value of this instance is equal to the
		/// value of the specified <see cref="intProtected"/> instance. 
		/// </summary>
		/// <param name="obj">
		/// An <see cref="System.Object"/> to compare to this instance.
		/// </param>
		/// <returns>
		/// A <see cref="System.Int32"/>: zero if <c>obj.Value</c> is equal
		/// to the current instance, greater than zero if it is greater than
		/// the current instance and less than zero if is less than the current
		/// instance.
		/// </returns>
		/// <exception cref="System.ArgumentException">
		/// <c>obj</c> is not an <see cref="intProtected"/>.
		/// </exception>
		public int CompareTo(intProtected obj)
		{
			// Compares decoded values, so equal values compare as equal regardless of key.
			return Unprotected.CompareTo(obj.Unprotected);
		}

		/// <summary>
		/// Determines whether the specified <see cref="intProtected"/> object is equal to
		/// the obscured value of the current <see cref="intProtected"/>.
		/// </summary>
		/// <param name="obj">The <see cref="System.Object"/> to compare with the current <see cref="intProtected"/>.
		/// An int or another intProtected value.</param>
		public int CompareTo(object obj)
		{
			// A null or any other type, including a plain int, throws.
			if (obj is intProtected)
			{
				return CompareTo((intProtected)obj);
			}

			throw new ArgumentException("obj is not an intProtected");
		}

		/// <summary>
		/// Determines whether the specified <see cref="intProtected"/> object is equal to
		/// the current <see cref="intProtected"/> object.
		/// </summary>
		/// <param name="obj">The <see cref="intProtected"/> object to compare with the current object.</param>
		public bool Equals(intProtected obj)
		{
			return Unprotected == obj.Unprotected;
		}

		/// <summary>
		/// Determines whether the specified <see cref="intProtected"/> object is equal to the object.
		/// </summary>
		/// <param name="obj">The object to compare.</param>
		public override bool Equals(object obj)
		{
			// A null or another type returns false.
			return obj is intProtected ? Unprotected == ((intProtected)obj).Unprotected : false;
		}

		/// <summary>
		/// Serves as a hash function for an <see cref="intProtected"/> object, based on the unprotected value.
		/// </summary>
		public override int GetHashCode()
		{
			// Hash of the decoded value, so equal values hash alike.
			return Unprotected.GetHashCode();
		}

		/// <summary>
		/// Return the obscured value as a int (string).
		/// </summary>
		public override string ToString()
		{
			return Unprotected.ToString();
		}

		/// <summary>
		/// Converts the obscured value to a string value with a specified culture-specific format.
		/// </summary>
		public string ToString(IFormatProvider provider)
		{
			return Unprotected.ToString(provider);
		}

		/// <summary>
		/// Converts the obscured value to a string value with a specified format.
		/// </summary>
		public string ToString(string format)
		{
			return Unprotected.ToString(format);
		}

		/// <summary>
		/// Converts the obscured value to a string value with a specified format and culture-specific format information.
		/// </summary>
		public string ToString(string format, IFormatProvider provider)
		{
			return Unprotected.ToString(format, provider);
		}


		/// <summary>
		/// Converts the string representation of a number to its obscured 32-bit signed integer equivalent.
		/// </summary>
		public static intProtected Parse(string s)
		{
			// Format, overflow and null errors from Int32.Parse propagate. A successful parse
			// advances sIndex.
			return new intProtected(Int32.Parse(s));
		}

		/// <summary>
		/// Converts the string representation of a number in a specified culture-specific format to its obscured 32-bit signed integer equivalent.
		/// </summary>
		public static intProtected Parse(string s, IFormatProvider provider)
		{
			return new intProtected(Int32.Parse(s, provider));
		}

		/// <summary>
		/// Converts the string representation of a number in a specified style to its obscured 32-bit signed integer equivalent.
		/// </summary>
		public static intProtected Parse(string s, System.Globalization.NumberStyles style)
		{
			return new intProtected(Int32.Parse(s, style));
		}

		/// <summary>
		/// Converts the string representation of a number in a specified style and culture-specific format to its obscured 32-bit signed integer equivalent.
		/// </summary>
		public static intProtected Parse(string s, System.Globalization.NumberStyles style, IFormatProvider provider)
		{
			return new intProtected(Int32.Parse(s, style, provider));
		}
		#endregion System Methods


		#region Operators
		public static implicit operator intProtected(int obj)
		{
			return new intProtected(obj);
		}

		public static implicit operator int(intProtected obj)
		{
			// Each conversion runs the modification check.
			return obj.Unprotected;
		}

		public static intProtected operator ++(intProtected obj)
		{
			// Operates on a copy. The returned copy holds the new value encoded with the next key.
			++obj.Unprotected;
			return obj;
		}

		public static intProtected operator --(intProtected obj)
		{
			--obj.Unprotected;
			return obj;
		}

		public static intProtected operator !(intProtected obj)
		{
			// -(x + 1) equals ~x in two's complement: !5 gives -6 and !-1 gives 0. For
			// int.MaxValue the addition wraps in the default unchecked context, and the result is
			// int.MinValue.
			obj.Unprotected = -(obj.Unprotected + 1);
			return obj;
		}
		#endregion
	}

	/// <summary>
	/// Long wrapper. It works like intProtected with a 64-bit XOR.
	/// </summary>
	[Serializable]
	public struct longProtected : IComparable, IFormattable, IComparable<longProtected>, IEquatable<longProtected>
	{

		/// <summary>
		/// Array of keys that obfuscates the value. You can change their values and have multiple
		/// XOR values per value, to avoid hackers have an easy time.
		/// </summary>
		static readonly long[] KEYS;

		/// <summary>
		/// Index of the keys to cycle through. I made it an integer, so it may exceed the cycle of [ keysArray.lenght ], 
		/// meaning you can specifically target which key to use. Useful for internal per device salt strings.
		/// Make sure to allways have this as a value % KEYS.length
		/// </summary>
		static int sIndex = 0;

		/// <summary>
		/// This will generate the KEYS array when the struct is initialized.
		/// </summary>
		static bool sOverrideKeysAutomatically = true;

		/// <summary>
		/// Enables value access outside the object, allowing you to change the KEYS value in real time.
		/// </summary>
		static bool sAllowRuntimeKeysUpdate = false;


		/// <summary>
		/// A array with obfuscation keys that never repeat on this variable's lifetime.
		/// </summary>
		long[] mKeys;

		/// <summary>
		/// The cycle index of the currently used key.
		/// </summary>
		int mIndex;

		/// <summary>
		/// Value obfuscated with a XOR swap between two keys.
		/// </summary>
		[SerializeField]
		long mValue;

		/// <summary>
		/// The fake member that will be inspected via memory.
		/// </summary>
		[SerializeField]
		long mFake;

		// CTOR Initialize the keys and set this[0] as valueKey
		longProtected(long value)
		{
			// A per-instance key snapshot lets existing values survive a later key replacement.
			if (sAllowRuntimeKeysUpdate)
			{
				mKeys = new long[KEYS.Length];
				KEYS.CopyTo(mKeys, 0);
			}
			else
			{
				mKeys = null;
			}

			// Index in 1..Length-1, skipping slot 0.
			mIndex = ++sIndex % ((sAllowRuntimeKeysUpdate ? mKeys : KEYS).Length - 1) + 1;

			mFake = value;
			// XOR with the selected key. The same XOR on read restores the value.
			mValue = value ^ (sAllowRuntimeKeysUpdate ? mKeys : KEYS)[mIndex];
		}

		// Automatically update the key assignments on initialization
		static longProtected()
		{
			// Starting keys only; they are replaced by random 64-bit keys when
			// sOverrideKeysAutomatically is set.
			KEYS = new long[10]
			{
			-853582278,
			166158932,
			1638028605,
			-1317307935,
			102899578,
			-1268434904,
			1201506340,
			-1379707577,
			999048778,
			641043819
			};
			if (sOverrideKeysAutomatically)
			{
				PrivateUpdateKeys();
			}
		}

		/// <summary>
		/// Randomize Keys once. Use this on login!
		/// Warning: UpdateKeys On Diferent Devices Runtime May Desynchronize values
		/// </summary>
		public static void UpdateKeys()
		{
			// Refused unless instances hold their own key copies.
			if (sAllowRuntimeKeysUpdate)
			{
				PrivateUpdateKeys();
			}
			else
			{
				Debug.LogWarning("Runtime keys modification is disabled! Enable it within the script of " + typeof(longProtected));
			}
		}

		/// <summary>
		/// Randomizes keys
		/// </summary>
		private static void PrivateUpdateKeys()
		{
			byte[] randomBytes = new byte[128 * KEYS.Length];
			new System.Security.Cryptography.RNGCryptoServiceProvider().GetBytes(randomBytes);

			for (int i = 0; i < KEYS.Length; i++)
			{
				// ToInt64 reads the first 8 bytes of each 128-byte block. Slot 0 is forced to
				// zero.
				KEYS[i] = i == 0 ? 0 : BitConverter.ToInt64(randomBytes, i * 128);
			}
		}

		#region Math Operations With KEYS
		/// <summary>
		/// Smart KEYS accessor. Automatically returns a KEYS value based on assignation.
		/// Can be used for updating the KEYS in real time.
		/// </summary>
		/// <value>The available salt keys</value>
		long[] Keys
		{
			get
			{
				return sAllowRuntimeKeysUpdate ? this.mKeys : longProtected.KEYS;
			}
		}

		/// <summary>
		/// Check if the fake assigned value has a different value than the private one,
		/// and if it's so the value has been editted in memory.
		/// </summary>
		/// <param name="key">Key.</param>
		private void CheckFakeChange(long key)
		{
			// Decoded mValue must equal mFake. A mismatch is reported only while detection is
			// enabled.
			if ((this.mFake != (mValue ^ key))
					&& CheatDetector.IsDetectingMemoryModifcation)
			{
				CheatDetector.DetectMemoryModification(this.GetType());
			}
		}


		/// <summary>
		/// Gets the key based on the internal incrementer.
		/// </summary>
		private long GetKey(bool onSet = false)
		{
			if (onSet)
			{
				// Only writes advance the index. Reads reuse the key the last write used.
				mIndex = mIndex % (Keys.Length - 1) + 1;
			}
			return Keys [mIndex];
		}

		/// <summary>
		/// Unprotected value accessor. Encodes and Decodes automatically for programming reference.
		/// Try to use as least as possible on lower end hardware.
		/// </summary>
		/// <value>The encapsulated type value.</value>
		private long Unprotected
		{
			get
			{
				CheckFakeChange(GetKey(false));

				return mValue ^ GetKey(false);
			}

			set
			{
				// mFake and mValue are written together because every read compares them.
				mFake = value;
				mValue = value ^ GetKey(onSet: true);
			}
		}
		#endregion

		#region Value Accessors and Mutators
		/// <summary>
		/// Actual struct value for usage in the game.
		/// </summary>
		/// <value>The value of the type.</value>
		public long Value
		{
			get
			{
				// Same check, then an extra XOR with slot 0, which the rotation never selects.
				CheckFakeChange(GetKey(false));

				// Checks have been made, return value.
				return mValue ^ GetKey(false) ^ Keys[0];
			}

			set
			{
				Unprotected = value;
			}
		}
        #endregion

		#region System Methods
		/// <summary>
		/// Returns a value indicating whether the value of this instance is equal to the
		/// value of the specified <see cref="longProtected"/> instance. 
		/// </summary>
		/// <param name="obj">
		/// An <see cref="System.Object"/> to compare to this instance.
		/// </param>
		/// <returns>
		/// A <see cref="System.Int32"/>: zero if <c>obj.Value</c> is equal
		/// to the current instance, greater than zero if it is greater than
		/// the current instance and less than zero if is less than the current
		/// instance.
		/// </returns>
		/// <exception cref="System.ArgumentException">
		/// <c>obj</c> is not an <see cref="longProtected"/>.
		/// </exception>
		public int CompareTo(longProtected obj)
		{
			// Compares decoded values.
			return Unprotected.CompareTo(obj.Unprotected);
		}

		/// <summary>
		/// Determines whether the specified <see cref="longProtected"/> object is equal to
		/// the obscured value of the current <see cref="longProtected"/>.
		/// </summary>
		/// <param name="obj">The <see cref="System.Object"/> to compare with the current <see cref="longProtected"/>.
		/// An int or another longProtected value.</param>
		public int CompareTo(object obj)
		{
			// A null or any other type, including a plain long, throws.
			if (obj is longProtected)
			{
				return CompareTo((longProtected)obj);
			}

			throw new ArgumentException("obj is not an longProtected");
		}

		/// <summary>
		/// Determines whether the specified <see cref="longProtected"/> object is equal to
		/// the current <see cref="longProtected"/> object.
		/// </summary>
		/// <param name="obj">The <see cref="longProtected"/> object to compare with the current object.</param>
		public bool Equals(longProtected obj)
		{
			return Unprotected == obj.Unprotected;
		}

		/// <summary>
		/// Determines whether the specified <see cref="longProtected"/> object is equal to the object.
		/// </summary>
		/// <param name="obj">The object to compare.</param>
		public override bool Equals(object obj)
		{
			// A null or another type returns false.
			return obj is longProtected ? Unprotected == ((longProtected) obj).Unprotected : false;
		}

		/// <summary>
		/// Serves as a hash function for an <see cref="longProtected"/> object, based on the unprotected value.
		/// </summary>
		public override int GetHashCode()
		{
			return Unprotected.GetHashCode();
		}

		/// <summary>
		/// Return the obscured value as a long (string).
		/// </summary>
		public override string ToString()
		{
			return Unprotected.ToString();
		}

		/// <summary>
		/// Converts the obscured value to a string value with a specified culture-specific format.
		/// </summary>
		public string ToString(IFormatProvider provider)
		{
			return Unprotected.ToString(provider);
		}

		/// <summary>
		/// Converts the obscured value to a string value with a specified format.
		/// </summary>
		public string ToString(string format)
		{
			return Unprotected.ToString(format);
		}

		/// <summary>
		/// Converts the obscured value to a string value with a specified format and culture-specific format information.
		/// </summary>
		public string ToString(string format, IFormatProvider provider)
		{
			return Unprotected.ToString(format, provider);
		}


		/// <summary>
		/// Converts the string representation of a number to its obscured 64-bit signed integer equivalent.
		/// </summary>
		public static longProtected Parse(string s)
		{
			// Parse errors propagate. A successful parse advances sIndex.
			return new longProtected(Int64.Parse(s));
		}

		/// <summary>
		/// Converts the string representation of a number in a specified culture-specific format to its obscured 64-bit signed integer equivalent.
		/// </summary>
		public static longProtected Parse(string s, IFormatProvider provider)
		{
			return new longProtected(Int64.Parse(s, provider));
		}

		/// <summary>
		/// Converts the string representation of a number in a specified style to its obscured 64-bit signed integer equivalent.
		/// </summary>
		public static longProtected Parse(string s, System.Globalization.NumberStyles style)
		{
			return new longProtected(Int64.Parse(s, style));
		}

		/// <summary>
		/// Converts the string representation of a number in a specified style and culture-specific format to its obscured 64-bit signed integer equivalent.
		/// </summary>
		public static longProtected Parse(string s, System.Globalization.NumberStyles style, IFormatProvider provider)
		{
			return new longProtected(Int64.Parse(s, style, provider));
		}
		#endregion System Methods


		#region Operators
		public static implicit operator longProtected(long obj)
		{
			return new longProtected(obj);
		}

		public static implicit operator long(longProtected obj)
		{
			return obj.Unprotected;
		}

		public static longProtected operator ++(longProtected obj)
		{
			// Operates on a copy that is re-encoded with the next key and returned.
			++obj.Unprotected;
			return obj;
		}

		public static longProtected operator --(longProtected obj)
		{
			--obj.Unprotected;
			return obj;
		}

		public static longProtected operator !(longProtected obj)
		{
			// -(x + 1) equals ~x; !0 gives -1. long.MaxValue wraps to long.MinValue in the default
			// unchecked context.
			obj.Unprotected = -(obj.Unprotected + 1);
			return obj;
		}
		#endregion
	}

	/// <summary>
	/// Sbyte wrapper using a plain XOR with the selected key.
	/// </summary>
	[Serializable]
	public struct sbyteProtected : IComparable, IFormattable, IComparable<sbyteProtected>, IEquatable<sbyteProtected>
	{

		/// <summary>
		/// Array of keys that obfuscates the value. You can change their values and have multiple
		/// XOR values per value, to avoid hackers have an easy time.
		/// </summary>
		static readonly sbyte[] KEYS;

		/// <summary>
		/// Index of the keys to cycle through. I made it an integer, so it may exceed the cycle of [ keysArray.lenght ], 
		/// meaning you can specifically target which key to use. Useful for internal per device salt strings.
		/// Make sure to allways have this as a value % KEYS.length
		/// </summary>
		static int sIndex = 0;

		/// <summary>
		/// This will generate the KEYS array when the struct is initialized.
		/// </summary>
		static bool sOverrideKeysAutomatically = true;

		/// <summary>
		/// Enables value access outside the object, allowing you to change the KEYS value in real time.
		/// </summary>
		static bool sAllowRuntimeKeysUpdate = false;


		/// <summary>
		/// A array with obfuscation keys that never repeat on this variable's lifetime.
		/// </summary>
		sbyte[] mKeys;

		/// <summary>
		/// The cycle index of the currently used key.
		/// </summary>
		int mIndex;

		/// <summary>
		/// Value obfuscated with a XOR swap between two keys.
		/// </summary>
		[SerializeField]
		sbyte mValue;

		/// <summary>
		/// The fake member that will be inspected via memory.
		/// </summary>
		[SerializeField]
		sbyte mFake;

		// CTOR Initialize the keys and set this[0] as valueKey
		sbyteProtected(sbyte value)
		{
			// A per-instance key snapshot lets existing values survive a later key replacement.
			if (sAllowRuntimeKeysUpdate)
			{
				mKeys = new sbyte[KEYS.Length];
				KEYS.CopyTo(mKeys, 0);
			}
			else
			{
				mKeys = null;
			}

			// Index in 1..Length-1, skipping slot 0.
			mIndex = ++sIndex % ((sAllowRuntimeKeysUpdate ? mKeys : KEYS).Length - 1) + 1;

			mFake = value;
			// sbyte ^ sbyte is computed as int, so the cast is required. The low 8 bits hold the
			// XOR of the two bytes.
			mValue = (sbyte)(value ^ (sAllowRuntimeKeysUpdate ? mKeys : KEYS)[mIndex]);
		}

		// Automatically update the key assignments on initialization
		static sbyteProtected()
		{
			// Starting keys only; they are replaced by random bytes when
			// sOverrideKeysAutomatically is set.
			KEYS = new sbyte[10]
			{
			(sbyte)119,
			(sbyte)-19,
			(sbyte)85,
			(sbyte)-58,
			(sbyte)60,
			(sbyte)-6,
			(sbyte)-128,
			(sbyte)112,
			(sbyte)-24,
			(sbyte)-31
			};
			if (sOverrideKeysAutomatically)
			{
				PrivateUpdateKeys();
			}
		}

		/// <summary>
		/// Randomize Keys once. Use this on login!
		/// Warning: UpdateKeys On Diferent Devices Runtime May Desynchronize values
		/// </summary>
		public static void UpdateKeys()
		{
			// Refused unless instances hold their own key copies.
			if (sAllowRuntimeKeysUpdate)
			{
				PrivateUpdateKeys();
			}
			else
			{
				Debug.LogWarning("Runtime keys modification is disabled! Enable it within the script of " + typeof(sbyteProtected));
			}
		}

		/// <summary>
		/// Randomizes keys
		/// </summary>
		private static void PrivateUpdateKeys()
		{
			byte[] randomBytes = new byte[128 * KEYS.Length];
			new System.Security.Cryptography.RNGCryptoServiceProvider().GetBytes(randomBytes);

			for (int i = 0; i < KEYS.Length; i++)
			{
				// Takes the first byte of each 128-byte block and reinterprets it in the default
				// unchecked context, so 200 becomes -56. Slot 0 is forced to zero.
				KEYS[i] = i == 0 ? (sbyte)0 : (sbyte)randomBytes[i * 128];
			}
		}

		#region Math Operations With KEYS
		/// <summary>
		/// Smart KEYS accessor. Automatically returns a KEYS value based on assignation.
		/// Can be used for updating the KEYS in real time.
		/// </summary>
		/// <value>The available salt keys</value>
		sbyte[] Keys
		{
			get
			{
				return sAllowRuntimeKeysUpdate ? this.mKeys : sbyteProtected.KEYS;
			}
		}

		/// <summary>
		/// Check if the fake assigned value has a different value than the private one,
		/// and if it's so the value has been editted in memory.
		/// </summary>
		/// <param name="key">Key.</param>
		private void CheckFakeChange(sbyte key)
		{
			// The cast keeps the comparison on 8 bits, matching how mValue was stored.
			if ((this.mFake != (sbyte)(mValue ^ key))
					&& CheatDetector.IsDetectingMemoryModifcation)
			{
				CheatDetector.DetectMemoryModification(this.GetType());
			}
		}


		/// <summary>
		/// Gets the key based on the internal incrementer.
		/// </summary>
		private sbyte GetKey(bool onSet = false)
		{
			if (onSet)
			{
				// Only writes advance the index, wrapping from 9 back to 1 with 10 keys.
				mIndex = mIndex % (Keys.Length - 1) + 1;
			}
			return Keys [mIndex];
		}

		/// <summary>
		/// Unprotected value accessor. Encodes and Decodes automatically for programming reference.
		/// Try to use as least as possible on lower end hardware.
		/// </summary>
		/// <value>The encapsulated type value.</value>
		private sbyte Unprotected
		{
			get
			{
				CheckFakeChange(GetKey(false));

				// Decodes with the same key the check used.
				return (sbyte)(mValue ^ GetKey(false));
			}

			set
			{
				// mFake and mValue are written together because every read compares them.
				mFake = value;
				mValue = (sbyte)(value ^ GetKey(onSet: true));
			}
		}
		#endregion

		#region Value Accessors and Mutators
		/// <summary>
		/// Actual struct value for usage in the game.
		/// </summary>
		/// <value>The value of the type.</value>
		public sbyte Value
		{
			get
			{
				// Same check, then an extra XOR with slot 0, which the rotation never selects.
				CheckFakeChange(GetKey(false));

				// Checks have been made, return value.
				return (sbyte)(mValue ^ GetKey(false) ^ Keys[0]);
			}

			set
			{
				Unprotected = value;
			}
		}
        #endregion

		#region System Methods
		/// <summary>
		/// Returns a value indicating whether the value of this instance is equal to the
		/// value of the specified <see cref="sbyteProtected"/> instance. 
		/// </summary>
		/// <param name="obj">
		/// An <see cref="System.Object"/> to compare to this instance.
		/// </param>
		/// <returns>
		/// A <see cref="System.Int32"/>: zero if <c>obj.Value</c> is equal
		/// to the current instance, greater than zero if it is greater than
		/// the current instance and less than zero if is less than the current
		/// instance.
		/// </returns>
		/// <exception cref="System.ArgumentException">
		/// <c>obj</c> is not an <see cref="sbyteProtected"/>.
		/// </exception>
		public int CompareTo(sbyteProtected obj)
		{
			// Compares decoded values.
			return Unprotected.CompareTo(obj.Unprotected);
		}

		/// <summary>
		/// Determines whether the specified <see cref="sbyteProtected"/> object is equal to
		/// the obscured value of the current <see cref="sbyteProtected"/>.
		/// </summary>
		/// <param name="obj">The <see cref="System.Object"/> to compare with the current <see cref="sbyteProtected"/>.
		/// An int or another sbyteProtected value.</param>
		public int CompareTo(object obj)
		{
			// A null or any other type, including a plain sbyte, throws.
			if (obj is sbyteProtected)
			{
				return CompareTo((sbyteProtected)obj);
			}

			throw new ArgumentException("obj is not an sbyteProtected");
		}

		/// <summary>
		/// Determines whether the specified <see cref="sbyteProtected"/> object is equal to
		/// the current <see cref="sbyteProtected"/> object.
		/// </summary>
		/// <param name="obj">The <see cref="sbyteProtected"/> object to compare with the current object.</param>
		public bool Equals(sbyteProtected obj)
		{
			return Unprotected == obj.Unprotected;
		}

		/// <summary>
		/// Determines whether the specified <see cref="sbyteProtected"/> object is equal to the object.
		/// </summary>
		/// <param name="obj">The object to compare.</param>
		public override bool Equals(object obj)
		{
			// A null or another type returns false.
			return obj is sbyteProtected ? Unprotected == ((sbyteProtected) obj).Unprotected : false;
		}

		/// <summary>
		/// Serves as a hash function for an <see cref="sbyteProtected"/> object, based on the unprotected value.
		/// </summary>
		public override int GetHashCode()
		{
			return Unprotected.GetHashCode();
		}

		/// <summary>
		/// Return the obscured value as a sbyte (string).
		/// </summary>
		public override string ToString()
		{
			return Unprotected.ToString();
		}

		/// <summary>
		/// Converts the obscured value to a string value with a specified culture-specific format.
		/// </summary>
		public string ToString(IFormatProvider provider)
		{
			return Unprotected.ToString(provider);
		}

		/// <summary>
		/// Converts the obscured value to a string value with a specified format.
		/// </summary>
		public string ToString(string format)
		{
			return Unprotected.ToString(format);
		}

		/// <summary>
		/// Converts the obscured value to a string value with a specified format and culture-specific format information.
		/// </summary>
		public string ToString(string format, IFormatProvider provider)
		{
			return Unprotected.ToString(format, provider);
		}


		/// <summary>
		/// Converts the string representation of a number to its obscured 8-bit signed integer equivalent.
		/// </summary>
		public static sbyteProtected Parse(string s)
		{
			// Values outside -128..127 make SByte.Parse throw an OverflowException. A successful
			// parse advances sIndex.
			return new sbyteProtected(SByte.Parse(s));
		}

		/// <summary>
		/// Converts the string representation of a number in a specified culture-specific format to its obscured 8-bit signed integer equivalent.
		/// </summary>
		public static sbyteProtected Parse(string s, IFormatProvider provider)
		{
			return new sbyteProtected(SByte.Parse(s, provider));
		}

		/// <summary>
		/// Converts the string representation of a number in a specified style to its obscured 8-bit signed integer equivalent.
		/// </summary>
		public static sbyteProtected Parse(string s, System.Globalization.NumberStyles style)
		{
			return new sbyteProtected(SByte.Parse(s, style));
		}

		/// <summary>
		/// Converts the string representation of a number in a specified style and culture-specific format to its obscured 8-bit signed integer equivalent.
		/// </summary>
		public static sbyteProtected Parse(string s, System.Globalization.NumberStyles style, IFormatProvider provider)
		{
			return new sbyteProtected(SByte.Parse(s, style, provider));
		}
		#endregion System Methods


		#region Operators
		public static implicit operator sbyteProtected(sbyte obj)
		{
			return new sbyteProtected(obj);
		}

		public static implicit operator sbyte(sbyteProtected obj)
		{
			return obj.Unprotected;
		}

		public static sbyteProtected operator ++(sbyteProtected obj)
		{
			// Operates on a copy that is re-encoded with the next key and returned.
			++obj.Unprotected;
			return obj;
		}

		public static sbyteProtected operator --(sbyteProtected obj)
		{
			--obj.Unprotected;
			return obj;
		}

		public static sbyteProtected operator !(sbyteProtected obj)
		{
			// Adding 1L widens to long, so 127 + 1 cannot overflow. !127 gives -128, and !-128
			// gives 127.
			obj.Unprotected = (sbyte)(-(obj.Unprotected + 1L));
			return obj;
		}
		#endregion
	}
	/// <summary>
	/// Short wrapper using a plain XOR with the selected key.
	/// </summary>
	[Serializable]
	public struct shortProtected : IComparable, IFormattable, IComparable<shortProtected>, IEquatable<shortProtected>
	{

		/// <summary>
		/// Array of keys that obfuscates the value. You can change their values and have multiple
		/// XOR values per value, to avoid hackers have an easy time.
		/// </summary>
		static readonly short[] KEYS;

		/// <summary>
		/// Index of the keys to cycle through. I made it an integer, so it may exceed the cycle of [ keysArray.lenght ], 
		/// meaning you can specifically target which key to use. Useful for internal per device salt strings.
		/// Make sure to allways have this as a value % KEYS.length
		/// </summary>
		static int sIndex = 0;

		/// <summary>
		/// This will generate the KEYS array when the struct is initialized.
		/// </summary>
		static bool sOverrideKeysAutomatically = true;

		/// <summary>
		/// Enables value access outside the object, allowing you to change the KEYS value in real time.
		/// </summary>
		static bool sAllowRuntimeKeysUpdate = false;


		/// <summary>
		/// A array with obfuscation keys that never repeat on this variable's lifetime.
		/// </summary>
		short[] mKeys;

		/// <summary>
		/// The cycle index of the currently used key.
		/// </summary>
		int mIndex;

		/// <summary>
		/// Value obfuscated with a XOR swap between two keys.
		/// </summary>
		[SerializeField]
		short mValue;

		/// <summary>
		/// The fake member that will be inspected via memory.
		/// </summary>
		[SerializeField]
		short mFake;

		// CTOR Initialize the keys and set this[0] as valueKey
		shortProtected(short value)
		{
			// A per-instance key snapshot lets existing values survive a later key replacement.
			if (sAllowRuntimeKeysUpdate)
			{
				mKeys = new short[KEYS.Length];
				KEYS.CopyTo(mKeys, 0);
			}
			else
			{
				mKeys = null;
			}

			// Index in 1..Length-1, skipping slot 0.
			mIndex = ++sIndex % ((sAllowRuntimeKeysUpdate ? mKeys : KEYS).Length - 1) + 1;

			mFake = value;
			// short ^ short is computed as int, so the cast back keeps the low 16 bits.
			mValue = (short)(value ^ (sAllowRuntimeKeysUpdate ? mKeys : KEYS)[mIndex]);
		}

		// Automatically update the key assignments on initialization
		static shortProtected()
		{
			// Starting keys only; they are replaced by random keys when sOverrideKeysAutomatically
			// is set.
			KEYS = new short[10]
			{
			(short)-28545,
			(short)8890,
			(short)658,
			(short)-23999,
			(short)2231,
			(short)23136,
			(short)15852,
			(short)299,
			(short)18372,
			(short)16768
			};
			if (sOverrideKeysAutomatically)
			{
				PrivateUpdateKeys();
			}
		}

		/// <summary>
		/// Randomize Keys once. Use this on login!
		/// Warning: UpdateKeys On Diferent Devices Runtime May Desynchronize values
		/// </summary>
		public static void UpdateKeys()
		{
			// Refused unless instances hold their own key copies.
			if (sAllowRuntimeKeysUpdate)
			{
				PrivateUpdateKeys();
			}
			else
			{
				Debug.LogWarning("Runtime keys modification is disabled! Enable it within the script of " + typeof(shortProtected));
			}
		}

		/// <summary>
		/// Randomizes keys
		/// </summary>
		private static void PrivateUpdateKeys()
		{
			byte[] randomBytes = new byte[128 * KEYS.Length];
			new System.Security.Cryptography.RNGCryptoServiceProvider().GetBytes(randomBytes);

			for (int i = 0; i < KEYS.Length; i++)
			{
				// ToInt16 reads the first 2 bytes of each 128-byte block. Slot 0 is forced to
				// zero.
				KEYS[i] = i == 0 ? (short)0 : BitConverter.ToInt16(randomBytes, i * 128);
			}
		}

		#region Math Operations With KEYS
		/// <summary>
		/// Smart KEYS accessor. Automatically returns a KEYS value based on assignation.
		/// Can be used for updating the KEYS in real time.
		/// </summary>
		/// <value>The available salt keys</value>
		short[] Keys
		{
			get
			{
				return sAllowRuntimeKeysUpdate ? this.mKeys : shortProtected.KEYS;
			}
		}

		/// <summary>
		/// Check if the fake assigned value has a different value than the private one,
		/// and if it's so the value has been editted in memory.
		/// </summary>
		/// <param name="key">Key.</param>
		private void CheckFakeChange(short key)
		{
			// The cast keeps the comparison on 16 bits, matching the stored mValue.
			if ((this.mFake != (short)(mValue ^ key))
					&& CheatDetector.IsDetectingMemoryModifcation)
			{
				CheatDetector.DetectMemoryModification(this.GetType());
			}
		}


		/// <summary>
		/// Gets the key based on the internal incrementer.
		/// </summary>
		private short GetKey(bool onSet = false)
		{
			if (onSet)
			{
				// Only writes advance the index. Reads reuse the key the last write used.
				mIndex = mIndex % (Keys.Length - 1) + 1;
			}
			return Keys [mIndex];
		}

		/// <summary>
		/// Unprotected value accessor. Encodes and Decodes automatically for programming reference.
		/// Try to use as least as possible on lower end hardware.
		/// </summary>
		/// <value>The encapsulated type value.</value>
		private short Unprotected
		{
			get
			{
				CheckFakeChange(GetKey(false));

				// Decodes with the same key the check used.
				return (short)(mValue ^ GetKey(false));
			}

			set
			{
				// mFake and mValue are written together because every read compares them.
				mFake = value;
				mValue = (short)(value ^ GetKey(onSet: true));
			}
		}
		#endregion

		#region Value Accessors and Mutators
		/// <summary>
		/// Actual struct value for usage in the game.
		/// </summary>
		/// <value>The value of the type.</value>
		/// - No get, because it makes no sense to have it..
		public short Value
		{

			// Value has only a setter. Reading goes through the implicit conversion, CompareTo or
			// ToString.
			set
			{
				Unprotected = value;
			}
		}
        #endregion

		#region System Methods
		/// <summary>
		/// Returns a value indicating whether the value of this instance is equal to the
		/// value of the specified <see cref="shortProtected"/> instance. 
		/// </summary>
		/// <param name="obj">
		/// An <see cref="System.Object"/> to compare to this instance.
		/// </param>
		/// <returns>
		/// A <see cref="System.Int32"/>: zero if <c>obj.Value</c> is equal
		/// to the current instance, greater than zero if it is greater than
		/// the current instance and less than zero if is less than the current
		/// instance.
		/// </returns>
		/// <exception cref="System.ArgumentException">
		/// <c>obj</c> is not an <see cref="shortProtected"/>.
		/// </exception>
		public int CompareTo(shortProtected obj)
		{
			// Compares decoded values.
			return Unprotected.CompareTo(obj.Unprotected);
		}

		/// <summary>
		/// Determines whether the specified <see cref="shortProtected"/> object is equal to
		/// the obscured value of the current <see cref="shortProtected"/>.
		/// </summary>
		/// <param name="obj">The <see cref="System.Object"/> to compare with the current <see cref="shortProtected"/>.
		/// An int or another shortProtected value.</param>
		public int CompareTo(object obj)
		{
			// A null or any other type, including a plain short, throws.
			if (obj is shortProtected)
			{
				return CompareTo((shortProtected)obj);
			}

			throw new ArgumentException("obj is not an shortProtected");
		}

		/// <summary>
		/// Determines whether the specified <see cref="shortProtected"/> object is equal to
		/// the current <see cref="shortProtected"/> object.
		/// </summary>
		/// <param name="obj">The <see cref="shortProtected"/> object to compare with the current object.</param>
		public bool Equals(shortProtected obj)
		{
			return Unprotected == obj.Unprotected;
		}

		/// <summary>
		/// Determines whether the specified <see cref="shortProtected"/> object is equal to the object.
		/// </summary>
		/// <param name="obj">The object to compare.</param>
		public override bool Equals(object obj)
		{
			// A null or another type returns false.
			return obj is shortProtected ? Unprotected == ((shortProtected) obj).Unprotected : false;
		}

		/// <summary>
		/// Serves as a hash function for an <see cref="shortProtected"/> object, based on the unprotected value.
		/// </summary>
		public override int GetHashCode()
		{
			return Unprotected.GetHashCode();
		}

		/// <summary>
		/// Return the obscured value as a short (string).
		/// </summary>
		public override string ToString()
		{
			return Unprotected.ToString();
		}

		/// <summary>
		/// Converts the obscured value to a string value with a specified culture-specific format.
		/// </summary>
		public string ToString(IFormatProvider provider)
		{
			return Unprotected.ToString(provider);
		}

		/// <summary>
		/// Converts the obscured value to a string value with a specified format.
		/// </summary>
		public string ToString(string format)
		{
			return Unprotected.ToString(format);
		}

		/// <summary>
		/// Converts the obscured value to a string value with a specified format and culture-specific format information.
		/// </summary>
		public string ToString(string format, IFormatProvider provider)
		{
			return Unprotected.ToString(format, provider);
		}


		/// <summary>
		/// Converts the string representation of a number to its obscured 16-bit signed integer equivalent.
		/// </summary>
		public static shortProtected Parse(string s)
		{
			// Values outside -32768..32767 make Int16.Parse throw an OverflowException. A
			// successful parse advances sIndex.
			return new shortProtected(Int16.Parse(s));
		}

		/// <summary>
		/// Converts the string representation of a number in a specified culture-specific format to its obscured 16-bit signed integer equivalent.
		/// </summary>
		public static shortProtected Parse(string s, IFormatProvider provider)
		{
			return new shortProtected(Int16.Parse(s, provider));
		}

		/// <summary>
		/// Converts the string representation of a number in a specified style to its obscured 16-bit signed integer equivalent.
		/// </summary>
		public static shortProtected Parse(string s, System.Globalization.NumberStyles style)
		{
			return new shortProtected(Int16.Parse(s, style));
		}

		/// <summary>
		/// Converts the string representation of a number in a specified style and culture-specific format to its obscured 16-bit signed integer equivalent.
		/// </summary>
		public static shortProtected Parse(string s, System.Globalization.NumberStyles style, IFormatProvider provider)
		{
			return new shortProtected(Int16.Parse(s, style, provider));
		}
		#endregion System Methods


		#region Operators
		public static implicit operator shortProtected(short obj)
		{
			return new shortProtected(obj);
		}

		public static implicit operator short(shortProtected obj)
		{
			return obj.Unprotected;
		}

		public static shortProtected operator ++(shortProtected obj)
		{
			// Operates on a copy that is re-encoded with the next key and returned.
			++obj.Unprotected;
			return obj;
		}

		public static shortProtected operator --(shortProtected obj)
		{
			--obj.Unprotected;
			return obj;
		}

		public static shortProtected operator !(shortProtected obj)
		{
			// Adding 1L widens to long, so 32767 + 1 cannot overflow. !32767 gives -32768, and
			// !-32768 gives 32767.
			obj.Unprotected = (short)(-(obj.Unprotected + 1L));
			return obj;
		}
		#endregion
	}
}
