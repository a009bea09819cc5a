/*
 * Plays a teammate's skill cut-in as a coroutine, then runs the callback. When the teammate or its
 * monster prefab is missing, it goes straight to the callback. Otherwise it instantiates the
 * prefab under the holder, plays the sound and attack, waits cutInDuration, and polls each frame
 * until the fade-out reports done before hiding and destroying it.
 */
using System.Collections;
using UnityEngine;

public class SkillCutInManager : MonoBehaviour
{
	public GameObject goCutInHolder;
	public float cutInDuration = 1f;

	private static SkillCutInManager _instance;

	public static SkillCutInManager GetInstance()
	{
		return _instance;
	}

	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		_instance = null;
	}

	public IEnumerator StartSkillCutIn(int charIdx, SimpleCallback callback)
	{
		TeammateData teammate = BaseSingleton<TeamController>.GetInstance().GetTeammate(charIdx);
		GameObject prefab;
		if (teammate != null && ResourcesManager.GetInstance().monsterPrefabDic.TryGetValue(teammate.Card.monsterId, out prefab))
		{
			GameObject go = GameTools.AddChild(goCutInHolder, prefab);
			MonsterCutIn cutIn = go.AddComponent<MonsterCutIn>();
			cutIn.InitCutScene();
			goCutInHolder.SetActive(true);
			BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.ActivateActiveSkill);
			cutIn.StartPlayAttack();
			yield return new WaitForSeconds(cutInDuration);
			bool isFaded = false;
			cutIn.FadeOut(GameTools.CreateCallback(() => isFaded = true));
			while (!isFaded)
				yield return null;
			goCutInHolder.SetActive(false);
			Destroy(go);
		}
		if (callback != null)
			callback.SendCallback();
	}
}
