/*
 * Plays scripted battle dialogue from the current floor's JSON script. Entries are matched by wave
 * and timing, and their lines are shown one per click. A line with choices waits until a choice
 * label is tapped, and the pick is recorded. When the lines run out, the panel hides and the
 * battle moves to its next state.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

// The script's layout is not in the source.
public class ConversationManager : MonoBehaviour
{
	public GameObject goRoot;
	public UILabel nameLabel;
	public UILabel textLabel;
	public UILabel[] choiceLabels;

	private string _script;
	private JsonData _conversations;
	private JsonData _lines;
	private int _wave;
	private int _timing;
	private int _lineIndex;
	private bool _isWaitingChoice;

	private static ConversationManager _instance;

	public static ConversationManager GetInstance()
	{
		return _instance;
	}

	void Awake()
	{
		// The latest instance always takes the static field.
		_instance = this;
		for (int i = 0; i < choiceLabels.Length; i++)
		{
			// A copy made on each pass of the loop, so each label's handler keeps its own index
			// instead of the loop's final value.
			int choice = i;
			UIEventListener.Get(choiceLabels[i].gameObject).onClick = go => _Choose(choice);
		}
		goRoot.SetActive(false);
	}

	void OnDestroy()
	{
		_instance = null;
	}

	public bool IsContainConversation(int wave, int timing)
	{
		return _Find(wave, timing) != null;
	}

	public void StartConversation(int wave, int timing)
	{
		// Call IsContainConversation first: with no matching entry, _Find returns null and this
		// indexing throws.
		_lines = _Find(wave, timing)["lines"];
		_wave = wave;
		_timing = timing;
		_lineIndex = -1;
		goRoot.SetActive(true);
		_NextLine();
	}

	void OnClick()
	{
		if (!_isWaitingChoice)
			_NextLine();
	}

	void _NextLine()
	{
		_lineIndex++;
		if (_lines == null || _lineIndex >= _lines.Count)
		{
			_End();
			return;
		}
		JsonData line = _lines[_lineIndex];
		nameLabel.text = line["name"] != null ? (string)line["name"] : string.Empty;
		textLabel.text = line["text"] != null ? (string)line["text"] : string.Empty;
		JsonData choices = line["choices"];
		_isWaitingChoice = choices != null && choices.Count > 0;
		for (int i = 0; i < choiceLabels.Length; i++)
		{
			bool isShown = _isWaitingChoice && i < choices.Count;
			choiceLabels[i].gameObject.SetActive(isShown);
			if (isShown)
				choiceLabels[i].text = (string)choices[i];
		}
	}

	void _Choose(int choice)
	{
		if (!_isWaitingChoice)
			return;
		_isWaitingChoice = false;
		BattleStatController.AddConversationChoice(_wave, _timing, _lineIndex, choice);
		_NextLine();
	}

	void _End()
	{
		goRoot.SetActive(false);
		BattleController battle = BaseSingleton<BattleController>.GetInstance();
		// Timing 1 leads to NextWave. Any other timing goes to WaitDrag during the tutorial and to
		// EnemyFirstStrike otherwise.
		if (_timing == 1)
			battle.state = BattleState.NextWave;
		else if (BaseSingleton<BattleTutorialController>.GetInstance().isTutorial)
			battle.state = BattleState.WaitDrag;
		else
			battle.state = BattleState.EnemyFirstStrike;
	}

	JsonData _Find(int wave, int timing)
	{
		string script = YPData.curFloorData.Script;
		if (string.IsNullOrEmpty(script))
			return null;
		// The parsed script is cached and parsed again only when the floor's script text changes.
		// The first entry that matches both wave and timing wins.
		if (script != _script)
		{
			_script = script;
			_conversations = JsonMapper.ToObject(script);
		}
		for (int i = 0; i < _conversations.Count; i++)
		{
			if ((int)_conversations[i]["wave"] == wave && (int)_conversations[i]["timing"] == timing)
				return _conversations[i];
		}
		return null;
	}
}
