/*
 * Wraps a helper entry's friend and mail data with layout indices, and derives sort keys from
 * friendData.type. Every derived property reads friendData, so it must be set before any of them
 * is read.
 */
using UnityEngine;

public class HelperButtonData
{
    public FriendData friendData;
    public MailData mailData;
    public int buttonLayoutIndex;

    public int layoutIndex = 1;

    public bool isFriend
    {
        get { return this.friendData.type == BattleHelperType.FacebookAndFriend || this.friendData.type == BattleHelperType.Friend; }
    }

    /// <summary>
    /// Coarse key: Facebook, Friend and FacebookAndFriend all give 1, while Adventurer and any
    /// unlisted type give 0.
    /// </summary>
    public int valueForNormalSortWithFBFriend
    {
        get
        {
            switch (this.friendData.type)
            {
                case BattleHelperType.Adventurer:
                    return 0;

                case BattleHelperType.FacebookAndFriend:
                case BattleHelperType.Friend:
                case BattleHelperType.Facebook:
                    // sort friend & fb together
                    return 1;

                default:
                    return 0;
            }
        }
    }

    /// <summary>
    /// Finer key: Adventurer gives 0, Facebook 1, FacebookAndFriend 2 and Friend 3; unlisted types
    /// share 0 with Adventurer.
    /// </summary>
    public int valueForSortFBFriend
    {
        get
        {
            switch (this.friendData.type)
            {
                case BattleHelperType.Adventurer:
                    return 0;

                case BattleHelperType.Facebook:
                    return 1;

                case BattleHelperType.FacebookAndFriend:
                    return 2;

                case BattleHelperType.Friend:
                    return 3;

                default:
                    return 0;
            }

        }
    }
}
