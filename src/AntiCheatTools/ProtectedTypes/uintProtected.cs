using System;
using System.Collections.Generic;
using AntiCheatTools.CheatDetection;
using UnityEngine;

namespace AntiCheatTools.ProtectedTypes
{
	//Protected variable, contains an unsigned integer and has memory modification detection
	//!!!! This is not perfect and should not be used a replacement to binary, server side checks and other security measures for boss loot/chests etc.,
	//but to modify save files and similar is more than sufficient
	[System.Serializable]
	public struct uintProtected:IComparable,IFormattable,IComparable<uintProtected>,IEquatable<uintProtected> {
		static readonly uint[] KEYS={0u,0u,0u,0u,0u,0u,0u,0u,0u,0u};//default keys
		static int sIndex=0;//use a single index shared by all instances
		static bool sOverrideKeysAutomatically=true;//change keys on start?
		static bool sAllowRuntimeKeysUpdate=false;//enable this to be able to modify the keys during the game. This add 1byte/key for every instance
		uint[] mKeys;//used only if key changing at runtime is enabled
        int mIndex;//index of the last used key. The index is actually set +1, to mitigate the effect of objects created at compile time
        [SerializeField]
        uint mValue;//contains the encrypted uint
        [SerializeField]
        uint mFake;//contains a non-encrypted uint that when changed means that someone is trying to cheat
		
        uintProtected(uint value)
        {
        	//allocate a key for this object, I really suggest to set the defaults manually and to LIMIT the options to change KeysIndex,
			//since too big an index (more than 2..5?) would be a performance malus
			if(sAllowRuntimeKeysUpdate)
			{
				mKeys=new uint[KEYS.Length];
				KEYS.CopyTo(mKeys,0);
			}else
				mKeys=null;
				
			mIndex=++sIndex % (sAllowRuntimeKeysUpdate ? mKeys : KEYS).Length;
			
        	mFake=value;
        	mValue=value ^ (sAllowRuntimeKeysUpdate ? mKeys : KEYS)[mIndex];
        }
        
//----custom init code
		
		//automatically change the values on launch
		static uintProtected()
		{
#if DisableAntiCheat
			sOverrideKeysAutomatically=false;
			sAllowRuntimeKeysUpdate=false;
#endif
			if(sOverrideKeysAutomatically)
				PrivateUpdateKeys();
		}
		
//--------------------
		//change keys, to make it a little bit harder to guess. There's no harm
		public static void UpdateKeys()
		{
#if DisableAntiCheat
			sAllowRuntimeKeysUpdate=false;
#endif
			if(sAllowRuntimeKeysUpdate)
				PrivateUpdateKeys();
			else
				Debug.LogWarning("Runtime keys modification is disabled! Enable it within the script of "+typeof(uintProtected));
		}
		
		static void PrivateUpdateKeys()
		{
			byte[] bytes=new byte[KEYS.Length*128];
			using(var rng=new System.Security.Cryptography.RNGCryptoServiceProvider())
				rng.GetBytes(bytes);
			
			for(int i=0;i<KEYS.Length;++i)
				KEYS[i]=BitConverter.ToUInt32(bytes,i*128);
		}
		
		//returns the keys directly without incrementing any index
		uint[] Keys{get{return sAllowRuntimeKeysUpdate ? mKeys : KEYS;}}
		
		//-----temp values
		
		void CheckFakeChange(uint key)
		{
			if(mFake!=(mValue ^ key))
			{
				if(CheatDetector.IsDetectingMemoryModifcation)
					CheatDetector.DetectMemoryModification(GetType());
			}
		}
		
		
		
		
		uint GetKey(bool onSet=false)
		{
			if(onSet)
				mIndex=(mIndex+1) % Keys.Length;
				
			return Keys[mIndex];
		}
		
		
		//Encodes/Decodes the native uint
		uint Unprotected
		{
			get{if(mValue==0 && mFake==0) return 0;CheckFakeChange(GetKey());return mValue ^ GetKey();}
			set{mFake=value;mValue=value ^ GetKey(true);}
		}
		
//----end of temp values
		

		//This one *Should* be used any time you want to set the value without incrementing the key
        public uint Value
		{
			get{if(mValue==0 && mFake==0) return 0;CheckFakeChange(GetKey());return mValue ^ GetKey();}//this doesn't update the temp value(not needed here)
			set{mIndex=0;mFake=value;mValue=value ^ Keys[0];}//set index to zero
		}
        
//--------------------------------
        
//uint special version

		public int CompareTo(uintProtected obj)
		{
			return Unprotected>obj.Unprotected ? 1 : Unprotected<obj.Unprotected ? -1 : 0;
		}

		public int CompareTo(object obj)
		{
			if(obj is uintProtected)
               return CompareTo((uintProtected)obj);
			throw new ArgumentException("obj is not an uintProtected");
		}

		public bool Equals(uintProtected obj)
		{
			return Unprotected==obj.Unprotected;
		}

		public override bool Equals(object obj)
		{
			return obj is uintProtected ? Unprotected==((uintProtected)obj).Unprotected : false;
		}

		public override int GetHashCode()
		{ 
			return Unprotected.GetHashCode();
		}

		public static uintProtected Parse(string s)
		{
			return new uintProtected(uint.Parse(s));
		}

		public static uintProtected Parse(string s, IFormatProvider provider)
		{
			return new uintProtected(uint.Parse(s, provider));
		}

		public static uintProtected Parse(string s, System.Globalization.NumberStyles style)
		{
			return new uintProtected(uint.Parse(s, style));
		}

		public static uintProtected Parse(string s, System.Globalization.NumberStyles style, IFormatProvider provider)
		{
			return new uintProtected(uint.Parse(s, style, provider));
		}

		public string ToString(IFormatProvider provider)
		{
			return Unprotected.ToString(provider);
		}

		public string ToString(string format)
		{
			return Unprotected.ToString(format);
		}

		public string ToString(string format, IFormatProvider provider)
		{
			return Unprotected.ToString(format, provider);
		}

		public override string ToString()
		{
			return Unprotected.ToString();
		}
		
		#region implicit operators
		public static implicit operator uintProtected(uint obj)
		{return new uintProtected(obj);}
		public static implicit operator UInt32(uintProtected obj)
		{return obj.Unprotected;}
		#endregion;
		
		#region doubleOperators for unary operator (++,--,!)(must be all public since they don't take this)
		public static uintProtected operator ++(uintProtected obj)
		{obj.Unprotected=obj.Unprotected+1;return obj;}
		
		public static uintProtected operator --(uintProtected obj)
		{obj.Unprotected=obj.Unprotected-1;return obj;}
		
		public static uintProtected operator !(uintProtected obj)
		{obj.Unprotected = (UInt32.MaxValue - obj.Unprotected);return obj;}
		
		#endregion;
	}
}
