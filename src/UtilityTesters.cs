/*
 * Runs round-trip and duplicate checks over a word list from resources, covering protected
 * preferences, hashing and encryption. Awake fills the shared word array; Start then runs each
 * enabled test as a coroutine, one after another, each ending before the next begins. Every test
 * skips entries equal to the last word and reports only through the Unity log.
 */
using UnityEngine;
using System.Collections;
using AntiCheatTools.Utils;
using AntiCheatTools.ProtectedTypes;

public class UtilityTesters : MonoBehaviour {
	
	private string[] _words;

	public bool _runPlayerPrefsTest = true;
	public bool _runHashTest = true;
	public bool _runCryptographyTest = true;

	private void Awake ()
	{
		// Resources.Load finds the text asset by name under a Resources folder; if none exists,
		// _words stays unset.
		TextAsset list = Resources.Load<TextAsset>("WordList");
		if (list != null)
		{
			// Splitting only on '\n' leaves any '\r' on each word, and text ending in a newline
			// gives an empty last entry.
			_words = list.text.Split('\n');
		}
	}

	IEnumerator Start() 
	{
		// The tests start only after the first frame has finished.
		yield return new WaitForEndOfFrame();

		if (_runPlayerPrefsTest && _words.Length > 0)
		{
			// Yielding the nested coroutine holds Start until PlayerPrefsTest has completed.
			yield return StartCoroutine(PlayerPrefsTest());
		}

		if (_runHashTest && _words.Length > 0)
		{
			yield return StartCoroutine(HashTest());
		}
		
		if (_runCryptographyTest && _words.Length > 0)
		{
			yield return StartCoroutine(CryptographyTest());
			
		}
	}

	private IEnumerator PlayerPrefsTest ()
	{
		Debug.Log("Starting PlayerPrefsTest for "+(_words.Length-1)+" words");

		yield return new WaitForSeconds(1f);

		foreach (string s in _words)
		{
			// This compares by value, so every copy of the last entry is skipped, not just the
			// final one.
			if (s == _words[_words.Length-1])
				continue;

			// Each word is both key and value, so a repeated word just rewrites the same key.
			PlayerPrefsProtected.SetString(s, s);
			string p = PlayerPrefsProtected.GetString(s);
			
			if (s != p)
			{
				Debug.LogError("NOT CORRECT!");
			}
		}
		
		Debug.Log("Finished PlayerPrefsTest");
	}

	private IEnumerator HashTest ()
	{
		// Each list keeps the hashes seen so far; Contains scans linearly, so the run time grows
		// with the square of the word count.
		var MD5Hashes = new System.Collections.Generic.List<string>();
		var SHA1Hashes = new System.Collections.Generic.List<string>();
		var SHA256Hashes = new System.Collections.Generic.List<string>();
		var SHA384Hashes = new System.Collections.Generic.List<string>();
		var SHA512Hashes = new System.Collections.Generic.List<string>();

		Debug.Log("Starting HashTest for "+(_words.Length-1)+" words");

		yield return new WaitForSeconds(1f);
		
		foreach (string s in _words)
		{
			if (s == _words[_words.Length-1])
				continue;

			string md5 = Hash.GetHash(s, HashType.MD5);
			string sha1 = Hash.GetHash(s, HashType.SHA1);
			string sha256 = Hash.GetHash(s, HashType.SHA256);
			string sha384 = Hash.GetHash(s, HashType.SHA384);
			string sha512 = Hash.GetHash(s, HashType.SHA512);

			// A word listed twice hashes the same again, so "cat" appearing twice logs five
			// duplicate lines, one per algorithm.
			if (MD5Hashes.Contains(md5))
			{
				Debug.Log("A duplicated hash exists for '"+s+"' with "+HashType.MD5.ToString());
			}
			else
			{
				MD5Hashes.Add(md5);
			}	

			if (SHA1Hashes.Contains(sha1))
			{
				Debug.Log("A duplicated hash exists for '"+s+"' with "+HashType.SHA1.ToString());
			}
			else
			{
				SHA1Hashes.Add(sha1);
			}	

			if (SHA256Hashes.Contains(sha256))
			{
				Debug.Log("A duplicated hash exists for '"+s+"' with "+HashType.SHA256.ToString());
			}
			else
			{
				SHA256Hashes.Add(sha256);
			}	

			if (SHA384Hashes.Contains(sha384))
			{
				Debug.Log("A duplicated hash exists for '"+s+"' with "+HashType.SHA384.ToString());
			}
			else
			{
				SHA384Hashes.Add(sha384);
			}

			if (SHA512Hashes.Contains(sha512))
			{
				Debug.Log("A duplicated hash exists for '"+s+"' with "+HashType.SHA512.ToString());
			}
			else
			{
				SHA512Hashes.Add(sha512);
			}		
		}

		Debug.Log("Finished HashTest");
	}

	private IEnumerator CryptographyTest ()
	{
		Debug.Log("Starting CrypthographyTest for "+(_words.Length-1)+" words");

		yield return new WaitForSeconds(1f);
		
		foreach (string s in _words)
		{
			if (s == _words[_words.Length-1])
				continue;

			// Each word is encrypted and then decrypted with the same type, so a mismatch points
			// at that one algorithm.
			string dE = Cryptography.Encrypt(s, CryptographyType.DES);
			string rE = Cryptography.Encrypt(s, CryptographyType.RC2);
			string ijE = Cryptography.Encrypt(s, CryptographyType.Rijndael);
			string tE = Cryptography.Encrypt(s, CryptographyType.TripleDES);

			string dD = Cryptography.Decrypt(dE, CryptographyType.DES);
			string rD = Cryptography.Decrypt(rE, CryptographyType.RC2);
			string ijD = Cryptography.Decrypt(ijE, CryptographyType.Rijndael);
			string tD = Cryptography.Decrypt(tE, CryptographyType.TripleDES);

			// Failures go to Debug.Log, not Debug.LogError, so they show as plain messages.
			if (s.CompareTo(dD) != 0)
			{
				Debug.Log("No correct decryption for '"+s+"' with "+CryptographyType.DES.ToString());
			}

			if (s.CompareTo(rD) != 0)
			{
				Debug.Log("No correct decryption for '"+s+"' with "+CryptographyType.RC2.ToString());
			}

			if (s.CompareTo(ijD) != 0)
			{
				Debug.Log("No correct decryption for '"+s+"' with "+CryptographyType.Rijndael.ToString());
			}

			if (s.CompareTo(tD) != 0)
			{
				Debug.Log("No correct decryption for '"+s+"' with "+CryptographyType.TripleDES.ToString());
			}
		}

		Debug.Log("Finished CrypthographyTest");
	}
	
}
