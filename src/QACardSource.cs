/*
 * Fills one row from a QAIconContentData. The text is always set; then the row shows either a card
 * button built from the monster entry with the given id, or a plain sprite whose name joins a type
 * prefix with that id.
 */
using UnityEngine;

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
		switch (_data.iconType)
		{
		case QAIconContentData.IconType.FeverBuff: icon.spriteName = "fevericon" + _data.id; break;
		case QAIconContentData.IconType.ActiveBuff: icon.spriteName = "bufficon" + _data.id; break;
		case QAIconContentData.IconType.EnemySkill: icon.spriteName = "enemyskillicon" + _data.id; break;
		// Any icon type without its own case takes the eliminate prefix, e.g. id 3 gives
		// "eliminateicon3".
		default: icon.spriteName = "eliminateicon" + _data.id; break;
		}
	}
}
