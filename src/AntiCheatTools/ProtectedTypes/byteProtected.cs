/*
 * Keeps a byte XORed with one of nine random key bytes beside a plain copy, and on each read
 * reports a mismatch between decoded value and copy as memory modification while detection is on.
 */
using System;
using UnityEngine;
using AntiCheatTools.CheatDetection;

namespace AntiCheatTools.ProtectedTypes
{
	[Serializable]
	public struct byteProtected
	{
		static readonly byte[] KEYS = new byte[10];
		static int sIndex = 0;

		int mIndex;
		[SerializeField]
		byte mValue;
		[SerializeField]
		byte mFake;

		byteProtected(byte value)
		{
			// The first value built gets 1 % 9 + 1 = 2; later ones cycle through 1 to 9.
			mIndex = ++sIndex % (KEYS.Length - 1) + 1;
			mFake = value;
			mValue = (byte)(value ^ KEYS[mIndex]);
		}

		static byteProtected()
		{
			new System.Security.Cryptography.RNGCryptoServiceProvider().GetBytes(KEYS);
			// Zero key for index 0, so a default struct decodes to 0 and matches its zero copy.
			KEYS[0] = 0;
		}

		private void CheckFakeChange(byte key)
		{
			if (mFake != (byte)(mValue ^ key) && CheatDetector.IsDetectingMemoryModifcation)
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

		private byte Unprotected
		{
			get
			{
				CheckFakeChange(GetKey());
				return (byte)(mValue ^ GetKey());
			}
			set
			{
				mFake = value;
				mValue = (byte)(value ^ GetKey(onSet: true));
			}
		}

		public override string ToString()
		{
			return Unprotected.ToString();
		}

		public static byteProtected Parse(string s)
		{
			return new byteProtected(Byte.Parse(s));
		}

		public static implicit operator byteProtected(byte obj)
		{
			return new byteProtected(obj);
		}

		public static implicit operator byte(byteProtected obj)
		{
			return obj.Unprotected;
		}

		public static byteProtected operator ++(byteProtected obj)
		{
			// In an unchecked context 255 wraps to 0; the set moves to the next key.
			++obj.Unprotected;
			return obj;
		}

		public static byteProtected operator !(byteProtected obj)
		{
			// Bitwise complement, not logical: 5 becomes 250.
			obj.Unprotected = (byte)~obj.Unprotected;
			return obj;
		}
	}
}
