/*
 * Holds one announcement entry: ad type, title, date text, share URL, view and stage ids, banner
 * URL or texture, content and link. The event constructor maps startTimestamp through
 * YPData.GetStringDate into date, shareUrl into likeUrl, imageUrl into bannerUrl and adUrl into
 * link, leaving banner null and linkCaption empty.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class AnnouncementItemData
{
    public ReturnJSONData.LoginData.LoginAdsType type;
    public string title;
    public string date;
    public string likeUrl;
    public int viewId;
    public int stageId;
    public string bannerUrl;
    public Texture2D banner;
    public string content;
    public string link;
    public string linkCaption;

    /// <summary>
    /// Starts as an empty list rather than null, so callers can add stages directly.
    /// </summary>
    public List<UrgentStage> urgents = new List<UrgentStage>();

    public class UrgentStage
    {
        public int stageId;
        public DateTime startTime;
        public DateTime endTime;
    }

    public AnnouncementItemData(ReturnJSONData.LoginData.LoginAdsEvent loginAdsEvent)
        : this(loginAdsEvent.type, loginAdsEvent.title, YPData.GetStringDate(loginAdsEvent.startTimestamp), loginAdsEvent.shareUrl, loginAdsEvent.viewId, loginAdsEvent.stageId, loginAdsEvent.imageUrl, null, loginAdsEvent.content, loginAdsEvent.adUrl, "")
    {
    }

    /// <summary>
    /// Only type, title and date are required; omitted strings default to empty and ids to zero.
    /// </summary>
    public AnnouncementItemData(ReturnJSONData.LoginData.LoginAdsType type, string title, string date, string likeUrl = "", int viewId = 0, int stageId = 0, string bannerUrl = "", Texture2D banner = null, string content = "", string link = "", string linkCaption = "")
    {
        this.type = type;
        this.title = title;
        this.date = date;
        this.likeUrl = likeUrl;
        this.viewId = viewId;
        this.stageId = stageId;
        this.bannerUrl = bannerUrl;
        this.banner = banner;
        this.content = content;
        this.link = link;
        this.linkCaption = linkCaption;
    }
}
