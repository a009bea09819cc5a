/// <summary>
/// QA icon content data.
/// </summary>

using UnityEngine;

[System.Serializable]
public class QAIconContentData {
	//資料ID
	public int id;
	//外掛簡稱
	public string content;
	//圖示類型
	public IconType iconType;

	//圖示類型
	public enum IconType {
		/// <summary>
		/// Unity stores enum fields by numeric value, so add new types at the end to keep saved
		/// data valid.
		/// </summary>
		Card		//卡片
		, FeverBuff //FeverBuff
		, ActiveBuff//主動Buff
		, EnemySkill//敵方技能
		, EliminateSkill//消除中心技能
	}
}
