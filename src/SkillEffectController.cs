/*
 * Spawns, shows and hides battle visual effects from prefab and object references assigned on this
 * component, and exposes them through a static instance that is set in Awake and cleared in
 * OnDestroy. Most one-shot effects are instantiated at a world position, parented under this
 * controller by _AddEffect, and some also play a battle sound through AudioManager. Poison and the
 * left and right bind-eliminate effects are created on first use, cached in private fields, and
 * reactivated later instead of being created again. Bind particles fly to a target with a Go
 * tween, and on arrival they create persistent effects that are handed to the character icons in
 * Battle2DGui.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillEffectController : MonoBehaviour {
	public Transform leftUIAnchor;    //左角色UI錨
	public Transform rightUIAnchor;   //右角色UI錨
	public Transform leftEnemyUIAnchor;    //左敵人UI錨
	public Transform rightEnemyUIAnchor;   //右敵人UI錨

	public GameObject goDelayEffect;                    //delay特效
	public GameObject goReduceCdEffect;                 //減cd特效
	public GameObject goResetCdEffect;                  //重拉cd特效
	public GameObject goReduceBindEffect;               //減綁呪特效
	public GameObject goBindEffect;                     //綁呪特效
	public GameObject goBindActiveSkillEffect;          //綁呪特效
	public GameObject goBindParticle;                   //綁呪特效
	public GameObject goIncreaseCdEffect;               //増加cd特效
	public GameObject goPoisonEffect;                   //中毒特效
	private GameObject _goPoisonEffect;                 //中毒特效
	public GameObject goBindEliminateSkillEffectL;      //主動技能特效
	private GameObject _goBindEliminateSkillEffectL;    //主動技能特效
	public GameObject goBindEliminateSkillEffectR;      //主動技能特效
	private GameObject _goBindEliminateSkillEffectR;    //主動技能特效
	public GameObject goEliminateStopEffect;            //ES特効
	public GameObject goTimeStopEffect;                 //時間停止
	public GameObject goConsumeBlock;                   //消耗磚
	public GameObject goConsumeBlockExp;                //消耗磚 經驗版
	public GameObject goGuardBreak;						//守備破壞
	public GameObject goShieldEffect;					//屏障特效

	private Dictionary<BattleEnemy, GoTweenChain> chainDict = new Dictionary<BattleEnemy, GoTweenChain>();

	private static SkillEffectController _instance = null;
	/// <summary>
	/// Returns the component captured in Awake, which is null before Awake has run and after
	/// OnDestroy.
	/// </summary>
	public static SkillEffectController GetInstance() {
		return _instance;
	}

	void Awake () {
		_instance = this;
	}
	
	/// <summary>
	/// Reparents a spawned effect under this controller, so the effect moves with this object and
	/// is destroyed along with it.
	/// </summary>
	private void _AddEffect(GameObject go)
	{
		go.transform.parent = this.transform;	
	}

	#region Delay
	public void ShowDelayEffect(Vector3 pos)
	{
		var go = (GameObject)Instantiate(goDelayEffect);
		go.transform.position = pos;
		_AddEffect(go);
		BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.AS_Delay);
	}
	#endregion

	#region ReduceCd;
	public void ShowReduceCdEffect(Vector3 pos)
	{
		var go = (GameObject)Instantiate(goReduceCdEffect);
		go.transform.position = pos;
		_AddEffect(go);
		BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.AS_ReduceCd);
	}
	#endregion

	#region ResetCd
	public void ShowResetCdEffect(Vector3 pos)
	{
		var go = (GameObject)Instantiate(goResetCdEffect);
		go.transform.position = pos;
		_AddEffect(go);
	}
	#endregion

	#region ReduceBind
	public void ShowReduceBindEffect(Vector3 pos)
	{
		var go = (GameObject)Instantiate(goReduceBindEffect);
		go.transform.position = pos;
		_AddEffect(go);
	}
	#endregion

	#region IncreaseBind
	/// <summary>
	/// Instantiates a bind particle at start and tweens it to end over 0.3 s with cubic-in easing.
	/// On completion the particle is destroyed, and two new effects are spawned at end and given to
	/// character icon idx, so idx must be a valid index into charIcon.
	/// </summary>
	public void ShowBindParticle(int idx, Vector3 start, Vector3 end)
	{
		var eff = (GameObject)Instantiate(goBindParticle);
		_AddEffect(eff);
		eff.transform.position = start;
		Go.to(eff.transform, 0.3f, new GoTweenConfig().position(end, false).setEaseType(GoEaseType.CubicIn)).setOnCompleteHandler((c) =>
		{
			Destroy(eff);
            BaseSingleton<Battle2DGui>.GetInstance().charIcon[idx].AddBind(ShowBindEffect(end));
            BaseSingleton<Battle2DGui>.GetInstance().charIcon[idx].AddBindActiveSkill(ShowBindActiveSkillEffect(end));
		});
	}
	
	/// <summary>
	/// Returns the instance so the caller, here a character icon, can keep and later remove it.
	/// </summary>
	public GameObject ShowBindEffect(Vector3 pos)
	{
		var go = (GameObject)Instantiate(goBindEffect);
		go.transform.position = pos;
		_AddEffect(go);
		return go;
	}
	#endregion

	#region BindActiveSkill
	/// <summary>
	/// Makes the same 0.3 s flight as ShowBindParticle with the active-skill prefab. On arrival it
	/// attaches a new effect only when the icon has none yet, so repeated calls do not stack
	/// duplicates.
	/// </summary>
	public void ShowBindActiveSkillParticle(int idx, Vector3 start, Vector3 end)
	{
		var eff = (GameObject)Instantiate(goBindActiveSkillEffect);
		_AddEffect(eff);
		eff.transform.position = start;
		Go.to(eff.transform, 0.3f, new GoTweenConfig().position(end, false).setEaseType(GoEaseType.CubicIn)).setOnCompleteHandler((c) =>
		{
			Destroy(eff);
            if (!BaseSingleton<Battle2DGui>.GetInstance().charIcon[idx].ContainBindActiveSkill())
			{
                BaseSingleton<Battle2DGui>.GetInstance().charIcon[idx].AddBindActiveSkill(ShowBindActiveSkillEffect(end));
			}
		});
	}

	public GameObject ShowBindActiveSkillEffect(Vector3 pos)
	{
		var go = (GameObject)Instantiate(goBindActiveSkillEffect);
		go.transform.position = pos;
		_AddEffect(go);
		return go;
	}
	#endregion

	#region IncreaseCd
	public void ShowIncreaseCdEffect(Vector3 pos)
	{
		var go = (GameObject)Instantiate(goIncreaseCdEffect);
		go.transform.position = pos;
		_AddEffect(go);
	}
	#endregion

	#region Poison
	/// <summary>
	/// The first call only instantiates, because a fresh instance starts with its prefab's own
	/// emission settings. Later calls turn emission back on and reactivate the cached object.
	/// </summary>
	public void ShowPoisonEffect()
	{
		if (_goPoisonEffect == null)
		{
			_goPoisonEffect = (GameObject)Instantiate(goPoisonEffect);
			_AddEffect(_goPoisonEffect);
			return;
		}
		_SetPoisonEmission(true);
		_goPoisonEffect.SetActive(true);
	}
	public void HidePoisonEffect()
	{
		// Emission is stopped first so that live particles can finish, and the object is
		// deactivated 2 s later through GameTools.DoAction.
		if (_goPoisonEffect != null)
		{
			_SetPoisonEmission(false);
			GameTools.DoAction(delegate {
				_goPoisonEffect.SetActive(false);
			}, 2f);
		}
	}
	/// <summary>
	/// Walks exactly two levels, the direct children and their children. A ParticleSystem on the
	/// root itself or deeper down is not touched.
	/// </summary>
	private void _SetPoisonEmission(bool active)
	{
		ParticleSystem part;
		foreach (Transform Trans in _goPoisonEffect.transform)
		{
			part = Trans.GetComponent<ParticleSystem>();
			if (part != null)
			{
				// EmissionModule is a struct view onto the particle system, so setting enabled on
				// this local copy still changes the system.
				ParticleSystem.EmissionModule emission = part.emission;
				emission.enabled = active;
			}
			foreach (Transform Trans2 in Trans.transform)
			{
				part = Trans2.GetComponent<ParticleSystem>();
				if (part != null)
				{
					ParticleSystem.EmissionModule emission = part.emission;
					emission.enabled = active;
				}
			}
		}
	}
	#endregion

	#region ShowBindEliminateSkillEffect
	/// <summary>
	/// direct is tested as flags, so a value with both Left and Right set shows both sides in one
	/// call. Each side is created lazily under its UI anchor and then reset to the anchor origin at
	/// unit scale, which also undoes the slide-out offset left by HideBindEliminateSkillEffect.
	/// </summary>
	public void ShowBindEliminateSkillEffect(LeftOrRight direct)
	{
		if ((direct & LeftOrRight.Left) == LeftOrRight.Left)
		{
			if (_goBindEliminateSkillEffectL == null)
			{
				_goBindEliminateSkillEffectL = (GameObject)Instantiate(goBindEliminateSkillEffectL);
				_goBindEliminateSkillEffectL.transform.parent = leftUIAnchor;
			}
			if (_goBindEliminateSkillEffectL != null)
			{
				_goBindEliminateSkillEffectL.transform.localPosition = Vector3.zero;
				_goBindEliminateSkillEffectL.transform.localScale = Vector3.one;
				_goBindEliminateSkillEffectL.SetActive(true);
			}
		}
		if ((direct & LeftOrRight.Right) == LeftOrRight.Right)
		{
			if (_goBindEliminateSkillEffectR == null)
			{
				_goBindEliminateSkillEffectR = (GameObject)Instantiate(goBindEliminateSkillEffectR);
				_goBindEliminateSkillEffectR.transform.parent = rightUIAnchor;
			}
			if (_goBindEliminateSkillEffectR != null)
			{
				_goBindEliminateSkillEffectR.transform.localPosition = Vector3.zero;
				_goBindEliminateSkillEffectR.transform.localScale = Vector3.one;
				_goBindEliminateSkillEffectR.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Slides each requested side outward over 0.3 s, the left to local x -50 and the right to +50
	/// with y and z kept, and deactivates it when the tween completes. A side that was never shown
	/// is skipped because its cached field is still null.
	/// </summary>
	public void HideBindEliminateSkillEffect(LeftOrRight direct)
	{
		if ((direct & LeftOrRight.Left) == LeftOrRight.Left && _goBindEliminateSkillEffectL != null)
		{
			Go.to(_goBindEliminateSkillEffectL.transform, 0.3f, new GoTweenConfig().localPosition(GameTools.V3(-50f, _goBindEliminateSkillEffectL.transform.localPosition.y, _goBindEliminateSkillEffectL.transform.localPosition.z), false)).setOnCompleteHandler((c) =>
			{
				_goBindEliminateSkillEffectL.SetActive(false);
			});
		}
		if ((direct & LeftOrRight.Right) == LeftOrRight.Right && _goBindEliminateSkillEffectR != null)
		{
			Go.to(_goBindEliminateSkillEffectR.transform, 0.3f, new GoTweenConfig().localPosition(GameTools.V3(50f, _goBindEliminateSkillEffectR.transform.localPosition.y, _goBindEliminateSkillEffectR.transform.localPosition.z), false)).setOnCompleteHandler((c) =>
			{
				_goBindEliminateSkillEffectR.SetActive(false);
			});
		}
	}

	/// <summary>
	/// Disables and then re-enables the UISprite on each direct child of check; grandchildren are
	/// not visited.
	/// </summary>
	private void _RefreshSprite(Transform check)
	{
		foreach (Transform Trans in check)
		{
			UISprite sprite = Trans.GetComponent<UISprite>();
			if (sprite != null)
			{
				sprite.enabled = false;
				sprite.enabled = true;
			}
		}
	}
	#endregion

	#region EliminateStop
	/// <summary>
	/// Toggles the referenced object itself; nothing is instantiated, and the time-stop pair below
	/// works the same way.
	/// </summary>
	public void ShowEliminateStopEffect()
	{
		goEliminateStopEffect.SetActive(true);
	}

	public void HideEliminateStopEffect()
	{
		goEliminateStopEffect.SetActive(false);
	}
	#endregion

	#region TimeStop
	public void ShowTimeStopEffect()
	{
		goTimeStopEffect.SetActive(true);
	}

	public void HideTimeStopEffect()
	{
		goTimeStopEffect.SetActive(false);
	}
	#endregion
	#region Combo Animation
	/// <summary>
	/// Uses the experience variant when isExp is set, and returns without sound if the chosen
	/// prefab is unassigned. This effect is not parented under the controller and is destroyed
	/// after 1 s.
	/// </summary>
	public void ShowConsumeBlock(Vector3 worldPos, bool isExp = false)
	{
		GameObject go = isExp ? goConsumeBlockExp : goConsumeBlock;
        GameObject effect = null;

        if (go != null)
	        effect = (GameObject)Instantiate(go);
	        
        if (effect == null)
            return;
        var Trans = effect.transform;
        Trans.position = worldPos;
        // With no parent, the local rotation and scale equal the world ones, so any rotation or
        // scale stored on the prefab is cleared.
        Trans.localEulerAngles = Vector3.zero;
		Trans.localScale = Vector3.one;
		
		BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.ES_ExplodeBrick);
		
		GameTools.DoAction (delegate() {
			Destroy(effect);
		}, 1f);
	}
	#endregion
	#region GuardBreak
	public void ShowGuardBreak(Vector3 pos)
	{
		var go = (GameObject)Instantiate(goGuardBreak);
		go.transform.position = pos;
		_AddEffect(go);
		BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.AS_GuardBreak);
	}
	#endregion
	#region Shield
	/// <summary>
	/// Returns the ShieldEffect of a new, unparented instance, so the caller owns its placement and
	/// lifetime; the result is null if the prefab has no such component.
	/// </summary>
	public ShieldEffect CreateShieldEffect()
	{
		ShieldEffect effect = ((GameObject)Instantiate(goShieldEffect)).GetComponent<ShieldEffect>();
		return effect;
	}
	#endregion

	public void OnDestroy()
	{
		_instance = null;
	}
}
