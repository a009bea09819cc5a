/*
 * Caches loaded assets in dictionaries keyed by id or name, loads them from Resources on demand,
 * and queues missing monster and scene bundles on the bundle loader. Most Load...ToDic coroutines
 * fill a dictionary only when the key is absent. The Switch methods clear groups of caches, then
 * await Resources.UnloadUnusedAssets, keeping isTextureSwitching true until that finishes.
 * GetInstance creates the object on first call and it survives scene loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResourcesManager : MonoBehaviour
{
	private static ResourcesManager _instance;

	public Dictionary<int, GameObject> monsterPrefabDic = new Dictionary<int, GameObject>();
	public Dictionary<int, UIAtlas> monsterAtlasDic = new Dictionary<int, UIAtlas>();
	public Dictionary<int, GameObject> battleSceneDic = new Dictionary<int, GameObject>();
	public Dictionary<int, UIAtlas> sceneAtlasDic = new Dictionary<int, UIAtlas>();
	public Dictionary<string, Texture> textureDic = new Dictionary<string, Texture>();
	internal Dictionary<BGMusic, AudioClip> bgmDic = new Dictionary<BGMusic, AudioClip>();
	/// <summary>
	/// True from the start of a texture-group switch until its asset unload completes; callers can
	/// poll it to wait.
	/// </summary>
	public bool isTextureSwitching;

	private readonly List<string> _chatBotTextures = new List<string>();

	public static ResourcesManager GetInstance()
	{
		if (_instance == null)
		{
			GameObject go = new GameObject("[ResourcesManager]");
			DontDestroyOnLoad(go);
			_instance = go.AddComponent<ResourcesManager>();
		}
		return _instance;
	}

	void Awake()
	{
		// A later instance waking takes over the static slot; the menu scene atlas is loaded into
		// slot 0 right away.
		_instance = this;
		_LoadMenuGroup();
	}

	#region Monsters

	public IEnumerator MakeSureMonsterPrefabIsReady(int monsterId, bool isOnlyAdd = false, bool isShowLoading = false)
	{
		return MakeSureMonsterPrefabIsReady(new List<int> { monsterId }, isOnlyAdd, isShowLoading);
	}

	public IEnumerator MakeSureMonsterPrefabIsReady(List<int> monsterIds, bool isOnlyAdd = false, bool isShowLoading = false)
	{
		foreach (int id in monsterIds)
		{
			// Negative ids and ids already cached are skipped, so only missing prefabs are queued.
			if (id >= 0 && !monsterPrefabDic.ContainsKey(id))
				ABLoader.GetInstance().AddDownload(AssetsBundleType.Monsters, id.ToString());
		}
		// With isOnlyAdd the ids are only queued, so a caller can batch several requests before a
		// single download run.
		if (!isOnlyAdd)
			yield return StartCoroutine(_DownloadQueue(isShowLoading));
	}

	public IEnumerator LoadMonsterPrefabToDic(int monsterId, Dictionary<int, GameObject> dic = null)
	{
		// A null dic means the shared monsterPrefabDic.
		dic = dic ?? monsterPrefabDic;
		if (!dic.ContainsKey(monsterId))
		{
			ABLoader.GetInstance().isLoading = true;
			// Resources.Load returns null for a missing asset; the null is still stored, so the
			// key counts as present and later calls do not retry.
			dic[monsterId] = Resources.Load<GameObject>("Monsters/" + monsterId);
			yield return null;
			ABLoader.GetInstance().isLoading = false;
		}
	}

	public IEnumerator UnLoadMonsterPrefabFromDic(int monsterId)
	{
		monsterPrefabDic.Remove(monsterId);
		// Removing the entry drops this cache's reference; the unload then frees assets no longer
		// referenced anywhere.
		yield return Resources.UnloadUnusedAssets();
	}

	public void ClearAllMonsterPrefabFromDic(Dictionary<int, GameObject> dic)
	{
		(dic ?? monsterPrefabDic).Clear();
	}

	public IEnumerator LoadMonsterIconAtlasToDic(int spriteSheetId)
	{
		if (!monsterAtlasDic.ContainsKey(spriteSheetId))
			monsterAtlasDic[spriteSheetId] = Resources.Load<UIAtlas>("MonsterIcons/MonsterIcon" + spriteSheetId);
		yield return null;
	}

	public void ClearAllMonsterIconAtlasFromDic()
	{
		monsterAtlasDic.Clear();
	}

	private IEnumerator _DownloadQueue(bool isShowLoading)
	{
		ABLoader loader = ABLoader.GetInstance();
		// Returns at once when nothing is queued and no download is running.
		if (!loader.IsAnythingNeedToLoad() && !loader.isDownloading)
			yield break;
		if (isShowLoading)
			DialogManager.GetInstance().ShowLoadingDialog();
		// If a download is already running, this coroutine only waits on it rather than starting
		// another.
		if (!loader.isDownloading)
			loader.StartDownload(null);
		while (loader.isDownloading)
			yield return null;
		// The dialog is closed only while the loading dialog is still showing.
		if (isShowLoading && DialogManager.GetInstance().IsShowingDialog(DialogTypeDetail.LoadingDialog))
			DialogManager.GetInstance().CloseDialog();
	}

	#endregion

	#region Scenes, textures, buttons

	public IEnumerator MakeSureBattleSceneIsReady(int sceneId)
	{
		if (!battleSceneDic.ContainsKey(sceneId))
			ABLoader.GetInstance().AddDownload(AssetsBundleType.Scene, sceneId.ToString());
		yield return StartCoroutine(_DownloadQueue(false));
	}

	public IEnumerator LoadBattleSceneToDic(int sceneId)
	{
		if (!battleSceneDic.ContainsKey(sceneId))
			battleSceneDic[sceneId] = Resources.Load<GameObject>("Scenes/Scene" + sceneId);
		yield return null;
	}

	public void ClearAllBattleSceneFromDic()
	{
		battleSceneDic.Clear();
	}

	public IEnumerator LoadTextureToDic(string name)
	{
		// Unlike the prefab and atlas caches, this reloads even when the name is already cached.
		_AddTexture(name, Resources.Load<Texture>("Textures/" + name));
		yield return null;
	}

	public void ClearAllTextureFromDic()
	{
		textureDic.Clear();
	}

	public IEnumerator LoadTextureInAtlasToDic(int atlasId, bool isNgui, bool immediate)
	{
		_AddTexture("Atlas" + atlasId, Resources.Load<Texture>("Atlas/" + (isNgui ? "NGUI/" : "UGUI/") + atlasId));
		// With immediate the coroutine ends without waiting a frame.
		if (!immediate)
			yield return null;
	}

	public IEnumerator UnLoadTextureInAtlasFromDic(int atlasId, bool isNgui)
	{
		textureDic.Remove("Atlas" + atlasId);
		yield return Resources.UnloadUnusedAssets();
	}

	public void LoadChatBotTexture()
	{
		foreach (Texture texture in Resources.LoadAll<Texture>("Live2D/ChatBot"))
		{
			_AddTexture(texture.name, texture);
			_chatBotTextures.Add(texture.name);
		}
	}

	public void UnloadChatBotTexture()
	{
		// Only the names recorded by LoadChatBotTexture are removed; other textures stay.
		_chatBotTextures.ForEach(name => textureDic.Remove(name));
		_chatBotTextures.Clear();
	}

	public void PreloadTower()
	{
		// The result is discarded; the call only brings the Tower assets into memory.
		Resources.LoadAll<GameObject>("Tower");
	}

	public GameObject GetButton(int index)
	{
		// Not cached: every call goes through Resources.Load.
		return Resources.Load<GameObject>("Prefabs/Buttons/Button" + index);
	}

	private void _AddTexture(string name, Texture texture)
	{
		// A null load is dropped, so a missing texture leaves any earlier entry under that name in
		// place.
		if (texture != null)
			textureDic[name] = texture;
	}

	#endregion

	#region Texture groups and clearing

	public void SwitchTextureGroup(bool isEnteringBattle)
	{
		_Switch(() => {
			// Entering battle empties the textures and scene atlases; leaving restores only the
			// menu scene atlas.
			if (isEnteringBattle) { textureDic.Clear(); sceneAtlasDic.Clear(); }
			else _LoadMenuGroup();
		});
	}

	public void SwitchTextureGroup2(bool reload)
	{
		_Switch(() => {
			textureDic.Clear();
			sceneAtlasDic.Clear();
			monsterAtlasDic.Clear();
			// Clears monster atlases too, unlike SwitchTextureGroup.
			if (reload) _LoadMenuGroup();
		});
	}

	public void SwitchTextureEnteringBattle()
	{
		SwitchTextureGroup(true);
	}

	public void SwitchTextureReleaseBattle(bool backToMenu)
	{
		_Switch(() => {
			battleSceneDic.Clear();
			monsterAtlasDic.Clear();
			bgmDic.Clear();
			if (backToMenu) _LoadMenuGroup();
		});
	}

	public void ClearAllBgmFromDic()
	{
		bgmDic.Clear();
	}

	public void ClearAllDic()
	{
		monsterPrefabDic.Clear();
		monsterAtlasDic.Clear();
		battleSceneDic.Clear();
		sceneAtlasDic.Clear();
		textureDic.Clear();
		bgmDic.Clear();
	}

	private void _LoadMenuGroup()
	{
		// Always reloads and replaces slot 0, even when it is already set.
		sceneAtlasDic[0] = Resources.Load<UIAtlas>("Atlas/SceneAtlas");
	}

	private void _Switch(Action change)
	{
		isTextureSwitching = true;
		change();
		// The change runs at once; only the asset unload is awaited.
		StartCoroutine(_WaitUnload());
	}

	private IEnumerator _WaitUnload()
	{
		yield return Resources.UnloadUnusedAssets();
		isTextureSwitching = false;
	}

	#endregion
}
