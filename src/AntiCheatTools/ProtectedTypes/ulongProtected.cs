/*
 * Keeps a ulong XORed with one of ten random 64-bit keys beside a plain copy; each read decodes it
 * and, while detection is on, reports a mismatch with the copy as memory modification.
 */
using System;
using UnityEngine;
using AntiCheatTools.CheatDetection;

namespace AntiCheatTools.ProtectedTypes
{
	[Serializable]
	public struct ulongProtected
	{
		static readonly ulong[] KEYS = new ulong[10];
		static int sIndex = 0;

		int mIndex;
		[SerializeField]
		ulong mValue;
		[SerializeField]
		ulong mFake;

		ulongProtected(ulong value)
		{
			// Index cycles 0 to 9; the first value built uses 1 % 10 = 1.
			mIndex = ++sIndex % KEYS.Length;
			mFake = value;
			mValue = (ulong)(value ^ KEYS[mIndex]);
		}

		static ulongProtected()
		{
			byte[] randomBytes = new byte[KEYS.Length * sizeof(ulong)];
			new System.Security.Cryptography.RNGCryptoServiceProvider().GetBytes(randomBytes);
			Buffer.BlockCopy(randomBytes, 0, KEYS, 0, randomBytes.Length);
		}

		private void CheckFakeChange(ulong key)
		{
			if (mFake != (ulong)(mValue ^ key) && CheatDetector.IsDetectingMemoryModifcation)
			{
				CheatDetector.DetectMemoryModification(this.GetType());
			}
		}

		private ulong GetKey(bool onSet = false)
		{
			if (onSet)
			{
				mIndex = (mIndex + 1) % KEYS.Length;
			}
			return KEYS[mIndex];
		}

		private ulong Unprotected
		{
			get
			{
				// Default struct: index 0 has a random key, so this early return keeps it reading
				// 0 instead of tripping the copy check.
				if (mValue == 0 && mFake == 0) return 0;
				CheckFakeChange(GetKey());
				return (ulong)(mValue ^ GetKey());
			}
			set
			{
				mFake = value;
				mValue = (ulong)(value ^ GetKey(onSet: true));
			}
		}

		public override string ToString()
		{
			return Unprotected.ToString();
		}

		public static ulongProtected Parse(string s)
		{
			return new ulongProtected(UInt64.Parse(s));
		}

		public static implicit operator ulongProtected(ulong obj)
		{
			return new ulongProtected(obj);
		}

		public static implicit operator ulong(ulongProtected obj)
		{
			return obj.Unprotected;
		}

		public static ulongProtected operator ++(ulongProtected obj)
		{
			++obj.Unprotected;
			// In an unchecked context ulong.MaxValue wraps to 0; the set advances to the next key.
			return obj;
		}

		public static ulongProtected operator !(ulongProtected obj)
		{
			// Bitwise complement: 0 becomes ulong.MaxValue.
			obj.Unprotected = (ulong)~obj.Unprotected;
			return obj;
		}
	}
}
