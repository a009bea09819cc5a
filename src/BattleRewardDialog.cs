/*
 * Reward summary dialog that shows one sprite per card rarity and one item slot per item entry,
 * then grows its background and chain tweens to fit the rows. Init fills the fixed-size card and
 * item arrays by index, so they must hold at least as many entries as the data lists. The coin
 * amount is read from BattleController, and a coroutine lays out the grid and then the table, a
 * frame apart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleRewardDialog : BaseDialog
{
	public UISprite[] cards;

	public L2DInvSmallItemContainer[] items;

	public UILabel titleLabel;

	public UITable iconsTable;

	public UIGrid iconsGrid;

	public UISprite background;

	public TweenPosition topChainTween;

	public TweenPosition bottomChainTween;

	private BattleRewardDialogData _data;

	public UILabel coinAmount;

	public GameObject goCoinUnit;

	public UILabel coinLabel;

	public UIButton cancelButton;

	public override void Init(BaseDialogData data)
	{
		base.Init(data);
		this._data = (BattleRewardDialogData)data;
		this.titleLabel.text = LM.Text("LABEL_ALL_REWARD", TranslationTable.MCSV);
		this.coinLabel.text = LM.Text("LABEL_REWARD_COINGAIN", TranslationTable.MCSV);
		for (int i = 0; i < this._data.cardRarityList.Count; i++)
		{
			// Rarity values 1 to 4 pick copper, silver, gold or platinum, and any other value
			// falls back to the paper icon.
			switch (this._data.cardRarityList[i])
			{
			case 1:
				this.cards[i].spriteName = "icon_copper";
				break;
			case 2:
				this.cards[i].spriteName = "icon_silver";
				break;
			case 3:
				this.cards[i].spriteName = "icon_gold";
				break;
			case 4:
				this.cards[i].spriteName = "icon_platinum";
				break;
			default:
				this.cards[i].spriteName = "icon_paper";
				break;
			}
			this.cards[i].gameObject.SetActive(true);
		}
		int num = 0;
		using (Dictionary<int, int>.Enumerator enumerator = this._data.itemDic.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				KeyValuePair<int, int> current = enumerator.Current;
				UserItem userItem = new UserItem();
				userItem.id = current.Key;
				userItem.count = current.Value;
				this.items[num].SetFromUserItem(userItem, -1, true);
				this.items[num].gameObject.SetActive(true);
				this.items[num].smallItemQuantityFrame.gameObject.SetActive(false);
				num++;
			}
		}
		// Icons sit four per row at 130 units per row. For example, 3 cards and 2 items make 5
		// icons with remainder 1, so 2 rows: the background grows by 260 plus 30, the top chain
		// target rises 130 and the bottom one falls 160.
		int num2 = 4;
		int num3 = (this._data.cardRarityList.Count + this._data.itemDic.Count) % num2;
		int num4 = Mathf.Max(0, (this._data.cardRarityList.Count + this._data.itemDic.Count) / num2 + ((num3 <= 0) ? 0 : 1));
		int num5 = num4 * 130;
		this.background.height += num5 + 30;
		this.background.MarkAsChanged();
		this.topChainTween.to += new Vector3(0f, (float)(num5 / 2), 0f);
		this.bottomChainTween.to += new Vector3(0f, (float)(-(float)(num5 / 2) - 30), 0f);
		// At 1000 or more the amount is shown in thousands with the unit object on, using integer
		// division, so 2500 shows as 2.
		if (BaseSingleton<BattleController>.GetInstance().LootCoin < 1000)
		{
			this.coinAmount.text = BaseSingleton<BattleController>.GetInstance().LootCoin.ToString();
			this.goCoinUnit.SetActive(false);
		}
		else
		{
			this.coinAmount.text = (BaseSingleton<BattleController>.GetInstance().LootCoin / 1000).ToString();
			this.goCoinUnit.SetActive(true);
		}
		base.StartCoroutine(this.Reposition());
	}

	/// <summary>
	/// Waits a frame before each reposition, so the grid settles before the table lays out around
	/// it.
	/// </summary>
	private IEnumerator Reposition()
	{
		yield return 0;
		this.iconsGrid.Reposition();
		yield return 0;
		this.iconsTable.Reposition();
		yield break;
	}

	public void OnCancelButtonClicked()
	{
		this.cancelButton.enabled = false;
		DialogManager.GetInstance().CloseDialog();
	}
}
