/*
 * Static access point for the reward screen; the first instance to wake is kept, and only that
 * instance clears it. currentView is BonusPage while the menu shows RewardPage, and null otherwise
 * or when there is no menu.
 */
using UnityEngine;

namespace Piece
{
	public class RewardManager : MonoBehaviour
	{
		private static RewardManager _instance;

		public static RewardManager GetInstance()
		{
			return _instance;
		}

		public RewardView? currentView
		{
			get
			{
				MenuController menu = MenuSceneSingleton<MenuController>.GetInstance();
				return menu != null && menu.currentView == MenuContent.RewardPage ? RewardView.BonusPage : (RewardView?)null;
			}
		}

		void Awake()
		{
			if (_instance == null)
			{
				_instance = this;
			}
		}

		void OnDestroy()
		{
			if (_instance == this)
			{
				_instance = null;
			}
		}
	}
}
