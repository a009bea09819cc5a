/*
 * Sets up a lightweight card icon from a monster id, choosing the atlas, sprite and depth, and
 * styling the frame, element ball and bottom bar by the monster's attribute and star count.
 */
using System.Collections.Generic;
using UnityEngine;

public class LightCardButton : MonoBehaviour
{
	public UISprite monsterIcon;

	public UISprite frame;

	public UISprite toolIcon;

	public UISprite elementBall;

	public UISprite bottomFrame;

	public List<string> elementFrameNameList;

	public void InitMonster(int monsterId)
	{
		ChangeMonsterIcon(monsterId);
		Monster monsterDataDic = MonsterDB.GetMonsterDataDic(monsterId);
		// The attribute casts straight to an index into each sprite-name array.
		frame.spriteName = PublicString.elementIconFrameString[(int)monsterDataDic.attribute];
		elementBall.spriteName = PublicString.elementIconBallString[(int)monsterDataDic.attribute];
		bottomFrame.spriteName = PublicString.elementIconLvString[(int)monsterDataDic.attribute] + "_a";
		// At five stars or more, the frame drops behind the icon and the element ball shows. Below
		// five, the frame sits on top at depth 20 and the ball is hidden.
		if (monsterDataDic.star >= 5)
		{
			frame.depth = -2;
			elementBall.gameObject.SetActive(true);
		}
		else
		{
			frame.depth = 20;
			elementBall.gameObject.SetActive(false);
		}
	}

	public void ChangeMonsterIcon(int id)
	{
		// The sprite sheet id picks the atlas and also sets the icon depth. The sprite name is the
		// id as text, and MarkAsChanged makes the widget redraw.
		int monsterSpriteSheetId = GameMaths.GetMonsterSpriteSheetId(id);
		monsterIcon.atlas = ResourcesManager.GetInstance().monsterAtlasDic[monsterSpriteSheetId];
		monsterIcon.spriteName = id.ToString();
		monsterIcon.depth = monsterSpriteSheetId;
		monsterIcon.MarkAsChanged();
	}
}
