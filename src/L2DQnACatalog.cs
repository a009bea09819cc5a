/*
 * Builds a vertical list of catalog buttons under this object, one per Q&A section title.
 * GetMainKeys and GetCatalogText return 16 entries each in the same order, so index i of one
 * matches index i of the other. LMText falls back to built-in Chinese or English text when the
 * translation lookup still returns a "LABEL" key. PageIn rebuilds the list when the child count
 * differs from the title count. It destroys the old buttons, ensures a drag-through top margin,
 * instantiates and measures one button per title, then lays the buttons out using the widest and
 * tallest label.
 */
using System;
using UnityEngine;

public class L2DQnACatalog : MonoBehaviour
{
	public L2DQnARoot root;
	public GameObject prefab;
	public Transform[] buttons;

	/// <summary>
	/// Keys are index-aligned with GetCatalogText; for example, index 7 "CardView" pairs with the
	/// LABEL_L2D_QUESTION_CARD_TITLE entry.
	/// </summary>
	public string[] GetMainKeys()
	{
		return new string[] {
			"Main",
			"Stage",
			"ChooseHelper",
			"BattlePreview",
			"Battle",
			"Team",
			"Inventory",
			"CardView",
			"Sell",
			"Shop",
			"Summon",
			"Stone",
			"Network",
			"Reward",
			"Friend",
			"Mailbox",
		};
	}

	string LMText(string key, string chi, string eng)
	{
		// A result that still starts with "LABEL" is treated as untranslated, so the literal
		// Chinese or English text is used instead.
		var res = LM.Text(key, TranslationTable.MCSV);
		if (res.StartsWith("LABEL"))
		{
			// The language code is lowercased, so "ZH-TW" or "GB" also select the Chinese text,
			// and every other code selects English.
			var lang = YPData.userData.languageInUse.ToLower();
			if (lang.StartsWith("zh") || lang.StartsWith("gb"))
			{
				res = chi;
			}
			else
			{
				res = eng;
			}
		}
		return res;
	}

	public string[] GetCatalogText()
	{
		return new string[] {
			LMText("LABEL_L2D_QUESTION_MAP_TITLE", "主頁指南", "Homepage Q&A"),
			LMText("LABEL_L2D_QUESTION_STAGE_TITLE", "副本指南", "Stage & Floor Q&A"),
			LMText("LABEL_L2D_QUESTION_HELPER_TITLE", "戰友指南", "Allies Q&A"),
			LMText("LABEL_L2D_QUESTION_PREBATTLE_TITLE", "備戰指南", "Pre-Battle Q&A"),
			LMText("LABEL_L2D_QUESTION_BATTLE_TITLE", "戰鬥指南", "Battles Q&A"),
			LMText("LABEL_L2D_QUESTION_TEAM_TITLE", "隊伍指南", "Teams Q&A"),
			LMText("LABEL_L2D_QUESTION_INVENTORY_TITLE", "背包指南", "Inventory Q&A"),
			LMText("LABEL_L2D_QUESTION_CARD_TITLE", "英雄指南", "Heroes Q&A"),
			LMText("LABEL_L2D_QUESTION_SELL_TITLE", "出售指南", "Selling Q&A"),
			LMText("LABEL_L2D_QUESTION_SHOP_TITLE", "商店指南", "Shop Q&A"),
			LMText("LABEL_L2D_QUESTION_SUMMON_TITLE", "召喚指南", "Summoning Q&A"),
			LMText("LABEL_L2D_QUESTION_STONE_TITLE", "購買指南", "Timestone Store Q&A"),
			LMText("LABEL_L2D_QUESTION_NETWORK_TITLE", "社區指南", "Network Q&A"),
			LMText("LABEL_L2D_QUESTION_REWARD_TITLE", "獎賞指南", "Rewards Q&A"),
			LMText("LABEL_L2D_QUESTION_FRIEND_TITLE", "好友指南", "Friends Q&A"),
			LMText("LABEL_L2D_QUESTION_MAILBOX_TITLE", "信箱指南", "Inbox Q&A"),
		};
	}

	public void PageIn(string key)
	{
		var count = buttons == null ? 0 : buttons.Length;
		var texts = GetCatalogText();
		if (transform.childCount != texts.Length)
		{
			// force remove and recreate
			if (buttons == null)
				buttons = new Transform[0];
			// Each old button is destroyed and its slot nulled before the array is replaced with
			// one sized to the title count.
			for (var i = 0; i < buttons.Length; ++i)
			{
				GameObject.Destroy(buttons[i].gameObject);
				buttons[i] = null;
			}
			buttons = new Transform[texts.Length];

			// preset margin top
			BoxCollider marginBox = null;
			UIWidget marginWidget = null;
			var marginObj = transform.FindChild("(Margin)");
			// The margin child is created only once and found again by its "(Margin)" name. It is
			// 25 units tall, top-pivoted and invisible, and it keeps a collider and
			// UIDragScrollView so the empty strip still drags the scroll view.
			if (marginObj == null)
			{
				var obj = new GameObject();
				obj.name = "(Margin)";
				obj.transform.parent = transform;
				obj.transform.localPosition = Vector3.zero;
				obj.transform.localScale = Vector3.one;
				marginWidget = obj.AddComponent<UIWidget>();
				marginWidget.height = 25;
				marginWidget.alpha = 0f;
				marginWidget.pivot = UIWidget.Pivot.Top;
				marginWidget.ResizeCollider();
				marginWidget.autoResizeBoxCollider = true;
				marginBox = obj.AddComponent<BoxCollider>();
				// The collider is centred at -height/2 (-12.5) so that, with a top pivot, it spans
				// from the top edge down 25 units.
				marginBox.center = new Vector3(0f, -marginWidget.height/2f, 0f);
				marginBox.size = new Vector3(100f, marginWidget.height, 0f);
				obj.AddComponent<UIDragScrollView>();
			}
			else
			{
				marginBox = marginObj.GetComponent<BoxCollider>();
				marginWidget = marginObj.GetComponent<UIWidget>();
			}

			// preset max size
			UILabel label = null;
			var maxWidth = 0f;
			var maxHeight = 0f;
			for (var i = 0; i < texts.Length; ++i)
			{
				var btnObj = GameObject.Instantiate(this.prefab);
				btnObj.name = "cata" + i;
				btnObj.transform.parent = transform;
				btnObj.transform.localPosition = Vector3.zero;
				btnObj.transform.localScale = Vector3.one;
				this.buttons[i] = btnObj.transform;
				label = buttons[i].GetComponentInChildren<UILabel>(true);
				if (label != null)
				{
					label.text = texts[i];
					// ProcessText is called so printedSize reflects the new text before the maxima
					// are compared across all labels.
					label.ProcessText();
					if (label.printedSize.x.CompareTo(maxWidth) > 0) {
						maxWidth = label.printedSize.x;
					}
					if (label.printedSize.y.CompareTo(maxHeight) > 0) {
						maxHeight = label.printedSize.y;
					}
				}
			}

			var panel = GetComponentInParent<UIPanel>();
			// The panel's clip width is used as each button's collider width, so the whole row is
			// clickable.
			var scrW = panel.finalClipRegion.z;
			Transform pp = null;
			var halfWidth = maxWidth/2;
			// The row pitch is the tallest label plus 25. With maxHeight 30 the offset is 55, so
			// button 0 sits at y -25 (below the margin) and button 1 at -80.
			var offset = maxHeight + 25;
			for (var i = 0; i < buttons.Length; ++i)
			{
				buttons[i].localPosition = new Vector3(0f, -offset*i - marginWidget.height, 0f);
				var cataBox = buttons[i].GetComponent<BoxCollider>();
				if (cataBox != null)
				{
					cataBox.size = new Vector3(scrW, offset);
				}
				// The quote marks sit 20 units beyond half the widest label, so they line up
				// across every row; with maxWidth 200 they go to x ±120.
				pp = ExtendTransform.PathChild(this.buttons[i], "quotaL");
				if (pp != null) {
					pp.localPosition = new Vector3(-halfWidth-20, 2, 0);
				}
				pp = ExtendTransform.PathChild(this.buttons[i], "quotaR");
				if (pp != null) {
					pp.localPosition = new Vector3(halfWidth+20, 2, 0);
				}
			}
		}
	}

}
