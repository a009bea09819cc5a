/*
 * Keeps a ushort XORed with one of ten random 16-bit keys alongside a plain copy; reads decode it
 * and report a disagreement with the copy as memory modification when detection is on.
 */
using System;
using UnityEngine;
using AntiCheatTools.CheatDetection;

namespace AntiCheatTools.ProtectedTypes
{
	[Serializable]
	public struct ushortProtected
	{
		static readonly ushort[] KEYS = new ushort[10];
		static int sIndex = 0;

		int mIndex;
		[SerializeField]
		ushort mValue;
		[SerializeField]
		ushort mFake;

		ushortProtected(ushort value)
		{
			mIndex = ++sIndex % KEYS.Length;
			mFake = value;
			mValue = (ushort)(value ^ KEYS[mIndex]);
		}

		static ushortProtected()
		{
			byte[] randomBytes = new byte[KEYS.Length * sizeof(ushort)];
			new System.Security.Cryptography.RNGCryptoServiceProvider().GetBytes(randomBytes);
			// Twenty random bytes become ten two-byte keys, none forced to zero.
			Buffer.BlockCopy(randomBytes, 0, KEYS, 0, randomBytes.Length);
		}

		private void CheckFakeChange(ushort key)
		{
			if (mFake != (ushort)(mValue ^ key) && CheatDetector.IsDetectingMemoryModifcation)
			{
				CheatDetector.DetectMemoryModification(this.GetType());
			}
		}

		private ushort GetKey(bool onSet = false)
		{
			if (onSet)
			{
				mIndex = (mIndex + 1) % KEYS.Length;
			}
			return KEYS[mIndex];
		}

		private ushort Unprotected
		{
			get
			{
				// A default struct would decode to its random index-0 key and fail the copy check;
				// this returns 0 first.
				if (mValue == 0 && mFake == 0) return 0;
				CheckFakeChange(GetKey());
				return (ushort)(mValue ^ GetKey());
			}
			set
			{
				mFake = value;
				// Each set moves one key on, e.g. index 9 wraps to 0, so the stored bits change
				// even when the value does not.
				mValue = (ushort)(value ^ GetKey(onSet: true));
			}
		}

		public override string ToString()
		{
			return Unprotected.ToString();
		}

		public static ushortProtected Parse(string s)
		{
			return new ushortProtected(UInt16.Parse(s));
		}

		public static implicit operator ushortProtected(ushort obj)
		{
			return new ushortProtected(obj);
		}

		public static implicit operator ushort(ushortProtected obj)
		{
			return obj.Unprotected;
		}

		public static ushortProtected operator ++(ushortProtected obj)
		{
			++obj.Unprotected;
			return obj;
		}

		public static ushortProtected operator !(ushortProtected obj)
		{
			// Bitwise complement: 1 becomes 65534.
			obj.Unprotected = (ushort)~obj.Unprotected;
			return obj;
		}
	}
}
