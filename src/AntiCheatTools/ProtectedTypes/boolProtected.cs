/*
 * Keeps a bool as its bit XORed with one of nine random key bytes, plus a plain copy; each read
 * decodes the bit and, with detection on, reports a mismatch with the copy as memory modification.
 * Setting through Unprotected moves to the next key.
 */
using System;
using UnityEngine;
using AntiCheatTools.CheatDetection;

namespace AntiCheatTools.ProtectedTypes
{
	[Serializable]
	public struct boolProtected
	{
		static readonly byte[] KEYS = new byte[10];
		static int sIndex = 0;

		int mIndex;
		[SerializeField]
		byte mValue;
		[SerializeField]
		bool mFake;

		boolProtected(bool value)
		{
			// Keys 1 to 9 only; e.g. sIndex 9 gives 9 % 9 + 1 = 1.
			mIndex = ++sIndex % (KEYS.Length - 1) + 1;
			mFake = value;
			mValue = (byte)((value ? 1 : 0) ^ KEYS[mIndex]);
		}

		static boolProtected()
		{
			new System.Security.Cryptography.RNGCryptoServiceProvider().GetBytes(KEYS);
			// Key 0 is zero so a default struct, whose index and fields are all zero, reads false
			// without a mismatch.
			KEYS[0] = 0;
		}

		private void CheckFakeChange(byte key)
		{
			if (mFake != ((mValue ^ key) != 0) && CheatDetector.IsDetectingMemoryModifcation)
			{
				CheatDetector.DetectMemoryModification(this.GetType());
			}
		}

		private byte GetKey(bool onSet = false)
		{
			if (onSet)
			{
				mIndex = mIndex % (KEYS.Length - 1) + 1;
			}
			return KEYS[mIndex];
		}

		private bool Unprotected
		{
			get
			{
				CheckFakeChange(GetKey());
				return (mValue ^ GetKey()) != 0;
			}
			set
			{
				mFake = value;
				mValue = (byte)((value ? 1 : 0) ^ GetKey(onSet: true));
			}
		}

		public override string ToString()
		{
			return Unprotected.ToString();
		}

		public static boolProtected Parse(string s)
		{
			return new boolProtected(Boolean.Parse(s));
		}

		public static implicit operator boolProtected(bool obj)
		{
			return new boolProtected(obj);
		}

		public static implicit operator bool(boolProtected obj)
		{
			return obj.Unprotected;
		}

		public static boolProtected operator !(boolProtected obj)
		{
			obj.Unprotected = !obj.Unprotected;
			return obj;
		}
	}
}
