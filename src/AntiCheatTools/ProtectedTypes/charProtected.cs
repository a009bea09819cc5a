/*
 * Keeps a char XORed with one of ten random 16-bit keys next to a plain copy; reads decode it and,
 * with detection on, report a mismatch with the copy as memory modification.
 */
using System;
using UnityEngine;
using AntiCheatTools.CheatDetection;

namespace AntiCheatTools.ProtectedTypes
{
	[Serializable]
	public struct charProtected
	{
		static readonly char[] KEYS = new char[10];
		static int sIndex = 0;

		int mIndex;
		[SerializeField]
		char mValue;
		[SerializeField]
		char mFake;

		charProtected(char value)
		{
			// Index covers 0 to 9 here, including key 0, which is random rather than zero.
			mIndex = ++sIndex % KEYS.Length;
			mFake = value;
			mValue = (char)(value ^ KEYS[mIndex]);
		}

		static charProtected()
		{
			byte[] randomBytes = new byte[KEYS.Length * sizeof(char)];
			new System.Security.Cryptography.RNGCryptoServiceProvider().GetBytes(randomBytes);
			// Twenty random bytes fill the ten two-byte keys.
			Buffer.BlockCopy(randomBytes, 0, KEYS, 0, randomBytes.Length);
		}

		private void CheckFakeChange(char key)
		{
			if (mFake != (char)(mValue ^ key) && CheatDetector.IsDetectingMemoryModifcation)
			{
				CheatDetector.DetectMemoryModification(this.GetType());
			}
		}

		private char GetKey(bool onSet = false)
		{
			if (onSet)
			{
				mIndex = (mIndex + 1) % KEYS.Length;
			}
			return KEYS[mIndex];
		}

		private char Unprotected
		{
			get
			{
				// A default struct has index 0 with a random key, so without this check it would
				// decode to that key and fail the copy check; any all-zero pair reads as the zero
				// char.
				if (mValue == 0 && mFake == 0) return (char)0;
				CheckFakeChange(GetKey());
				return (char)(mValue ^ GetKey());
			}
			set
			{
				mFake = value;
				mValue = (char)(value ^ GetKey(onSet: true));
			}
		}

		public override string ToString()
		{
			return Unprotected.ToString();
		}

		public static charProtected Parse(string s)
		{
			return new charProtected(Char.Parse(s));
		}

		public static implicit operator charProtected(char obj)
		{
			return new charProtected(obj);
		}

		public static implicit operator char(charProtected obj)
		{
			return obj.Unprotected;
		}

		public static charProtected operator ++(charProtected obj)
		{
			++obj.Unprotected;
			return obj;
		}

		public static bool IsLetter(charProtected c)
		{
			return Char.IsLetter(c.Unprotected);
		}
	}
}
