/*
 * One message in a mail thread. It takes the sender uid as name and marks the message as the
 * opponent's unless the sender is the current user. The send time is converted to local time and
 * shown as 24-hour "HH:mm", such as 14:05.
 */
using UnityEngine;
using System;

public class MailContentData
{
    public string name;
    public bool isOpponent;
    public string content;
    public DateTime date;
    public string dateTime;

    public MailContentData()
    {
    }

    public MailContentData(JSONData.MailContentData data)
    {
        name = data.senderUid;
        isOpponent = data.senderUid == YPData.userData.uid ? false : true;
        content = data.content;
        date = ServerTime.addLocalTimeZone(ServerTime.getRelativeDateTime(data.sendTime));
        dateTime = date.ToString("HH:mm");
    }
}
