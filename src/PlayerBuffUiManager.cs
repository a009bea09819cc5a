/*
 * Manages the player's buff slots in the battle UI and the buff icons on teammate portraits. Awake
 * registers the static instance and builds a pool of buff effects sized to the slot count.
 * UpdateBuff maps the buff list onto slots, counting only non-fever buffs, so a fever buff feeds
 * the separate fever icon and label instead of taking a slot. New buffs are revealed after a delay
 * with a pooled effect and sound, and each effect returns to the pool two seconds later; the
 * isNewBuff and isNewUi flags on each buff coordinate this across calls.
 */
using System;
using System.Collections.Generic;
using MH;
using UnityEngine;

public class PlayerBuffUiManager : MonoBehaviour
{
	public static PlayerBuffUiManager GetInstance()
	{
		return PlayerBuffUiManager._instance;
	}

	private void Awake()
	{
		PlayerBuffUiManager._instance = this;
		this._buffEffectPool = new MGameObjectNSShaderPool(this.goBuffUi.Length, this.goBuffEffect, base.transform);
	}

	public void UpdateBuff(List<BaseBuff> buff)
	{
		string empty = string.Empty;
		int num = 0;
		// num is the next free slot while i walks the buff list, so a fever buff advances i but
		// not num.
		for (int i = 0; i < this.goBuffUi.Length; i++)
		{
			if (i >= buff.Count)
			{
				this.buffUiScript[num].DisableBuff();
				this.goBuffUi[num].SetActive(false);
				num++;
			}
			else
			{
				// A new non-fever buff is revealed once: isNewBuff is cleared here, and isNewUi
				// stays true until the delayed callback in _AddNewBuff resets it, so SetBuff below
				// leaves the slot alone during the delay.
				if (!buff[i].isFeverBuff && buff[i].isNewBuff)
				{
					this._AddNewBuff(num, buff[i]);
					buff[i].isNewBuff = false;
					buff[i].isNewUi = true;
				}
				if (!buff[i].isFeverBuff && !buff[i].isNewUi)
				{
					this.buffUiScript[num].SetBuff(-1, buff[i]);
				}
				if (buff[i].isFeverBuff || !buff[i].isNewUi)
				{
					// timeType 0 gives an R suffix, any other an s; a duration of 4.2 with
					// timeType 1 shows as 5s on the fever label.
					if (buff[i].timeType == 0)
					{
						empty = "R";
					}
					else
					{
						empty = "s";
					}
				}
				if (buff[i].isFeverBuff)
				{
					this.feverIcon.spriteName = "fevericon" + buff[i].iconId;
					// Durations of 100 or more show no number.
					if (buff[i].duration >= 100f)
					{
						this.textFeverBuffDuration.text = string.Empty;
					}
					else
					{
						this.textFeverBuffDuration.text = Mathf.CeilToInt(buff[i].duration).ToString() + empty;
					}
				}
				if (!buff[i].isFeverBuff)
				{
					num++;
				}
			}
		}
		// Hides every slot after the last one filled.
		for (; num < this.goBuffUi.Length; num++)
		{
			this.buffUiScript[num].DisableBuff();
			this.goBuffUi[num].SetActive(false);
		}
	}

	public void SetSelfBuff(int teammateIndex, BaseBuff buff)
	{
		if (BaseSingleton<TeamController>.GetInstance().GetTeammate(teammateIndex) == null)
		{
			return;
		}
		// Only buffs with no reveal pending get one; isNewUi is set right after scheduling so
		// repeat calls during the 1 second delay don't queue another.
		if (!buff.isFeverBuff && !buff.isNewUi)
		{
			BuffUiScript childBuffUi = BaseSingleton<Battle2DGui>.GetInstance().charIcon[teammateIndex].GetComponentInChildren<BuffUiScript>(true);
			if (childBuffUi != null)
			{
				GameTools.DoAction(delegate()
				{
					GameObject obj = this._buffEffectPool.AcquireObject();
					obj.transform.position = childBuffUi.transform.position;
					obj.SetActive(true);
					childBuffUi.SetBuff(teammateIndex, buff);
					childBuffUi.ShowBuff();
					// Sound is skipped only when a restore is running and the battle is
					// initialising at the same time.
					if (!Restore.GetInstance().isRunRestore || !Restore.GetInstance().isInitBattle)
					{
						BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.AddBuff);
					}
					GameTools.DoAction(delegate()
					{
						this._buffEffectPool.ReleaseObject(obj);
					}, 2f);
				}, 1f);
				buff.isNewUi = true;
			}
		}
	}

	public void RemoveSelfBuff(int teammateIndex)
	{
		// The search includes inactive children, so a hidden icon is still found.
		BuffUiScript buffui = BaseSingleton<Battle2DGui>.GetInstance().charIcon[teammateIndex].GetComponentInChildren<BuffUiScript>(true);
		if (buffui != null)
		{
			buffui.DisableBuff();
			buffui.gameObject.SetActive(false);
		}
	}

	public void RemoveBuff(List<BaseBuff> buff, bool isFeverBuff)
	{
		if (isFeverBuff)
		{
			BaseSingleton<Battle2DGui>.GetInstance().HideFeverBuff();
		}
		else
		{
			this._ReorderBuff(buff);
		}
	}

	private void _ReorderBuff(List<BaseBuff> buff)
	{
		// Calls DisableBuff on slot scripts at or past buff.Count and ShowBuff on those before it,
		// then hides any description popup on every slot.
		int num = 0;
		for (int i = 0; i < this.goBuffUi.Length; i++)
		{
			if (i >= buff.Count)
			{
				this.buffUiScript[i].DisableBuff();
				this.goBuffUi[i].SetActive(false);
			}
			else
			{
				this.buffUiScript[i].ShowBuff();
				this.goBuffUi[num].SetActive(true);
			}
			BuffDescriptionScript component = this.goBuffUi[i].GetComponent<BuffDescriptionScript>();
			if (component != null)
			{
				component.HideDescription();
			}
		}
	}

	private void _AddNewBuff(int i, BaseBuff buff)
	{
		this.goBuffUi[i].SetActive(true);
		// The slot is activated at once, but its content, effect and sound appear after
		// AnimationTime.BuffDelay.
		GameTools.DoAction(delegate()
		{
			this.buffUiScript[i].AddBuff(buff.description);
			GameObject obj = this._buffEffectPool.AcquireObject();
			obj.transform.position = this.goBuffUi[i].transform.position;
			obj.SetActive(true);
			GameTools.DoAction(delegate()
			{
				this._buffEffectPool.ReleaseObject(obj);
			}, 2f);
			if (!Restore.GetInstance().isRunRestore || !Restore.GetInstance().isInitBattle)
			{
				BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.AddBuff);
			}
			buff.isNewUi = false;
		}
, AnimationTime.BuffDelay);
	}

	public void PlayDebuffEffect()
	{
		for (int i = 0; i < this.goBuffUi.Length; i++)
		{
			if (this.goBuffUi[i].activeInHierarchy)
			{
				// Debuff effects are instantiated fresh for each active slot rather than taken
				// from the pool, and nothing here destroys them.
				GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.goDebuffEffect);
				gameObject.SetActive(false);
				gameObject.transform.position = this.goBuffUi[i].transform.position;
				gameObject.SetActive(true);
			}
		}
	}

	public int GetNumOfBuff()
	{
		int num = 0;
		// Counts active slots from the front and stops at the first inactive one; active, active,
		// inactive, active gives 2.
		for (int i = 0; i < this.goBuffUi.Length; i++)
		{
			if (this.goBuffUi[i].activeInHierarchy)
			{
				num++;
			}
			else
			{
				break;
			}
		}
		return num;
	}

	public void OnDestroy()
	{
		PlayerBuffUiManager._instance = null;
		Debug.Log("PlayerBuffUiManager is NULL");
	}

	public GameObject[] goBuffUi;

	public BuffUiScript[] buffUiScript;

	public GameObject goBuffEffect;

	/// <summary>
	/// Holds one buff effect per slot, shared by slot reveals and teammate icon reveals.
	/// </summary>
	private MGameObjectNSShaderPool _buffEffectPool;

	public GameObject goDebuffEffect;

	public UISprite feverIcon;

	public UILabel textFeverBuffDuration;

	private static PlayerBuffUiManager _instance = null;
}
