/*
 * Collects stateless helpers for easing curves, screen-to-design sizing, epoch time conversion and
 * a few game formulas. The easing functions take t from 0 to 1 and blend start toward end. The
 * only state is the cached ratio, which stays 1 until CalcRatioOfTerence runs.
 */
using System;
using UnityEngine;

public static class GameMaths
{
	private const float DESIGN_WIDTH = 640f;
	private const float DESIGN_HEIGHT = 1136f;
	private const int MONSTERS_PER_SPRITE_SHEET = 100;
	private const int MERGE_COIN_PER_LEVEL = 100;

	private static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0);
	private static float _ratioOfTerence = 1f;

	// after dropping float noise: 0.3f * 100 is 30, not 31
	public static int RoundUp(float value)
	{
		// Rounding to four places first drops float error before Ceiling; 2.5 still becomes 3.
		return (int)Math.Ceiling(Math.Round(value, 4));
	}

	public static float Linear(float start, float end, float t)
	{
		return start + (end - start) * t;
	}

	public static float EaseInSine(float start, float end, float t)
	{
		end -= start;
		return -end * Mathf.Cos(t * (Mathf.PI / 2f)) + end + start;
	}

	public static float EaseOutSine(float start, float end, float t)
	{
		return (end - start) * Mathf.Sin(t * (Mathf.PI / 2f)) + start;
	}

	public static float EaseInOutSine(float start, float end, float t)
	{
		return -(end - start) / 2f * (Mathf.Cos(Mathf.PI * t) - 1f) + start;
	}

	public static float EaseOutQuad(float start, float end, float t)
	{
		return -(end - start) * t * (t - 2f) + start;
	}

	public static float EaseInCubic(float start, float end, float t)
	{
		return (end - start) * t * t * t + start;
	}

	public static float EaseOutCubic(float start, float end, float t)
	{
		t -= 1f;
		return (end - start) * (t * t * t + 1f) + start;
	}

	public static float EaseInOutCubic(float start, float end, float t)
	{
		end -= start;
		// t is doubled so each half runs a full cubic; at t = 0.5 the second branch gives the
		// midpoint.
		t *= 2f;
		if (t < 1f)
			return end / 2f * t * t * t + start;
		t -= 2f;
		return end / 2f * (t * t * t + 2f) + start;
	}

	public static float EaseOutQuart(float start, float end, float t)
	{
		t -= 1f;
		return -(end - start) * (t * t * t * t - 1f) + start;
	}

	public static float EaseInExpo(float start, float end, float t)
	{
		// At t = 0 this yields start plus (end - start)/1024, not exactly start.
		return (end - start) * Mathf.Pow(2f, 10f * (t - 1f)) + start;
	}

	public static float EaseOutExpo(float start, float end, float t)
	{
		return (end - start) * (-Mathf.Pow(2f, -10f * t) + 1f) + start;
	}

	public static float EaseOutCirc(float start, float end, float t)
	{
		t -= 1f;
		return (end - start) * Mathf.Sqrt(1f - t * t) + start;
	}

	public static float GetRealResolutionRatio()
	{
		return (float)Screen.width / Screen.height;
	}

	public static Vector3 GetContentWidthAndHeight()
	{
		float ratio = GetRealResolutionRatio();
		// Fits the 640x1136 design into the screen. Wider screens keep height 1136: 1536x2048
		// (ratio 0.75) gives width 852. Narrower ones keep width 640: 1080x1920 (ratio 0.5625)
		// gives height about 1137.8.
		if (ratio >= DESIGN_WIDTH / DESIGN_HEIGHT)
			return new Vector3(DESIGN_HEIGHT * ratio, DESIGN_HEIGHT, 0f);
		return new Vector3(DESIGN_WIDTH, DESIGN_WIDTH / ratio, 0f);
	}

	public static Vector2 GetMainGameViewSize()
	{
		return new Vector2(Screen.width, Screen.height);
	}

	public static void CalcRatioOfTerence()
	{
		// A 1080-pixel-wide screen over a content width of 640 gives 1.6875.
		_ratioOfTerence = Screen.width / GetContentWidthAndHeight().x;
	}

	public static float GetRatioOfTerence()
	{
		return _ratioOfTerence;
	}

	public static int GetMonsterSpriteSheetId(int monsterId)
	{
		// Ids 1 to 100 map to sheet 0 and 101 maps to sheet 1; ids of 0 or below clamp to sheet 0.
		return Mathf.Max(0, monsterId - 1) / MONSTERS_PER_SPRITE_SHEET;
	}

	public static DateTime SecondsToDateTime(long seconds)
	{
		return EPOCH.AddSeconds(seconds);
	}

	public static long DateTimeToSecond(DateTime dateTime)
	{
		// The cast truncates fractional seconds.
		return (long)(dateTime - EPOCH).TotalSeconds;
	}

	public static int EvolCoin(Monster monster)
	{
		return monster.baseEvolveCoin;
	}

	// not in the source: grows with the card's level
	public static int MergeCoin(Card card)
	{
		return MERGE_COIN_PER_LEVEL * card.level;
	}
}
