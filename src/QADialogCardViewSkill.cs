/*
 * Shows a fixed, text-only dialog that explains card skills. Setup applies the sorting order and
 * fills each label from a localized key in the MCSV table. It then checks for a scroll bar without
 * the options used by the list dialog, and shows the dialog.
 */
using UnityEngine;

/// <summary>
/// 卡片技能詳細
/// </summary>
public class QADialogCardViewSkill : QADialog {

	//title
	[SerializeField] UILabel lblTitle;
	//content
	[SerializeField] UILabel lblContent1;
	//content
	[SerializeField] UILabel lblContent2;
	//獎牌
	[SerializeField] UILabel lblBronze;
	/// <summary>
	/// Silver and gold take the second and third instruction keys; bronze takes the first.
	/// </summary>
	[SerializeField] UILabel lblSilver;
	[SerializeField] UILabel lblGold;
	//警告語句
	[SerializeField] UILabel lblWarn;

	//用來計算總高度
	private int totalSize = 0;
	//高度
	float svHeight;

	//============================

	protected override void Start () {
		base.Start ();
	}

	//Update is called once per frame
	void Update () {
	
	}

	//============================

	//批次設置
	public void Setup(int _sortingOrder) {
		//設置排序層級
		SetupSortingOrder(_sortingOrder);

		// Every label must be assigned in the inspector, because each one is written without a
		// null check.
		lblTitle.text = LM.Text("LABEL_SKILLINFO", TranslationTable.MCSV);
		lblContent1.text = LM.Text("DIALOG_CV_CONTENT1", TranslationTable.MCSV);
		lblContent2.text = LM.Text("DIALOG_CV_CONTENT2", TranslationTable.MCSV);
		lblBronze.text = LM.Text("DIALOG_CV_INSTRUCTION1", TranslationTable.MCSV);
		lblSilver.text = LM.Text("DIALOG_CV_INSTRUCTION2", TranslationTable.MCSV);
		lblGold.text = LM.Text("DIALOG_CV_INSTRUCTION3", TranslationTable.MCSV);
		lblWarn.text = LM.Text("DIALOG_CV_REMIND", TranslationTable.MCSV);

		//檢查是否有滾軸
		CheckNeedScrollBar(false , false);

		//顯示
		Show();
	}
}
