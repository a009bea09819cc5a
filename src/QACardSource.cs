using UnityEngine;

// One icon line of a help entry (QAContent): the icon of a card, buff or skill and its short name.
public class QACardSource : MonoBehaviour
{
	[SerializeField] private UIWidget mainContainer;
	[SerializeField] private CardButton cardButton;
	[SerializeField] private UISprite icon;
	[SerializeField] private UILabel lblContent;

	public int height
	{
		get
		{
			return mainContainer.height;
		}
	}

	public void Setup(QAIconContentData _data)
	{
		lblContent.text = _data.content;
		bool isCard = _data.iconType == QAIconContentData.IconType.Card;
		cardButton.gameObject.SetActive(isCard);
		icon.gameObject.SetActive(!isCard);
		if (isCard)
		{
			cardButton.InitIconOnly(new CardButtonData(new Card(MonsterDB.GetMonsterDataDic(_data.id))));
			return;
		}
		// Sprite names by kind: fever buffs as the battle's buff bar names them ("fevericon" + id), the others alike.
		switch (_data.iconType)
		{
		case QAIconContentData.IconType.FeverBuff: icon.spriteName = "fevericon" + _data.id; break;
		case QAIconContentData.IconType.ActiveBuff: icon.spriteName = "bufficon" + _data.id; break;
		case QAIconContentData.IconType.EnemySkill: icon.spriteName = "enemyskillicon" + _data.id; break;
		default: icon.spriteName = "eliminateicon" + _data.id; break;
		}
	}
}
