/*
 * Keeps the game state in two parallel field sets, one of plain float and long fields and one of
 * protected types. The mIsUsingProtected flag decides which set Update, the button handlers, and
 * PlayerPrefs saving and loading read and write. OnDatatypeSwitch moves values from the set just
 * left into the set now active and fills the left set with -123. Start hooks four CheatDetector
 * static events to handlers that log warnings.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Reflection;
using AntiCheatTools.CheatDetection;
using AntiCheatTools.ProtectedTypes;

/// <summary>
/// Ultra simplistic incremental game meant as an example demonstrating
/// the 3 primary data types used in the library, as well as antitampering
/// system notifications.
/// </summary>
public class ExampleLogic : MonoBehaviour
{
	[SerializeField] floatProtected mCookiesSafe = -123f;
	[SerializeField] float mCookiesUnsafe;

	[SerializeField] floatProtected mPerSecondSafe = -123f;
	[SerializeField] float mPerSecondUnsafe;

	[SerializeField] longProtected mTappersSafe = -123L;
	[SerializeField] long mTappersUnsafe;

	[SerializeField] Text mCookiesTextField;
	[SerializeField] Text mPerSecondTextField;
	[SerializeField] Text mTappersTextField;

	/// <summary>
	/// Starts false, so the plain set is active first and the protected fields keep their -123
	/// initial values until the first switch.
	/// </summary>
	bool mIsUsingProtected = false;

	void Start()
	{
		CheatDetector.sDebugging = false;
		CheatDetector.OnDetectMemoryModification += OnDetectMemoryModification;
		CheatDetector.OnDetectPreferencesForging += OnDetectPreferencesForging;
		CheatDetector.OnDetectSpeedModifications += OnDetectSpeedModifications;
		CheatDetector.OnDetectAssemblyInjections += OnDetectAssemblyInjections;
	}
	
	void OnDetectMemoryModification(object cheatedObject)
	{
		Debug.LogWarning("A data in the memory has been changed! The associated datatype is " + cheatedObject.ToString() + 
			"\nBut do not worry, the value has not been changed for real! Only the fake!");
	}

	void OnDetectPreferencesForging(object cheatedObject)
	{
		Debug.LogWarning("A PlayerPrefsProtected value has been changed! The associated key is " + cheatedObject.ToString());
	}

	void OnDetectSpeedModifications(object cheatedObject)
	{
		Debug.LogWarning("The time has been changed! This game is now passing time, which is multiplicated by " + cheatedObject.ToString());
		// The handler removes itself, so only the first speed detection is logged.
		CheatDetector.OnDetectSpeedModifications -= OnDetectSpeedModifications;
	}

	void OnDetectAssemblyInjections(object cheatedObject)
	{
		// The cast requires the event to pass an Assembly; any other payload throws
		// InvalidCastException.
		Assembly injectedAssembly = (Assembly)cheatedObject;
		Debug.LogWarning("A assembly has been injected! The full name of the assembly is : " + injectedAssembly.FullName);
	}

	// Update is called once per frame
	void Update ()
	{
		// Cookies grow by rate times frame time, so 0.3 per second over a 0.02 s frame adds 0.006
		// regardless of frame rate.
		if (mIsUsingProtected)
			mCookiesSafe += mPerSecondSafe * Time.deltaTime;
		else
			mCookiesUnsafe += mPerSecondUnsafe * Time.deltaTime;

		// "F1" shows one decimal place, so 12.345 displays as 12.3.
		mCookiesTextField.text = mIsUsingProtected ? mCookiesSafe.ToString("F1") : mCookiesUnsafe.ToString("F1");
		mPerSecondTextField.text = mIsUsingProtected ? mPerSecondSafe.ToString("F1") : mPerSecondUnsafe.ToString("F1");
		mTappersTextField.text = mIsUsingProtected ? mTappersSafe.ToString() : mTappersUnsafe.ToString();
	}

	public void OnCookieClick()
	{
		if (mIsUsingProtected)
			mCookiesSafe++;
		else
			mCookiesUnsafe++;
	}

	public void OnTappersClick()
	{
		// The tapper count is incremented before the multiply, so the third tapper sets the rate
		// to 0.1 * 3 = 0.3 per second.
		if (mIsUsingProtected)
			mPerSecondSafe = 0.1f * ++mTappersSafe;
		else
			mPerSecondUnsafe = 0.1f * ++mTappersUnsafe;
	}

	public void OnDatatypeSwitch()
	{
		// The flag flips first, so the true branch below means the protected set has just become
		// active and receives the plain values.
		mIsUsingProtected = !mIsUsingProtected;
		if (mIsUsingProtected)
		{
			mCookiesSafe = mCookiesUnsafe;
			mPerSecondSafe = mPerSecondUnsafe;
			mTappersSafe = mTappersUnsafe;
			mCookiesUnsafe = -123f;
			mPerSecondUnsafe = -123f;
			mTappersUnsafe = -123L;
		}
		else
		{
			mCookiesUnsafe = (float)mCookiesSafe;
			mPerSecondUnsafe = (float)mPerSecondSafe;
			mTappersUnsafe = (long)mTappersSafe;
			mCookiesSafe = -123f;
			mPerSecondSafe = -123f;
			mTappersSafe = -123L;
		}
	}

	public void OnSafePlayerPrefs()
	{
		if (mIsUsingProtected)
		{
			PlayerPrefsProtected.SetFloat("cookies", mCookiesSafe);
			PlayerPrefsProtected.SetFloat("perSecond", mPerSecondSafe);
			PlayerPrefsProtected.SetLong("tappers", mTappersSafe);
			PlayerPrefsProtected.Save();
		}
		else
		{
			PlayerPrefs.SetFloat("cookies", mCookiesUnsafe);
			PlayerPrefs.SetFloat("perSecond", mPerSecondUnsafe);
			// Unity's PlayerPrefs has no long setter, so the tapper count is stored as a string.
			PlayerPrefs.SetString("tappers", mTappersUnsafe.ToString());
			PlayerPrefs.Save();
		}
	}

	public void OnLoadPlayerPrefs()
	{
		if (mIsUsingProtected)
		{
			mCookiesSafe = PlayerPrefsProtected.GetFloat("cookies");
			mPerSecondSafe = PlayerPrefsProtected.GetFloat("perSecond");
			mTappersSafe = PlayerPrefsProtected.GetLong("tappers");
		}
		else
		{
			mCookiesUnsafe = PlayerPrefs.GetFloat("cookies");
			mPerSecondUnsafe = PlayerPrefs.GetFloat("perSecond");
			// The "0" default keeps long.Parse from receiving an empty string when the key is
			// missing; a stored non-numeric string still throws FormatException.
			mTappersUnsafe = long.Parse(PlayerPrefs.GetString("tappers", "0"));
		}
	}
}
