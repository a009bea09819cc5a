/*
 * Widens the level-up layout for containers wider than 704 units, scaling sizes and offsets by the
 * extra width, then hides every empty-icon slot.
 */
using UnityEngine;

public class LevelUpUI : MonoBehaviour
{
	public UISprite leftMainFrame;

	public UISprite rightMainFrame;

	public UIGrid cardButtonGrid;

	public UIGrid iconEmptyGrid;

	public SimpleButton confirmBtn;

	public UISprite background;

	public UISprite expBarHolder;

	public UISprite expBarBg;

	public UISprite lifeHolder;

	public UISprite attackHolder;

	public UISprite recoverHolder;

	public UISprite expHolder1;

	public UISprite expHolder2;

	public void Start()
	{
		if (MenuSceneSingleton<MenuController>.GetInstance().container.width >= 704)
		{
			// The ratio grows by 1 for each 64 units of extra width. A width of 768 gives 1.0 and
			// 736 gives 0.5, and each adjustment below is multiplied by it.
			float ratio = (float)(MenuSceneSingleton<MenuController>.GetInstance().container.width - 704) / 64f;
			// The side frames are pinned to the container's edges.
			leftMainFrame.transform.localPosition = new Vector3(-(MenuSceneSingleton<MenuController>.GetInstance().container.width / 2), 0f, 0f);
			rightMainFrame.transform.localPosition = new Vector3(MenuSceneSingleton<MenuController>.GetInstance().container.width / 2, 0f, 0f);
			float num = 10f * ratio;
			cardButtonGrid.cellWidth += num;
			iconEmptyGrid.cellWidth += num;
			// The grids are repositioned so the wider cells take effect at once.
			cardButtonGrid.Reposition();
			iconEmptyGrid.Reposition();
			float num4 = 15.4f * ratio;
			confirmBtn.transform.localPosition = new Vector3(confirmBtn.transform.localPosition.x - num4, confirmBtn.transform.localPosition.y, 0f);
			// The background grows by exactly the extra width, not by the ratio.
			background.width += MenuSceneSingleton<MenuController>.GetInstance().container.width - 704;
			// This moves the width toward 450 in proportion to the ratio. For example, a width of
			// 400 at ratio 0.5 becomes 425, and at ratio 1 it reaches 450.
			expBarHolder.width += (int)((float)(450 - expBarHolder.width) * ratio);
			expBarBg.width += (int)((float)(340 - expBarBg.width) * ratio);
			// Moves the bar's x toward 105 in the same proportional way.
			float x = expBarBg.transform.localPosition.x + (105f - expBarBg.transform.localPosition.x) * ratio;
			expBarBg.transform.localPosition = new Vector3(x, expBarBg.transform.localPosition.y, expBarBg.transform.localPosition.z);
			lifeHolder.width += (int)(10f * ratio);
			attackHolder.width += (int)(10f * ratio);
			recoverHolder.width += (int)(10f * ratio);
			expHolder1.width += (int)(20f * ratio);
			expHolder2.width += (int)(20f * ratio);
			float num5 = 11.5f * ratio;
			lifeHolder.transform.localPosition = new Vector3(lifeHolder.transform.localPosition.x - num5, lifeHolder.transform.localPosition.y, 0f);
			float num6 = 6.7f * ratio;
			attackHolder.transform.localPosition = new Vector3(attackHolder.transform.localPosition.x + num6, attackHolder.transform.localPosition.y, 0f);
			float num7 = 21f * ratio;
			recoverHolder.transform.localPosition = new Vector3(recoverHolder.transform.localPosition.x + num7, recoverHolder.transform.localPosition.y, 0f);
			float num8 = 21.9f * ratio;
			expHolder1.transform.localPosition = new Vector3(expHolder1.transform.localPosition.x - num8, expHolder1.transform.localPosition.y, 0f);
			float num9 = 17.4f * ratio;
			expHolder2.transform.localPosition = new Vector3(expHolder2.transform.localPosition.x + num9, expHolder2.transform.localPosition.y, 0f);
		}
		// Walking backwards deactivates each empty-icon child in the grid.
		for (int num10 = iconEmptyGrid.GetChildList().Count - 1; num10 >= 0; num10--)
		{
			iconEmptyGrid.GetChild(num10).gameObject.SetActive(false);
		}
	}
}
