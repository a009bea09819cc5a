/*
 * Shows a pre-battle panel that previews which monsters a wave holds. A Setup overload builds one
 * icon per distinct monster id under the grid and sizes the container. StartAnimation then fades
 * the panel in and runs a roulette that moves a highlight across the icons, slowing down and
 * locking onto each id in finalMonsterIds in turn. Once every target is locked, the other icons
 * are moved under fadeOutPool and faded out together, and the locked icons play their effect. The
 * grid is then relaid and the container set to finalHeight, and isHalfOfAnimation and isAnimated
 * are raised along the way for outside code to read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattlePreviewBox : MonoBehaviour
{
	private void OnEnable()
	{
	}

	private void Start()
	{
		// Keeps the panel invisible until OnStartAnimation fades it in.
		this.mainContainer.alpha = 0f;
	}

	private void Update()
	{
	}

	public void Setup(int _totalWave, int _wave, int _monsterId)
	{
		this.SetTitle(_totalWave, _wave);
		this.finalMonsterIds = new int[]
		{
			_monsterId
		};
		this.poolMonsterIds = new int[]
		{
			_monsterId
		};
		// Dictionary.Add throws on an id already present, so this overload expects a box whose
		// iconDic is still empty.
		this.iconDic.Add(_monsterId, this.CreatePreviewIcon(_monsterId));
		// Exactly four icons are laid out two per line as a 2x2 block, and any other count uses
		// the custom horizontal layout. That layout puts three per line up to eight icons and four
		// beyond, so nine icons give rows of four.
		this.grid.arrangement = ((this.iconDic.Count != 4) ? UIGridWithAuto.Arrangement.HorizontalCustom : UIGridWithAuto.Arrangement.TwoPerLine);
		this.grid.maxPerLine = ((this.iconDic.Count <= 8) ? 3 : 4);
		this.grid.Reposition();
		this.UpdateSize();
	}

	public void Setup(int _totalWave, int _wave, int[] _monsterIds, int[] _poolMonsterIds)
	{
		this.SetTitle(_totalWave, _wave);
		this.finalMonsterIds = _monsterIds;
		this.poolMonsterIds = _poolMonsterIds;
		// The pool ids are passed first and the targets second, matching the helper's parameter
		// order.
		this.iconDic = this.CreatePreviewIcon(_poolMonsterIds, _monsterIds);
		this.grid.arrangement = ((this.iconDic.Count != 4) ? UIGridWithAuto.Arrangement.HorizontalCustom : UIGridWithAuto.Arrangement.TwoPerLine);
		this.grid.maxPerLine = ((this.iconDic.Count <= 8) ? 3 : 4);
		this.grid.Reposition();
		this.UpdateSize();
	}

	private void SetTitle(int _totalWave, int _wave)
	{
		if (_totalWave == _wave)
		{
			// The last wave is the boss wave, shown with a fixed label in a larger font. Earlier
			// waves format the wave number and the total into the label, for example wave 2 of 5.
			this.lblTitle.text = LM.Text("LABEL_BATTLEPREVIEW_BOSSBATTLE", TranslationTable.MCSV);
			this.lblTitle.fontSize = 40;
		}
		else
		{
			this.lblTitle.text = string.Format(LM.Text("LABEL_BATTLEPREVIEW_BATTLE", TranslationTable.MCSV), _wave, _totalWave);
			this.lblTitle.fontSize = 30;
		}
	}

	public void StartAnimation()
	{
		base.StartCoroutine(this.OnStartAnimation());
	}

	public IEnumerator OnStartAnimation()
	{
		// Fades the container from 0 to 1 over 0.5 seconds and removes the tween component once it
		// finishes. The 0.8 second wait lets the fade complete before the roulette starts.
		TweenAlpha tween = TweenAlpha.Begin(this.mainContainer.gameObject, 0.5f, 0f, 1f);
		EventDelegate.Set(tween.onFinished, delegate()
		{
			UnityEngine.Object.Destroy(tween);
		});
		yield return new WaitForSeconds(0.8f);
		BattlePreviewIcon selectedIcon = null;
		// targetDict maps each target id to how many times it appears. Entries are removed as the
		// highlight locks onto them, and the loop ends when none are left.
		Dictionary<int, int> targetDict = this.ArrayToDict(this.finalMonsterIds);
		List<int> keys = (this.iconDic != null) ? this.iconDic.KeyToList<int, BattlePreviewIcon>() : new List<int>();
		int targetCount = targetDict.Count;
		int round = 0;
		int step = 0;
		// totalSteps is icons times distinct targets and shrinks by targetCount on each lock, so
		// the delay curve below is measured against the remaining length.
		int totalSteps = this.iconDic.Count * targetCount;
		int index = 0;
		float slowFactor = (step > totalSteps - 2f) ? 0f : 1f;
		float extraDelay = 0f;
		float delay = 0.05f + 0.15f * Mathf.Sin(slowFactor * 3.1415927f / 2f) + extraDelay;
		bool isAnim = true;
		while (isAnim)
		{
			// Locked icons report isSelected and keep their highlight; only icons the highlight
			// merely passed go back to normal.
			if (selectedIcon != null && !selectedIcon.isSelected)
			{
				selectedIcon.OnNormal();
			}
			selectedIcon = this.iconDic[keys[index]];
			this.iconDic[keys[index]].OnSelect();
			step += 1;
			// While every target is still pending, a lock may happen in round 0. After one lock
			// the highlight needs a completed lap (round 1) before the next, so each later target
			// takes at least one more lap.
			if (round >= targetCount - targetDict.Count && targetDict.Count > 0)
			{
				int key = keys[index];
				if (targetDict.ContainsKey(key))
				{
					int count = targetDict[key];
					this.iconDic[key].OnSelected();
					keys.RemoveAt(index);
					targetDict.Remove(key);
					totalSteps -= targetCount;
					// Becomes true when exactly one target remains, that is, when only the last
					// lock is still to come.
					this.isHalfOfAnimation = (targetDict.Count == 1);
					// An id listed more than once shows a multiplier, so two entries of the same
					// id give x2.
					if (count > 1)
					{
						this.iconDic[key].ShowCount(count);
					}
				}
			}
			if (targetDict.Count == 0)
			{
				isAnim = false;
			}
			slowFactor = ((step > totalSteps * 0.9f) ? 0f : 1f);
			if (step <= totalSteps * 0.05f)
			{
				slowFactor = 1f - step / totalSteps * 0.05f;
				slowFactor = ((slowFactor >= 0f) ? slowFactor : 0f);
			}
			if (step >= totalSteps * 0.5f)
			{
				slowFactor = (step - totalSteps * 0.5f) / (totalSteps * 0.9f - totalSteps * 0.2f);
				slowFactor = ((slowFactor >= 1f) ? 1f : slowFactor);
			}
			if (extraDelay != 0f)
			{
				extraDelay += extraDelay;
			}
			index++;
			if (index >= keys.Count)
			{
				round += 1;
				index = 0;
			}
			// slowFactor in 0..1 maps through a quarter sine to a wait between 0.05 s (at 0) and
			// 0.2 s (at 1). At 0.5 the wait is 0.05 + 0.15 × 0.707 ≈ 0.156 s.
			delay = 0.05f + 0.15f * Mathf.Sin(slowFactor * 3.1415927f / 2f) + extraDelay;
			yield return new WaitForSeconds(delay);
		}
		yield return new WaitForSeconds(1f);
		int i = 0;
		// Puts every icon whose id is a target back into the locked state after the roulette
		// stops.
		while (i < this.finalMonsterIds.Length)
		{
			foreach (KeyValuePair<int, BattlePreviewIcon> keyValuePair in this.iconDic)
			{
				if (keyValuePair.Key == this.finalMonsterIds[i])
				{
					keyValuePair.Value.OnSelected();
				}
			}
			i++;
		}
		yield return new WaitForSeconds(0.2f);
		// Places the effect at the grid's y plus half of the last child's local y, between the
		// grid origin and its last icon.
		float y = this.grid.transform.localPosition.y + this.grid.transform.GetChild(this.grid.transform.childCount - 1).localPosition.y / 2f;
		Vector3 localPosition = new Vector3(0f, y, 0f);
		this.goEffect.transform.localPosition = localPosition;
		this.goEffect.SetActive(true);
		if (BaseSingleton<AudioManager>.GetInstance() != null)
		{
			BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.LD_MergeBrick1);
		}
		// Icons that never locked are masked and reparented under fadeOutPool, so a single alpha
		// tween on the pool fades them all out.
		foreach (KeyValuePair<int, BattlePreviewIcon> keyValuePair2 in this.iconDic)
		{
			if (!keyValuePair2.Value.isSelected)
			{
				keyValuePair2.Value.OnUnselected();
				keyValuePair2.Value.transform.parent = this.fadeOutPool.transform;
			}
		}
		this.fadeOutPool.gameObject.SetActive(true);
		yield return new WaitForSeconds(0.5f);
		foreach (KeyValuePair<int, BattlePreviewIcon> keyValuePair3 in this.iconDic)
		{
			if (keyValuePair3.Value.isSelected)
			{
				keyValuePair3.Value.ShowEffect();
			}
		}
		yield return new WaitForSeconds(0.3f);
		TweenAlpha tweena = TweenAlpha.Begin(this.fadeOutPool.gameObject, 0.1f, 1f, 0f);
		EventDelegate.Set(tweena.onFinished, delegate()
		{
			UnityEngine.Object.Destroy(tweena);
		});
		yield return new WaitForSeconds(0.05f);
		// The remaining locked icons slide into a four-per-line layout, and the container takes
		// finalHeight before isAnimated is raised.
		this.grid.animateSmoothly = true;
		this.grid.arrangement = UIGridWithAuto.Arrangement.HorizontalCustom;
		this.grid.maxPerLine = 4;
		this.grid.Reposition();
		this.mainContainer.height = this.finalHeight;
		this.isAnimated = true;
		yield break;
	}

	/// <summary>
	/// Counts how often each id occurs: {5, 5, 7} becomes {5: 2, 7: 1}. A null or empty array gives
	/// an empty dictionary.
	/// </summary>
	private Dictionary<int, int> ArrayToDict(int[] _arr)
	{
		Dictionary<int, int> dictionary = new Dictionary<int, int>();
		if (_arr != null && _arr.Length > 0)
		{
			foreach (int key in _arr)
			{
				if (dictionary.ContainsKey(key))
				{
					dictionary[key]++;
				}
				else
				{
					dictionary[key] = 1;
				}
			}
		}
		return dictionary;
	}

	private void UpdateSize()
	{
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(this.grid.transform, true);
		// Height is 20 of padding, plus the title height, plus 240 for the icon area, plus
		// extraMargin. A 40-high title with manualHeight 1136 gives 20 + 40 + 240 + 30 = 330.
		this.mainContainer.height = 20 + this.lblTitle.height + 240 + this.extraMargin;
	}

	private bool CheckIsFinalMonster(int _id)
	{
		// Scans finalMonsterIds for _id. Setup must have set the array first, since a null array
		// throws here.
		for (int i = 0; i < this.finalMonsterIds.Length; i++)
		{
			if (this.finalMonsterIds[i] == _id)
			{
				return true;
			}
		}
		return false;
	}

	private BattlePreviewIcon CreatePreviewIcon(int _monsterId)
	{
		// Each icon is a copy of the serialized template, parented to the grid at the origin with
		// unit scale so that Reposition can place it.
		BattlePreviewIcon battlePreviewIcon = UnityEngine.Object.Instantiate<BattlePreviewIcon>(this.battlePreviewIcon);
		battlePreviewIcon.transform.parent = this.grid.transform;
		battlePreviewIcon.transform.localPosition = Vector3.zero;
		battlePreviewIcon.transform.localScale = Vector3.one;
		battlePreviewIcon.Setup(_monsterId);
		return battlePreviewIcon;
	}

	private Dictionary<int, BattlePreviewIcon> CreatePreviewIcon(int[] _monsterIds, int[] _finalMonsterIds)
	{
		Dictionary<int, BattlePreviewIcon> dictionary = new Dictionary<int, BattlePreviewIcon>();
		// Target ids are added first, so every target gets an icon regardless of the cap.
		// Duplicate ids share one icon.
		for (int i = 0; i < _finalMonsterIds.Length; i++)
		{
			if (!dictionary.ContainsKey(_finalMonsterIds[i]))
			{
				dictionary.Add(_finalMonsterIds[i], this.CreatePreviewIcon(_finalMonsterIds[i]));
			}
		}
		for (int j = 0; j < _monsterIds.Length; j++)
		{
			if (!dictionary.ContainsKey(_monsterIds[j]))
			{
				dictionary.Add(_monsterIds[j], this.CreatePreviewIcon(_monsterIds[j]));
			}
			// Pool ids are added until eight icons exist, and the cap counts the targets already
			// added. More than eight targets are all kept.
			if (dictionary.Count >= 8)
			{
				break;
			}
		}
		return dictionary;
	}

	private UIRoot root
	{
		get
		{
			// Searches the parents for a UIRoot on first use and caches it. If none is found the
			// field stays null and the search repeats on the next access.
			if (this._root == null)
			{
				this._root = NGUITools.FindInParents<UIRoot>(base.gameObject);
			}
			return this._root;
		}
	}

	private int extraMargin
	{
		get
		{
			if (this.root == null)
			{
				return 0;
			}
			// ratio is 1 at manualHeight 1136 and 0 at 1024, changing linearly outside that range
			// too. For example, 1080 gives 1 - 56 / 112 = 0.5, so a margin of 15, and the cast
			// truncates toward zero.
			float ratio = 1f - (1136f - this.root.manualHeight) / 112f;
			return (int)(30f * ratio);
		}
	}

	private int finalHeight
	{
		get
		{
			if (this.root == null)
			{
				return 0;
			}
			// Uses the same ratio as extraMargin, so 1136 gives 40 + 260 = 300 and 1024 gives 260.
			// Without a UIRoot the height is 0.
			float ratio = 1f - (1136f - this.root.manualHeight) / 112f;
			return (int)(40f * ratio) + 260;
		}
	}

	[SerializeField]
	private UIWidget mainContainer;

	[SerializeField]
	private UILabel lblTitle;

	[SerializeField]
	private UIGridWithAuto grid;

	[SerializeField]
	private UIWidget fadeOutPool;

	[SerializeField]
	private GameObject goEffect;

	[SerializeField]
	private BattlePreviewIcon battlePreviewIcon;

	private int[] finalMonsterIds;

	private int[] poolMonsterIds;

	public bool isAnimated;

	public bool isHalfOfAnimation;

	/// <summary>
	/// Holds one icon per distinct monster id, keyed by that id.
	/// </summary>
	private Dictionary<int, BattlePreviewIcon> iconDic = new Dictionary<int, BattlePreviewIcon>();

	private UIRoot _root;
}
