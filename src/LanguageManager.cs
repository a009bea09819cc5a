/*
 * Holds the current UI language in a static field and restores it from saved prefs in Awake. On a
 * change it reloads the text tables, refreshes every label that has a key and tells the server.
 * GetInstance creates a persistent host object when none exists.
 */
using System.Collections;
using MH;
using UnityEngine;

public class LanguageManager : MonoBehaviour
{
	private static LanguageManager _instance;

	public static UserLanguage currentLanguage = UserLanguage.en_US;

	public static LanguageManager GetInstance()
	{
		if (_instance == null)
		{
			GameObject go = new GameObject("[LanguageManager]");
			DontDestroyOnLoad(go);
			_instance = go.AddComponent<LanguageManager>();
		}
		return _instance;
	}

	void Awake()
	{
		_instance = this;
		GameUtils.curLangSetting = MPlayerPrefs.LoadPref<string>("languageInUse", string.Empty);
		if (GameUtils.curLangSetting != string.Empty)
			currentLanguage = getUserLanguage(GameUtils.curLangSetting);
	}

	public static UserLanguage getUserLanguage(string code)
	{
		UserLanguage language;
		// Hyphens become underscores and case is ignored, so "en-us" parses as en_US.
		if (!string.IsNullOrEmpty(code) && System.Enum.TryParse(code.Replace('-', '_'), true, out language))
			return language;
		// Codes that don't parse fall back by prefix: any code starting with "gb" in any case maps
		// to zh_CN, and everything else, including null or empty, maps to en_US.
		return code != null && code.ToLower().StartsWith("gb") ? UserLanguage.zh_CN : UserLanguage.en_US;
	}

	public void ChangeLanguage(UserLanguage language)
	{
		GameUtils.curLangSetting = YPData.userData.languageInUse = language.ToString();
		StartCoroutine(ReloadCSV(language));
		APICallHelper.ChangeLanguage(language.ToString(), data => { }, null);
	}

	public IEnumerator ReloadCSV(UserLanguage language)
	{
		currentLanguage = language;
		LM.Reload();
		yield return null;
		foreach (MHLabel label in FindObjectsOfType<MHLabel>())
		{
			if (!string.IsNullOrEmpty(label.keyID))
				label.text = LM.Text(label.keyID, TranslationTable.MCSV);
		}
	}
}
