/*
 * Keeps a decimal whose three 32-bit mantissa words are XORed with a random key, beside a plain
 * copy; reads decode the value and, with detection on, report a mismatch with the copy as memory
 * modification.
 */
using System;
using UnityEngine;
using AntiCheatTools.CheatDetection;

namespace AntiCheatTools.ProtectedTypes
{
	[Serializable]
	public struct decimalProtected
	{
		static readonly decimal[] KEYS = new decimal[10];
		static int sIndex = 0;

		int mIndex;
		[SerializeField]
		decimal mValue;
		[SerializeField]
		decimal mFake;

		decimalProtected(decimal value)
		{
			mIndex = ++sIndex % KEYS.Length;
			mFake = value;
			mValue = CalcDecimal(value, KEYS[mIndex]);
		}

		static decimalProtected()
		{
			int[] bits = new int[3 * KEYS.Length];
			byte[] randomBytes = new byte[bits.Length * sizeof(int)];
			new System.Security.Cryptography.RNGCryptoServiceProvider().GetBytes(randomBytes);
			Buffer.BlockCopy(randomBytes, 0, bits, 0, randomBytes.Length);
			for (int i = 0; i < KEYS.Length; i++)
			{
				// Each key uses three random words as its mantissa, positive with scale 0; only
				// the mantissa words matter to CalcDecimal.
				KEYS[i] = new decimal(bits[i * 3], bits[i * 3 + 1], bits[i * 3 + 2], false, 0);
			}
		}

		private void CheckFakeChange(decimal key)
		{
			if (mFake != CalcDecimal(mValue, key) && CheatDetector.IsDetectingMemoryModifcation)
			{
				CheatDetector.DetectMemoryModification(this.GetType());
			}
		}

		private decimal GetKey(bool onSet = false)
		{
			if (onSet)
			{
				mIndex = (mIndex + 1) % KEYS.Length;
			}
			return KEYS[mIndex];
		}

		private decimal Unprotected
		{
			get
			{
				// Keeps a default struct, whose index-0 key is random, reading 0 rather than the
				// decoded key.
				if (mValue == 0 && mFake == 0) return 0;
				CheckFakeChange(GetKey());
				return CalcDecimal(mValue, GetKey());
			}
			set
			{
				mFake = value;
				mValue = CalcDecimal(value, GetKey(onSet: true));
			}
		}

		static decimal CalcDecimal(decimal value, decimal key)
		{
			int[] v = decimal.GetBits(value);
			int[] k = decimal.GetBits(key);
			// XORs the mantissa words and keeps the value's sign and scale word, so applying the
			// same key twice restores it: low word 5 with key 3 stores 6, and 6 ^ 3 gives 5.
			return new decimal(new int[] { v[0] ^ k[0], v[1] ^ k[1], v[2] ^ k[2], v[3] });
		}

		public override string ToString()
		{
			return Unprotected.ToString();
		}

		public static decimalProtected Parse(string s)
		{
			return new decimalProtected(Decimal.Parse(s));
		}

		public static implicit operator decimalProtected(decimal obj)
		{
			return new decimalProtected(obj);
		}

		public static implicit operator decimal(decimalProtected obj)
		{
			return obj.Unprotected;
		}

		public static decimalProtected operator ++(decimalProtected obj)
		{
			// Decimal increment throws OverflowException at decimal.MaxValue.
			++obj.Unprotected;
			return obj;
		}
	}
}
