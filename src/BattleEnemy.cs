/*
 * Represents one enemy in battle. It holds stats in protected ints, drives Spine animations and
 * alpha fades, handles tap targeting and runs the death sequence. InitWithData must be called
 * first: it copies stats and takes hit, lock and HP points from the main prefab, or from a sub
 * part for multi-part enemies. On death the enemy is marked dead, the kill is recorded, its UI
 * fades, a loot drop is shown after a delay, and the enemy fades out and is hidden.
 */
using System.Collections;
using System.Collections.Generic;
using AntiCheatTools.ProtectedTypes;
using UnityEngine;

public class BattleEnemy : MonoBehaviour
{
	public EnemyData enemyData;
	public MonsterPrefabData prefabData;
	public BaseEnemySkill skill;

	public Transform hitPoint;
	public Transform lockPoint;
	public Transform hpUIPoint;
	public GameObject goMainMonster;
	public GameObject goEffect;
	public Vector3 orgPos;

	public bool isTargeted;
	public bool isIgnoreDefenseUp;
	public bool isContainEffectShield;

	private intProtected _hp;
	private intProtected _maxHp;
	private intProtected _atk;
	private intProtected _def;
	private intProtected _currentCd;
	private intProtected _fixedDamage = 0;
	private intProtected _bonusDamage = 0;
	private intProtected _multiHit = 1;
	/// <summary>
	/// The key shared with the GUI and targeting; loot uses the raw position in _lootPosition
	/// instead.
	/// </summary>
	private int _positionIndex;
	private int _lootPosition;
	private bool _isDead;
	private SkeletonAnimation _animator;
	private List<Material> _materialList = new List<Material>();

	public void InitWithData(EnemyData data, MonsterPrefabData prefab)
	{
		enemyData = data;
		prefabData = prefab;
		_maxHp = data.Hp;
		_hp = data.Hp;
		_atk = data.Atk;
		_def = data.Def;
		_currentCd = data.InitCd;
		_lootPosition = data.PositionIndex;
		// Normal enemies, and indexes already at 1000 or more, are kept as they are; a sub part at
		// position 2 with sub index 1 becomes 1000*3+2+1 = 3003.
		_positionIndex = data.Type == EnemyType.Normal || data.PositionIndex >= 1000 ? data.PositionIndex : 1000 * (data.PositionIndex + 1) + data.PositionIndex + data.SubEnemyIndex;
		goMainMonster = prefab.gameObject;
		if (data.Type == EnemyType.Normal)
		{
			hitPoint = prefab.goHitPoint.transform;
			lockPoint = prefab.goLockPoint.transform;
			hpUIPoint = prefab.goHPUIPoint.transform;
		}
		else
		{
			// The sub-point lists are indexed by SubEnemyIndex.
			hitPoint = prefab.subHitPointList[data.SubEnemyIndex].transform;
			lockPoint = prefab.subLockPointList[data.SubEnemyIndex].transform;
			hpUIPoint = prefab.subHPUIList[data.SubEnemyIndex].transform;
		}
		_animator = prefab.skeletonAnimation;
		_materialList.Clear();
		// The materials are kept so that _SetAlpha can change the _Alpha value on each one.
		prefab.rendererList.ForEach(r => _materialList.Add(r.material));
	}

	#region Stats
	public int Hp { get { return _hp; } set { _hp = value; } }
	public int MaxHp { get { return _maxHp; } set { _maxHp = value; } }
	public int Atk { get { return _atk; } set { _atk = value; } }
	public int Def { get { return _def; } set { _def = value; } }
	public int currentCd { get { return _currentCd; } set { _currentCd = value; } }
	public int FixedDamage { get { return _fixedDamage; } set { _fixedDamage = value; } }
	public int BonusDamage { get { return _bonusDamage; } set { _bonusDamage = value; } }
	public int MultiHit { get { return _multiHit; } set { _multiHit = value; } }
	public bool IsDead { get { return _isDead; } set { _isDead = value; } }

	public int PositionIndex { get { return _positionIndex; } }
	public AttributeType Attribute { get { return (AttributeType)enemyData.Attribute; } }
	public MonsterSize size { get { return (MonsterSize)enemyData.Size; } }
	public int SkillId { get { return enemyData.SkillId; } }
	public int NormalCd { get { return enemyData.NormalCd; } }
	public bool IsBoss { get { return enemyData.IsBoss; } }
	public Vector3 StagePosition { get { return enemyData.StagePosition; } }

	/// <summary>
	/// The enemy attacks when its cooldown is at or below 1; a cooldown of 1 attacks this turn.
	/// </summary>
	public bool IsPerformActionEnemyAttack { get { return !_isDead && _currentCd <= 1; } }
	public bool IsPerformActionEnemySkill { get { return !_isDead; } }
	#endregion

	#region Target
	public void ToggleEnemyTargetUi()
	{
		AttackController attack = BaseSingleton<AttackController>.GetInstance();
		// A dead enemy can be untargeted but never newly targeted.
		if (!attack.isAbleToChangeTarget || (_isDead && !isTargeted))
			return;
		isTargeted = !isTargeted;
		if (isTargeted)
		{
			// Clearing the list first keeps at most one target chosen by tap.
			attack.targetPosList.Clear();
			attack.targetPosList.Add(_positionIndex);
		}
		else
		{
			attack.targetPosList.Remove(_positionIndex);
		}
		UpdateEnemyTargetUi();
	}

	public void UpdateEnemyTargetUi()
	{
		Battle2DGui gui = BaseSingleton<Battle2DGui>.GetInstance();
		gui.StartCoroutine(gui.ToggleEnemyTargetUi(_positionIndex, isTargeted && !_isDead));
	}

	void OnPress(bool isPressed)
	{
		if (isPressed)
			BaseSingleton<Battle2DGui>.GetInstance().ShowEnemyInformationPanel(_positionIndex);
		else
			BaseSingleton<Battle2DGui>.GetInstance().HideEnemyInformationPanel();
	}

	void OnClick()
	{
		ToggleEnemyTargetUi();
	}
	#endregion

	#region Animation
	public void StartPlayIdle()
	{
		StopAllCoroutines();
		_PlayIdle();
	}

	void _PlayIdle()
	{
		// Falls back from idle to a random pick; integer Random.Range excludes its maximum, so 1
		// or 2 is cast to EnemyAnimation.
		if (_GetAnimationClip(EnemyAnimation.idle) != null)
			_PlayAnimation(EnemyAnimation.idle);
		else if (_GetAnimationClip(EnemyAnimation.idle_B) != null)
			_PlayAnimation((EnemyAnimation)Random.Range(1, 3));
		else
			_PlayAnimation(EnemyAnimation.idle_A);
	}

	public void StartPlayAttack(SimpleCallback callback = null)
	{
		StopAllCoroutines();
		StartCoroutine(_PlayAttack(callback));
	}

	IEnumerator _PlayAttack(SimpleCallback callback)
	{
		Spine.Animation clip = _GetAnimationClip(EnemyAnimation.attack);
		if (clip != null)
		{
			_PlayAnimation(EnemyAnimation.attack);
			// The callback fires halfway through the attack clip, or at once when there is no
			// clip.
			yield return new WaitForSeconds(clip.Duration / 2f);
		}
		if (callback != null)
			callback.SendCallback();
		if (clip != null)
			yield return new WaitForSeconds(clip.Duration / 2f);
		_PlayIdle();
	}

	public void PauseAnimation()
	{
		if (_animator != null)
			_animator.timeScale = 0f;
	}

	public void ResumeAnimation()
	{
		if (_animator != null)
			_animator.timeScale = 1f;
	}

	Spine.Animation _GetAnimationClip(EnemyAnimation name)
	{
		return _animator == null ? null : _animator.skeleton.Data.FindAnimation(name.ToString());
	}

	void _PlayAnimation(EnemyAnimation name)
	{
		if (_animator != null)
			_animator.AnimationName = name.ToString();
	}

	public void FadeIn()
	{
		StartCoroutine(_TweenAlpha(0f, 1f, AnimationTime.SpawnEnemyDuration));
	}

	IEnumerator _TweenAlpha(float from, float to, float duration)
	{
		for (float time = 0f; time < duration; time += Time.deltaTime)
		{
			_SetAlpha(GameMaths.EaseOutSine(from, to, time / duration));
			yield return null;
		}
		// Setting the end value explicitly lands exactly on it, since the loop stops before the
		// ratio reaches 1.
		_SetAlpha(to);
	}

	void _SetAlpha(float alpha)
	{
		for (int i = 0; i < _materialList.Count; i++)
			_materialList[i].SetFloat("_Alpha", alpha);
	}
	#endregion

	#region Dead
	public void StartDeadAnimation()
	{
		_isDead = true;
		isTargeted = false;
		BattleStatController.AddKilledMonster(enemyData.Id);
		BattleEnemyController enemyController = BaseSingleton<BattleEnemyController>.GetInstance();
		Battle2DGui gui = BaseSingleton<Battle2DGui>.GetInstance();
		gui.EnemyUiFadeOut(_positionIndex, AnimationTime.EnemyFadeOutDuration);
		enemyController.EnemyDeadEffect(this);
		if (enemyData.Type == EnemyType.Normal)
			enemyController.EnableShadow(_positionIndex, false, prefabData.shadowPosOffset, prefabData.shadowScale);
		BattleController battle = BaseSingleton<BattleController>.GetInstance();
		// Loot is looked up by the current wave and the enemy's original position.
		LootData.Loot loot = battle.battleData.LootData[battle.CurrentWave, _lootPosition];
		Vector3 dropPos = hitPoint.position;
		// The drop appears after ShowDropDelay; loot types other than these three show nothing.
		GameTools.DelayAction(gui, () =>
		{
			switch (loot.Type)
			{
				case LootType.Card:
					gui.ShowDropCard(dropPos, loot);
					break;
				case LootType.Coin:
					gui.ShowDropCoin(dropPos, loot);
					break;
				case LootType.Item:
					gui.ShowDropItem(dropPos, loot);
					break;
			}
		}, AnimationTime.ShowDropDelay);
		StartCoroutine(_Dead());
	}

	IEnumerator _Dead()
	{
		if (enemyData.Type != EnemyType.Child)
			yield return StartCoroutine(_TweenAlpha(1f, 0f, AnimationTime.EnemyFadeOutDuration));
		BaseSingleton<Battle2DGui>.GetInstance().DestroyEnemyUi(_positionIndex);
		if (goEffect != null)
			goEffect.SetActive(false);
		if (enemyData.Type == EnemyType.Normal)
			gameObject.SetActive(false);
	}
	#endregion
}
