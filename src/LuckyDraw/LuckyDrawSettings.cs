/*
 * Holds the cards and draw type for one lucky-draw session, together with reward-claim state and
 * the end view derived from the card count.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LuckyDraw
{
    /// <summary>
    /// 抽卡的資料
    /// </summary>
    public class LuckyDrawSettings
    {
        /// <summary>
        /// 玩家的抽卡
        /// </summary>
        public Card[] drawCards = null;

        /// <summary>
        /// 此次抽卡是鑽石還是友情點(友情點較便利卻不開放買, 鑽石較貴卻可買)
        /// </summary>
        public LuckyDrawType drawType = LuckyDrawType.Diamond;

        /// <summary>
        /// 取得模版
        /// 模版的基礎設定
        /// </summary>
        public static LuckyDrawSettings CreateTemplate(bool isOneCard, LuckyDrawType drawType)
        {
            // Only drawType is set, so drawCards stays null until it is filled, and toView needs
            // it to be non-null.
            LuckyDrawSettings settings = new LuckyDrawSettings();
            settings.drawType = drawType;
            return settings;
        }

        public bool isRewardClaim;

        public SimpleCallback claimCB;

        /// <summary>
        /// Two or more cards pick ManyBricks; one card or zero cards pick OneBrick.
        /// </summary>
        public LuckyDrawEndView toView { get { return drawCards.Length > 1 ? LuckyDrawEndView.ManyBricks : LuckyDrawEndView.OneBrick; } }

    }
}
