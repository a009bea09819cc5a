// NGUI replacement: TypewriterEffect, reveals the text of its label charsPerSecond characters at a time
// (markup symbols at once) and fires onFinished when all of it shows.
using System.Collections.Generic;
using UnityEngine;

public class TypewriterEffect : MonoBehaviour
{
	public static TypewriterEffect current;

	public int charsPerSecond = 20;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	[System.NonSerialized] UILabel mLabel;
	[System.NonSerialized] string mFullText = "";
	[System.NonSerialized] int mCurrentOffset;
	[System.NonSerialized] float mNextChar;
	[System.NonSerialized] bool mReset = true;
	[System.NonSerialized] bool mActive;

	public bool isActive { get { return mActive; } }

	public void ResetToBeginning()
	{
		mReset = true;
		mActive = true;
		Update();
	}

	void OnEnable() { mReset = true; mActive = true; }

	void Update()
	{
		if (!mActive) return;
		if (mLabel == null) mLabel = GetComponent<UILabel>();
		if (mLabel == null) { mActive = false; return; }
		if (mReset)
		{
			mReset = false;
			mCurrentOffset = 0;
			mFullText = mLabel.processedText;
			mNextChar = Time.unscaledTime;
		}
		while (mCurrentOffset < mFullText.Length && mNextChar <= Time.unscaledTime)
		{
			int sym = NGUIText.SymbolLength(mFullText, mCurrentOffset);
			mCurrentOffset += sym > 0 ? sym : 1;
			// Each step waits 1/charsPerSecond; NGUI's effect also pauses after periods and new
			// lines and can fade characters in.
			mNextChar += 1f / Mathf.Max(1, charsPerSecond);
		}
		mLabel.text = mFullText.Substring(0, mCurrentOffset);
		if (mCurrentOffset < mFullText.Length) return;
		mActive = false;
		current = this;
		EventDelegate.Execute(onFinished);
		current = null;
	}
}
