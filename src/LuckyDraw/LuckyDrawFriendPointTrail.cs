/*
 * Shows the trail objects for a draw by its type and card count.
 */
using MH;
using UnityEngine;

namespace LuckyDraw
{
	public class LuckyDrawFriendPointTrail : MonoBehaviour
	{
		public GameObject[] trails;

		public void Setup(LuckyDrawSettings settings)
		{
			// Diamond draws leave the trails as they are.
			if (settings.drawType == LuckyDrawType.Diamond)
			{
				return;
			}

			// A single-card draw shows the first five trails and hides the rest; with 8 trails, 0
			// to 4 are on and 5 to 7 off. Multi-card draws show all of them.
			if (settings.drawCards.Length == 1)
			{
				for (int i = 0; i < trails.Length; i++)
				{
					if (i < 5)
					{
						this.trails[i].SetActive(true);
					}
					else
					{
						this.trails[i].SetActive(false);
					}
				}
			}
			else
			{
				for (int i = 0; i < trails.Length; i++)
				{
					this.trails[i].SetActive(true);
				}
			}
		}

	}

}
