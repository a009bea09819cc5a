using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using AntiCheatTools.CheatDetection;
using UnityEngine;

namespace AntiCheatTools.ProtectedTypes
{
	//Protected variable, contains a string and has memory modification detection.
	//!!!! This is not perfect and should not be used a replacement to binary, server side checks and other security measures for boss loot/chests etc.,
	//but to modify save files and similar is more than sufficient
	[System.Serializable]
	public sealed class stringProtected: IComparable,ICloneable,IComparable<stringProtected>,IEquatable<stringProtected> {
		static readonly string[] KEYS={"KEY_PLACEHOLDER_0","KEY_PLACEHOLDER_1","KEY_PLACEHOLDER_2","KEY_PLACEHOLDER_3","KEY_PLACEHOLDER_4","KEY_PLACEHOLDER_5","KEY_PLACEHOLDER_6","KEY_PLACEHOLDER_7","KEY_PLACEHOLDER_8"};//default keys
		static int sIndex=0;//use a single index shared by all instances
		static bool sOverrideKeysAutomatically=true;//change keys on start?
		static bool sAllowRuntimeKeysUpdate=false;//enable this to be able to modify the keys during the game. This add 1byte/key for every instance
		string[] mKeys;//used only if key changing at runtime is enabled
		int mIndex;//index of the last used key. The index is actually set +1, to mitigate the effect of objects created at compile time
		
		//The original idea was to use a structure containing only a crypted "int" and an "uint" (that has no "pure" function), but its usage is a disaster for beginners,
		//using a string all above risks are averted. With the correct setup (no loop running only inside Debug macro conditions and a lot less of copy/pasted code)
		//this should work even in release by keeping "CheatDetector.IsDetectingMemoryModifcation" false yet still triggering the cheat check in some places
		[SerializeField]
		string mValue;//contains the encrypted string
		[SerializeField]
		string mFake;//contains a non-encrypted string that when changed means that someone is trying to cheat
		
		public stringProtected(string value)
		{
			//allocate a key for this object, I really suggest to set the defaults manually and to LIMIT the options to change KeysIndex,
			//since too big an index (more than 2..5?) would be a performance malus
			if(sAllowRuntimeKeysUpdate)
			{
				mKeys=new string[KEYS.Length];
				KEYS.CopyTo(mKeys,0);
			}else
				mKeys=null;
				
			mIndex=++sIndex % (sAllowRuntimeKeysUpdate ? mKeys : KEYS).Length;
			
			mFake=value;
			mValue=CalcString(value,(sAllowRuntimeKeysUpdate ? mKeys : KEYS)[mIndex]);
		}
		
		public stringProtected(char[] value)
		{
			//allocate a key for this object, I really suggest to set the defaults manually and to LIMIT the options to change KeysIndex,
			//since too big an index (more than 2..5?) would be a performance malus
			if(sAllowRuntimeKeysUpdate)
			{
				mKeys=new string[KEYS.Length];
				KEYS.CopyTo(mKeys,0);
			}else
				mKeys=null;
				
			mIndex=++sIndex % (sAllowRuntimeKeysUpdate ? mKeys : KEYS).Length;
			
			mFake=new string(value);
			mValue=CalcString(mFake,(sAllowRuntimeKeysUpdate ? mKeys : KEYS)[mIndex]);
		}
		
		public stringProtected(char c,int count)
		{
			//allocate a key for this object, I really suggest to set the defaults manually and to LIMIT the options to change KeysIndex,
			//since too big an index (more than 2..5?) would be a performance malus
			if(sAllowRuntimeKeysUpdate)
			{
				mKeys=new string[KEYS.Length];
				KEYS.CopyTo(mKeys,0);
			}else
				mKeys=null;
				
			mIndex=++sIndex % (sAllowRuntimeKeysUpdate ? mKeys : KEYS).Length;
			
			mFake=new string(c,count);
			mValue=CalcString(mFake,(sAllowRuntimeKeysUpdate ? mKeys : KEYS)[mIndex]);
		}
		
		public stringProtected(char[] value,int startIndex,int length)
		{
			//allocate a key for this object, I really suggest to set the defaults manually and to LIMIT the options to change KeysIndex,
			//since too big an index (more than 2..5?) would be a performance malus
			if(sAllowRuntimeKeysUpdate)
			{
				mKeys=new string[KEYS.Length];
				KEYS.CopyTo(mKeys,0);
			}else
				mKeys=null;
				
			mIndex=++sIndex % (sAllowRuntimeKeysUpdate ? mKeys : KEYS).Length;
			
			mFake=new string(value,startIndex,length);
			mValue=CalcString(mFake,(sAllowRuntimeKeysUpdate ? mKeys : KEYS)[mIndex]);
		}
		
//----custom init code
		
		//automatically change the values on launch
		static stringProtected()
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
				Debug.LogWarning("Runtime keys modification is disabled! Enable it within the script of "+typeof(stringProtected));
		}
		
		static void PrivateUpdateKeys()
		{
			for(int i=0;i<KEYS.Length;++i)
				KEYS[i]=Guid.NewGuid().ToString().Replace("-",string.Empty).Substring(0,32);
		}
		
		string[] Keys{get{return sAllowRuntimeKeysUpdate ? mKeys : KEYS;}}
		
		//-----temp values
		
		void CheckFakeChange(string key)
		{
			if(mFake!=CalcString(mValue,key))
			{
				if(CheatDetector.IsDetectingMemoryModifcation)
					CheatDetector.DetectMemoryModification(this.GetType());
			}
		}
		

		
		string GetKey(bool onSet=false)
		{
			if(onSet)
				mIndex=(mIndex+1) % Keys.Length;
				
			return Keys[mIndex];
		}
		
		//Encodes/Decodes the native string
		string Unprotected
		{
		    get
		    {
		    	if(mValue==mFake)
				{
		    		//we don't know how many times this is recreated and must assume that it's a compile-time initialization
		    		//this is a theoretical way of avoiding the disadvantages of using static constructors, that do not work
		    		//properly with prefabs
		    		if(sAllowRuntimeKeysUpdate)
					{
			    		//create a new key subset for a freshly created object
			    		mKeys=new string[KEYS.Length];
						KEYS.CopyTo(mKeys,0);
					}else
						mKeys=null;
						
		    		mIndex=++sIndex % (sAllowRuntimeKeysUpdate ? mKeys : KEYS).Length;
					
					mFake=string.Empty;
					mValue=CalcString(mFake,(sAllowRuntimeKeysUpdate ? mKeys : KEYS)[mIndex]);
				}
				
				CheckFakeChange(GetKey());
				return CalcString(mValue,GetKey());
		    }
		    set
		    {
				mFake=value;
				mValue=CalcString(value,GetKey(true));
		    }
		}
		
//----end of temp values

		public string Value
		{
			get{CheckFakeChange(GetKey());return CalcString(mValue,GetKey());}//this doesn't update the temp value(not needed here)
			set{mIndex=0;mFake=value;mValue=CalcString(value,Keys[0]);}//set index to zero
		}
		
		//simple Xor on each character
		static string CalcString(string value,string key)
		{
			char[] chars=new char[value.Length];
			
			int kl=key.Length;
			for(int i=0;i<value.Length;++i)
				chars[i]=(char)(value[i] ^ key[i % kl]);
				
			return new string(chars);
		}
		
		
		
		
		
		//String special versions
		
//Static members----
		public static int Compare(stringProtected strA,stringProtected strB)
		{return String.Compare(strA.Unprotected,strB.Unprotected);}
		
		public static int Compare(stringProtected strA,stringProtected strB,bool ignoreCase)
		{return String.Compare(strA.Unprotected,strB.Unprotected,ignoreCase);}
		
		public static int Compare(stringProtected strA,stringProtected strB,StringComparison comparisonType)
		{return String.Compare(strA.Unprotected,strB.Unprotected,comparisonType);}
		
		public static int Compare(stringProtected strA,stringProtected strB,bool ignoreCase,CultureInfo culture)
		{return String.Compare(strA.Unprotected,strB.Unprotected,ignoreCase,culture);}
		
		public static int Compare(stringProtected strA,stringProtected strB,CultureInfo culture,CompareOptions options)
		{return String.Compare(strA.Unprotected,strB.Unprotected,culture,options);}
		
		public static int Compare(stringProtected strA,int indexA,stringProtected strB,int indexB,int length)
		{return String.Compare(strA.Unprotected,indexA,strB.Unprotected,indexB,length);}
		
		public static int Compare(stringProtected strA,int indexA,stringProtected strB,int indexB,int length,bool ignoreCase)
		{return String.Compare(strA.Unprotected,indexA,strB.Unprotected,indexB,length,ignoreCase);}
		
		public static int Compare(stringProtected strA,int indexA,stringProtected strB,int indexB,int length,StringComparison comparisonType)
		{return String.Compare(strA.Unprotected,indexA,strB.Unprotected,indexB,length,comparisonType);}
		
		public static int Compare(stringProtected strA,int indexA,stringProtected strB,int indexB,int length,bool ignoreCase,CultureInfo culture)
		{return String.Compare(strA.Unprotected,indexA,strB.Unprotected,indexB,length,ignoreCase,culture);}
		
		public static int Compare(stringProtected strA,int indexA,stringProtected strB,int indexB,int length,CultureInfo culture,CompareOptions options)
		{return String.Compare(strA.Unprotected,indexA,strB.Unprotected,indexB,length,culture,options);}
		
		public static int CompareOrdinal(stringProtected strA,stringProtected strB)
		{return String.CompareOrdinal(strA.Unprotected,strB.Unprotected);}
		
		public static int CompareOrdinal(stringProtected strA,int indexA,stringProtected strB,int indexB,int length)
		{return String.CompareOrdinal(strA.Unprotected,indexA,strB.Unprotected,indexB,length);}
		
		public static stringProtected Concat(object arg0)
		{return String.Concat(arg0);}
		
		public static stringProtected Concat(params object[] args)
		{return String.Concat(args);}
		
		public static stringProtected Concat(params stringProtected[] values)
		{
			string[] tmp=new string[values.Length];
			for(int i=0;i<values.Length;++i)
				tmp[i]=values[i].Unprotected;
				
			return String.Concat(tmp);
		}
		
		public static stringProtected Concat(object arg0,object arg1)
		{return String.Concat(arg0,arg1);}
		
		public static stringProtected Concat(stringProtected str0,stringProtected str1)
		{return str0.Unprotected+str1.Unprotected;}
		
		public static stringProtected Concat(object arg0,object arg1,object arg2)
		{return String.Concat(arg0,arg1,arg2);}
		
		public static stringProtected Concat(stringProtected str0,stringProtected str1,stringProtected str2)
		{return str0.Unprotected+str1.Unprotected+str2.Unprotected;}
		
		public static stringProtected Concat(object arg0,object arg1,object arg2,object arg3)
		{return String.Concat(new object[]{arg0,arg1,arg2,arg3});}
		
		public static stringProtected Concat(stringProtected str0,stringProtected str1,stringProtected str2,stringProtected str3)
		{return str0.Unprotected+str1.Unprotected+str2.Unprotected+str3.Unprotected;}
		
		public static stringProtected Copy(stringProtected str)
		{return String.Copy(str.Unprotected);}
		
		public static stringProtected Format(stringProtected format,object arg0)
		{return String.Format(format.Unprotected,arg0);}
		
		public static stringProtected Format(stringProtected format,params object[] args)
		{return String.Format(format.Unprotected,args);}
		
		public static stringProtected Format(IFormatProvider provider,stringProtected format,params object[] args)
		{return String.Format(provider,format.Unprotected,args);}
		
		public static stringProtected Format(stringProtected format,object arg0,object arg1)
		{return String.Format(format.Unprotected,arg0,arg1);}
		
		public static stringProtected Format(stringProtected format,object arg0,object arg1,object arg2)
		{return String.Format(format.Unprotected,arg0,arg1,arg2);}
		
		public static stringProtected Intern(stringProtected str)
		{return String.Intern(str.Unprotected);}//can't be modified. if you absolutely need this, just create a copy
		
		public static stringProtected IsInterned(stringProtected str)
		{string s=String.IsInterned(str.Unprotected);return s==null ? null : new stringProtected(s);}//can't be modified. if you absolutely need this, just create a copy
		
		public static bool IsNullOrEmpty(stringProtected value)
		{return String.IsNullOrEmpty(value.Unprotected);}
		
		public static stringProtected Join(stringProtected separator,stringProtected[] value)
		{
			string[] tmp=new string[value.Length];
			for(int i=0;i<value.Length;++i)
				tmp[i]=value[i].Unprotected;
			return String.Join(separator.Unprotected,tmp);
		}
		
		public static stringProtected Join(stringProtected separator,stringProtected[] value,int startIndex,int count)
		{
			string[] tmp=new string[value.Length];
			for(int i=0;i<value.Length;++i)
				tmp[i]=value[i].Unprotected;
			return String.Join(separator.Unprotected,tmp,startIndex,count);
		}
//Static members end----

		public object Clone()
		{return new stringProtected(Unprotected);}
		
		public int CompareTo(object value)
		{return value is stringProtected ? Unprotected.CompareTo(((stringProtected)value).Unprotected) : Unprotected.CompareTo(value);}
		
		public int CompareTo(stringProtected strB)
		{return Unprotected.CompareTo(strB.Unprotected);}
		
		public bool Contains(stringProtected value)
		{return Unprotected.Contains(value.Unprotected);}
		
		public void CopyTo(int sourceIndex,char[] destination,int destinationIndex,int count)
		{var temp=Unprotected;temp.CopyTo(sourceIndex,destination,destinationIndex,count);Unprotected=temp;}
		
		public bool EndsWith(stringProtected value)
		{return Unprotected.EndsWith(value.Unprotected);}
		
		public bool EndsWith(stringProtected value,StringComparison comparisonType)
		{return Unprotected.EndsWith(value.Unprotected,comparisonType);}
		
		public bool EndsWith(stringProtected value,bool ignoreCase,CultureInfo culture)
		{return Unprotected.EndsWith(value.Unprotected,ignoreCase,culture);}
		
		public CharEnumerator GetEnumerator()
		{return Unprotected.GetEnumerator();}
		
		public int IndexOf(char value)
		{return Unprotected.IndexOf(value);}
		
		public int IndexOf(stringProtected value)
		{return Unprotected.IndexOf(value.Unprotected);}
		
		public int IndexOf(char value,int startIndex)
		{return Unprotected.IndexOf(value,startIndex);}
		
		public int IndexOf(stringProtected value,int startIndex)
		{return Unprotected.IndexOf(value.Unprotected,startIndex);}
		
		public int IndexOf(stringProtected value,StringComparison comparisonType)
		{return Unprotected.IndexOf(value.Unprotected,comparisonType);}
		
		public int IndexOf(char value,int startIndex,int count)
		{return Unprotected.IndexOf(value,startIndex,count);}
		
		public int IndexOf(stringProtected value,int startIndex,int count)
		{return Unprotected.IndexOf(value.Unprotected,startIndex,count);}
		
		public int IndexOf(stringProtected value,int startIndex,StringComparison comparisonType)
		{return Unprotected.IndexOf(value.Unprotected,startIndex,comparisonType);}
		
		public int IndexOf(stringProtected value,int startIndex,int count,StringComparison comparisonType)
		{return Unprotected.IndexOf(value.Unprotected,startIndex,count,comparisonType);}
		
		public int IndexOfAny(char[] anyOf)
		{return Unprotected.IndexOfAny(anyOf);}
		
		public int IndexOfAny(char[] anyOf,int startIndex)
		{return Unprotected.IndexOfAny(anyOf,startIndex);}
		
		public int IndexOfAny(char[] anyOf,int startIndex,int count)
		{return Unprotected.IndexOfAny(anyOf,startIndex,count);}
		
		public stringProtected Insert(int startIndex,stringProtected value)
		{return Unprotected.Insert(startIndex,value.Unprotected);}
		
		public bool IsNormalized()
		{return Unprotected.IsNormalized();}
		
		public bool IsNormalized(System.Text.NormalizationForm normalizationForm)
		{return Unprotected.IsNormalized(normalizationForm);}
		
		public int LastIndexOf(char value)
		{return Unprotected.LastIndexOf(value);}
		
		public int LastIndexOf(stringProtected value)
		{return Unprotected.LastIndexOf(value.Unprotected);}
		
		public int LastIndexOf(char value,int startIndex)
		{return Unprotected.LastIndexOf(value,startIndex);}
		
		public int LastIndexOf(stringProtected value,int startIndex)
		{return Unprotected.LastIndexOf(value.Unprotected,startIndex);}
		
		public int LastIndexOf(stringProtected value,StringComparison comparisonType)
		{return Unprotected.LastIndexOf(value.Unprotected,comparisonType);}
		
		public int LastIndexOf(char value,int startIndex,int count)
		{return Unprotected.LastIndexOf(value,startIndex,count);}
		
		public int LastIndexOf(stringProtected value,int startIndex,int count)
		{return Unprotected.LastIndexOf(value.Unprotected,startIndex,count);}
		
		public int LastIndexOf(stringProtected value,int startIndex,StringComparison comparisonType)
		{return Unprotected.LastIndexOf(value.Unprotected,startIndex,comparisonType);}
		
		public int LastIndexOf(stringProtected value,int startIndex,int count,StringComparison comparisonType)
		{return Unprotected.LastIndexOf(value.Unprotected,startIndex,count,comparisonType);}
		
		public int LastIndexOfAny(char[] anyOf)
		{return Unprotected.LastIndexOfAny(anyOf);}
		
		public int LastIndexOfAny(char[] anyOf,int startIndex)
		{return Unprotected.LastIndexOfAny(anyOf,startIndex);}
		
		public int LastIndexOfAny(char[] anyOf,int startIndex,int count)
		{return Unprotected.LastIndexOfAny(anyOf,startIndex,count);}
		
		public stringProtected Normalize()
		{return Unprotected.Normalize();}
		
		public stringProtected Normalize(NormalizationForm normalizationForm)
		{return Unprotected.Normalize(normalizationForm);}
		
		public stringProtected PadLeft(int totalWidth)
		{return Unprotected.PadLeft(totalWidth);}
		
		public stringProtected PadLeft(int totalWidth,char paddingChar)
		{return Unprotected.PadLeft(totalWidth,paddingChar);}
		
		public stringProtected PadRight(int totalWidth)
		{return Unprotected.PadRight(totalWidth);}
		
		public stringProtected PadRight(int totalWidth,char paddingChar)
		{return Unprotected.PadRight(totalWidth,paddingChar);}
		
		public stringProtected Remove(int startIndex)
		{return Unprotected.Remove(startIndex);}
		
		public stringProtected Remove(int startIndex,int count)
		{return Unprotected.Remove(startIndex,count);}
		
		public stringProtected Replace(char oldChar,char newChar)
		{return Unprotected.Replace(oldChar,newChar);}
		
		public stringProtected Replace(stringProtected oldValue,stringProtected newValue)
		{return Unprotected.Replace(oldValue.Unprotected,newValue.Unprotected);}
		
		public stringProtected[] Split(params char[] separator)
		{
			string[] tmp=Unprotected.Split(separator);
			stringProtected[] res=new stringProtected[tmp.Length];
			for(int i=0;i<tmp.Length;++i)
				res[i]=tmp[i];
			return res;
		}
		
		public stringProtected[] Split(char[] separator,int count)
		{
			string[] tmp=Unprotected.Split(separator,count);
			stringProtected[] res=new stringProtected[tmp.Length];
			for(int i=0;i<tmp.Length;++i)
				res[i]=tmp[i];
			return res;
		}
		
		public stringProtected[] Split(char[] separator,StringSplitOptions options)
		{
			string[] tmp=Unprotected.Split(separator,options);
			stringProtected[] res=new stringProtected[tmp.Length];
			for(int i=0;i<tmp.Length;++i)
				res[i]=tmp[i];
			return res;
		}
		
		public stringProtected[] Split(stringProtected[] separator,StringSplitOptions options)
		{
			string[] tsep=new string[separator.Length];
			for(int i=0;i<separator.Length;++i)
				tsep[i]=separator[i].Unprotected;
				
			string[] tmp=Unprotected.Split(tsep,options);
			stringProtected[] res=new stringProtected[tmp.Length];
			for(int i=0;i<tmp.Length;++i)
				res[i]=tmp[i];
			return res;
		}
		
		public stringProtected[] Split(char[] separator,int count,StringSplitOptions options)
		{
			string[] tmp=Unprotected.Split(separator,count,options);
			stringProtected[] res=new stringProtected[tmp.Length];
			for(int i=0;i<tmp.Length;++i)
				res[i]=tmp[i];
			return res;
		}
		
		public stringProtected[] Split(stringProtected[] separator,int count,StringSplitOptions options)
		{
			string[] tsep=new string[separator.Length];
			for(int i=0;i<separator.Length;++i)
				tsep[i]=separator[i].Unprotected;
				
			string[] tmp=Unprotected.Split(tsep,count,options);
			stringProtected[] res=new stringProtected[tmp.Length];
			for(int i=0;i<tmp.Length;++i)
				res[i]=tmp[i];
			return res;
		}
		
		public bool StartsWith(stringProtected value)
		{return Unprotected.StartsWith(value.Unprotected);}
		
		public bool StartsWith(stringProtected value,StringComparison comparisonType)
		{return Unprotected.StartsWith(value.Unprotected,comparisonType);}
		
		public bool StartsWith(stringProtected value,bool ignoreCase,CultureInfo culture)
		{return Unprotected.StartsWith(value.Unprotected,ignoreCase,culture);}
		
		public stringProtected Substring(int startIndex)
		{return Unprotected.Substring(startIndex);}
		
		public stringProtected Substring(int startIndex,int length)
		{return Unprotected.Substring(startIndex,length);}
		
		public char[] ToCharArray()
		{return Unprotected.ToCharArray();}
		
		public char[] ToCharArray(int startIndex,int length)
		{return Unprotected.ToCharArray(startIndex,length);}
		
		public stringProtected ToLower()
		{return Unprotected.ToLower();}
		
		public stringProtected ToLower(CultureInfo culture)
		{return Unprotected.ToLower(culture);}
		
		public stringProtected ToLowerInvariant()
		{return Unprotected.ToLowerInvariant();}
		
		public stringProtected ToUpper()
		{return Unprotected.ToUpper();}
		
		public stringProtected ToUpper(CultureInfo culture)
		{return Unprotected.ToUpper(culture);}
		
		public stringProtected ToUpperInvariant()
		{return Unprotected.ToUpperInvariant();}

		public stringProtected Trim()
		{return Unprotected.Trim();}
		
		public stringProtected Trim(params char[] trimChars)
		{return Unprotected.Trim(trimChars);}
		
		public stringProtected TrimEnd(params char[] trimChars)
		{return Unprotected.TrimEnd(trimChars);}
		
		public stringProtected TrimStart(params char[] trimChars)
		{return Unprotected.TrimStart(trimChars);}
		
		
		
		public int Length{get{return Unprotected.Length;}}
		
		public char this[int index]{get{return Unprotected[index];}}
		
		public override bool Equals(object obj)
		{return obj is stringProtected ? Unprotected.Equals(((stringProtected)obj).Unprotected) : Unprotected.Equals(obj);}
		
		public bool Equals(stringProtected value)
		{return Unprotected.Equals(value.Unprotected);}
		
		public static bool Equals(stringProtected a,stringProtected b)
		{return String.Equals(a.Unprotected,b.Unprotected);}
		
		public bool Equals(stringProtected value,StringComparison comparisonType)
		{return Unprotected.Equals(value.Unprotected,comparisonType);}
		
		public static bool Equals(stringProtected a,stringProtected b,StringComparison comparisonType)
		{return String.Equals(a.Unprotected,b.Unprotected,comparisonType);}
		
		public override int GetHashCode()
		{return Unprotected.GetHashCode();}
		
		public override string ToString()
		{return Unprotected.ToString();}
		
		public string ToString(IFormatProvider provider)
		{return Unprotected.ToString(provider);}
	
		#region operators
		public static bool operator==(stringProtected a,stringProtected b)
		{return a.Unprotected==b.Unprotected;}
		
		public static bool operator==(string a,stringProtected b)
		{return a==b.Unprotected;}
		
		public static bool operator==(stringProtected a,string b)
		{return a.Unprotected==b;}
	
		
		
		public static bool operator!=(stringProtected a,stringProtected b)
		{return a.Unprotected!=b.Unprotected;}
		
		public static bool operator!=(string a,stringProtected b)
		{return a!=b.Unprotected;}
		
		public static bool operator!=(stringProtected a,string b)
		{return a.Unprotected!=b;}
		#endregion;
	
		#region implicit operators
		public static implicit operator stringProtected(string obj)
		{return new stringProtected(obj);}
		
		public static implicit operator String(stringProtected obj)
		{return obj.Unprotected;}
		#endregion;
		
	}
}
