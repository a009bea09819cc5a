/*
 * Builds a mailbox entry from server mail data, with one branch for system mail and one for mail
 * from another user. System mail gets a localized sender name, the opponent uid, an empty caption,
 * level 0, a card built from MonsterDB.GetMonsterDataDic(2) and its content data. User mail copies
 * the sender's profile and helper card.
 */
using UnityEngine;

[System.Serializable]
public class MailData {
	public string	name ;
	public string	uid ;
	public string	caption ;
	public int		lv ;
    public Card friendCard;
    private string _message;
    public long lastMessageTime ;
    public bool isSystemMail;
    public int newCount;
    public JSONData.MailContentData systemMailContentData;

    public MailData()
    {

    }

    public MailData(JSONData.MailData data)
    {
        this.name = data.isSystemMail ? LM.Text("LABEL_SYSTEM_MAIL_SENDER", TranslationTable.MCSV) : data.opponentUserData.name;
        this.uid = data.isSystemMail ? data.opponentUid : data.opponentUserData.uid;
        this.caption = data.isSystemMail ? string.Empty : data.opponentUserData.statusMessage;
        this.lv = data.isSystemMail ? 0 : data.opponentUserData.level;
        if (data.isSystemMail)
        {
            this.friendCard = new Card(MonsterDB.GetMonsterDataDic(2));
            this.systemMailContentData = data.contentData;
        }
        else
        {
            this.friendCard = new Card(data.opponentUserData.helperCardObj);
        }
        
        // Assigned through the property so that the image check in the setter applies.
        this.message = data.content;
        this.lastMessageTime = data.sendTime;

        this.isSystemMail = data.isSystemMail;
        this.newCount = data.newCount;
    }

    public string message
    {
        get { return _message; }
        set
        {
            // Content starting with [img] is replaced by a fixed label, so the stored message
            // never holds the image markup.
            if (value.StartsWith("[img]"))
            {
                _message = "圖片";
            }
            else
            {
                _message = value;
            }
        }
    }

	public MailData Clone ()
	{
		// Shallow copy: friendCard and systemMailContentData stay shared with the original.
		return (MailData)this.MemberwiseClone ();
	}
}
