/*
 * Converts a server friend record into a client-side friend entry: it copies the profile fields,
 * builds the helper Card from the record and maps the numeric friend type to BattleHelperType.
 */
using UnityEngine;

[System.Serializable]
public class FriendData
{
    public string friendName;
    public string friendId;
    public string fbUid = string.Empty;
    public int lv;
    public Card friendCard;
    public string statusMessage;
    public int lastLoginTimeStamp;
    public bool isTop;
    public int usedTime;
    public int friendPoint;
    public long created;
    public BattleHelperType type;

    public FriendData()
    {

    }

    public FriendData(JSONData.FriendData data)
    {
        this.friendName = data.name;
        this.friendId = data.uid;
        this.lv = data.level;
        this.friendCard = new Card(data.helperCardObj);
        this.statusMessage = data.statusMessage;
        this.lastLoginTimeStamp = data.lastLogin;
        this.fbUid = data.fbUid;
        this.friendPoint = data.earnFriendPoint;
        this.created = data.created;
        this.usedTime = data.usedTimes;
        // Codes 0 to 3 map to Adventurer, Friend, Facebook and FacebookAndFriend; any other code
        // leaves type at its default value.
        switch (data.friendType)
        {
            case 0:
                this.type = BattleHelperType.Adventurer;
                break;
            case 1:
                this.type = BattleHelperType.Friend;
                break;
            case 2:
                this.type = BattleHelperType.Facebook;
                break;
            case 3:
                this.type = BattleHelperType.FacebookAndFriend;
                break;
        }
    }

    /// <summary>
    /// MemberwiseClone is shallow, so the copy shares the same friendCard instance with the
    /// original.
    /// </summary>
    public FriendData Clone()
    {
        return (FriendData)this.MemberwiseClone();
    }
}
