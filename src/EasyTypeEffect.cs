/*
 * Reveals a UILabel's text gradually at a set number of characters per second. Any bracketed run
 * with at least one character and no spaces or inner brackets is treated as a tag, shown whole and
 * not counted. ByFadeIn reuses or adds the component, resets progress and draws a first step at
 * once, and Update keeps stepping until all text is shown.
 */
using System;
using UnityEngine;

public class EasyTypeEffect : MonoBehaviour
{
	private const float CHARS_PER_SECOND = 30f;

	public string original;

	public bool IsFinish { get; private set; }

	private UILabel _label;
	private float _speed;
	private float _shown;
	private Action<EasyTypeEffect> _onProcess;

	// speed: characters per second (NaN: the default)
	public static void ByFadeIn(UILabel label, string text, float speed = float.NaN, Action<EasyTypeEffect> onProcess = null)
	{
		EasyTypeEffect effect = label.GetComponent<EasyTypeEffect>();
		if (effect == null)
			effect = label.gameObject.AddComponent<EasyTypeEffect>();
		effect.enabled = true;
		effect._label = label;
		effect.original = text ?? string.Empty;
		effect._speed = float.IsNaN(speed) ? CHARS_PER_SECOND : speed;
		effect._shown = 0f;
		effect._onProcess = onProcess;
		effect.IsFinish = false;
		label.text = string.Empty;
		label.gameObject.SetActive(true);
		if (effect.isActiveAndEnabled)
			effect._Step();
	}

	void Update()
	{
		if (!IsFinish)
			_Step();
	}

	private void _Step()
	{
		_shown += _speed * Time.deltaTime;
		int left = Mathf.FloorToInt(_shown);
		int end = 0;
		// Tags are taken whenever reached, even once the count is spent: with 2 characters due and
		// text "[b]ab", end passes the 3-character tag and both letters, giving 5.
		while (end < original.Length && (left > 0 || _TagLength(end) > 0))
		{
			int tag = _TagLength(end);
			if (tag == 0)
				left--;
			end += Mathf.Max(tag, 1);
		}
		IsFinish = end >= original.Length;
		_label.text = original.Substring(0, end);
		if (_onProcess != null)
			_onProcess(this);
	}

	private int _TagLength(int index)
	{
		if (original[index] != '[')
			return 0;
		for (int i = index + 1; i < original.Length; i++)
		{
			char c = original[i];
			if (c == ']')
				return i > index + 1 ? i - index + 1 : 0;
			if (c == '[' || char.IsWhiteSpace(c))
				return 0;
		}
		return 0;
	}
}
