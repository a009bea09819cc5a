/*
 * Renders one chat-style mail message as a speech bubble. AssignData reads a MailContentData and
 * picks one of two layouts: content starting with "[img]" becomes a downloaded image, and any
 * other content becomes a text label whose link-like substrings are wrapped in NGUI url tags.
 * Anchors mirror the layout for opponent and player messages. Several deferred passes, together
 * with UpdateDialogWidgetSize, then fit the outer widget to the bubble's height and reposition the
 * controller's table. Image previews download a thumbnail first; a click runs the DownloadImage
 * coroutine for the full image, or opens it in a popup once it is loaded. MailContentDialogText
 * opens clicked url tags in a web view.
 */
using System.Text.RegularExpressions;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MailContentDialog : MonoBehaviour
{
    public UIWidget selfWidget;
    public MailContentData data;

    public UIWidget talkBox;
    public UILabel content;
    public UITexture image;
    public UISprite background;
    public UILabel timeLabel;
    public Transform dateHead;
    public UILabel date;
    public UIWidget dlCover;
    public UIWidget grpDown;
    public UIWidget grpLoad;
    public UISprite loadPercent;

    public bool isSystemMail = false;
    // 以下為Image訊息的附屬內容
    public bool isImage = false;
    public bool downImage = false;
    public float downPercent = 0;
    // 是"[img]"開頭的訊息內容
    public string imageURL = string.Empty;
    // 下載的影像縮址
    public string thumbnailURL = string.Empty;

    // 對話方塊內顯示的文字最大寬度(非文字長度)
    private int _dialogDisplayMaxWidth
    {
        get
        {
            // The maximum text width is a fraction of the scroll view panel's width. For example,
            // a panel 1000 wide gives 800 for system mail and 450 for other mail.
            float rate = this.isSystemMail ? 0.8f : 0.45f;
            return Mathf.RoundToInt(MenuSceneSingleton<MailContentController>.GetInstance().scrollViewPanel.width * rate);
        }
    }

    /// <summary>
    /// Runs every frame. It re-measures the label, snaps it to pixel size and refits its collider,
    /// so the bubble stays correct after external font resets.
    /// </summary>
    private void Update()
    {
        //迷の對話方塊，打開遊戲設定後，方塊時大時小更新，
        //下程式碼使其不管外部如何Reset Dynamic Font，都可以重刷
        this.content.UpdateNGUIText();
        this.content.MakePixelPerfect();
        this.content.ResizeCollider();
    }
    
    public void AssignData(MailContentData d, System.Action callback = null)
    {
        // A null message, or one with empty content, leaves the dialog untouched and skips the
        // callback too.
        if (d == null || string.IsNullOrEmpty(d.content))
            return;

        // The parent controller is used only to read imagePreviewMode. Every other lookup goes
        // through the MenuSceneSingleton instance.
        var controller = this.GetComponentInParent<MailContentController>();
        // Stretches the dialog's own widget across the scroll view panel, with zero offset on both
        // sides.
        this.selfWidget.leftAnchor.target = MenuSceneSingleton<MailContentController>.GetInstance().scrollViewPanel.transform;
        this.selfWidget.leftAnchor.absolute = 0;
        this.selfWidget.rightAnchor.target = MenuSceneSingleton<MailContentController>.GetInstance().scrollViewPanel.transform;
        this.selfWidget.rightAnchor.absolute = 0;
        this.selfWidget.UpdateAnchors();
        this.data = d;

        // isOpponent能作為發話者辨識之用 by id (目前因 sharedMail為 opp or ply?)
        this.background.transform.localScale = Vector3.one;
        
        if (this.data.isOpponent)
        {
            this.background.spriteName = "oppDialog";      // 精靈
            // Negates and swaps the right and left offsets to mirror the bubble. For example, left
            // 10 and right -20 become left 20 and right -10.
            int r = this.background.rightAnchor.absolute;  // 存原設定
            int l = this.background.leftAnchor.absolute;
            this.background.leftAnchor.absolute = -r;      // 套用並左右翻轉
            this.background.rightAnchor.absolute = -l;
        }
        else
        {
            this.background.spriteName = "plyDialog";
        }

        this.date.text = d.date.ToString("yyyy-MM-dd");
        this.timeLabel.text = d.dateTime;

        // Player bubbles are pushed this far in from the right edge, and each bubble's right
        // offset is widened by it.
        int talkBoxSideSpace = 63;  // 對話框與圖/字之間(訊息創建完成後)

        if(d.content.StartsWith("[img]")) // 圖像
        {
            // The "[img]" prefix is five characters long, so Substring(5) below leaves only the
            // address that follows it.
            this.isImage = true;

            // A download starts only while no texture is assigned yet, so calling AssignData again
            // on the same dialog does not fetch the image again.
            if (this.image.mainTexture == null)
            {
                // 這邊用imageURL 因為<img src > 好像有什麼類型規則
                this.imageURL = d.content.Substring(5);
                this.thumbnailURL = this.imageURL;

                // In preview mode the cover is shown and downImage stays false, so a later click
                // runs DownloadImage to fetch the full image. Otherwise downImage is set before
                // the fetch completes, and a click opens the popup instead.
                if (controller.imagePreviewMode)
                {
                    this.dlCover.gameObject.SetActive(true);
                    API.DownloadImageAsTexture2D(this.thumbnailURL, (tex) => {
                        this.AssignImage(tex);
                    });
                }
                else
                {
                    this.downImage = true;
                    API.DownloadImageAsTexture2D(this.imageURL, (tex) => {
                        this.AssignImage(tex);
                    });
                }
            }
            this.content.gameObject.SetActive(false);
            this.image.gameObject.SetActive(true);

            // The opponent image starts 35 in from the dialog's left edge (relative 0). The player
            // image ends 35 + 63 = 98 in from the right edge (relative 1), with its left edge one
            // image width further left.
            if (this.data.isOpponent)
            {
                this.image.leftAnchor.target = this.selfWidget.transform;
                this.image.leftAnchor.absolute = 35;
                this.image.rightAnchor.target = this.selfWidget.transform;
                this.image.rightAnchor.absolute = 35 + this.image.width;
                this.image.rightAnchor.relative = 0;

                this.background.rightAnchor.absolute = 15 + talkBoxSideSpace;       // 訊息方塊比文字圖片多出一段
            }
            else
            {
                this.image.rightAnchor.target = this.selfWidget.transform;
                this.image.rightAnchor.absolute = -35 - talkBoxSideSpace;
                this.image.leftAnchor.target = this.selfWidget.transform;
                this.image.leftAnchor.absolute = -35 - this.image.width - talkBoxSideSpace;
                this.image.leftAnchor.relative = 1;

                this.background.rightAnchor.absolute = 25 + talkBoxSideSpace;
            }

            // Anchors the time label to the image on three sides, so the label moves with the
            // image when it is resized.
            this.timeLabel.leftAnchor.target = this.image.transform;
            this.timeLabel.topAnchor.target = this.image.transform;
            this.timeLabel.bottomAnchor.target = this.image.transform;
            this.timeLabel.bottomAnchor.absolute = 0;

            // Horizontal anchors are applied first. Top and bottom are then measured from the same
            // line on the parent, one image height apart, which keeps the current height.
            this.image.UpdateAnchors();
            this.image.topAnchor.target = this.image.transform.parent;
            this.image.topAnchor.relative = 0f;
            this.image.topAnchor.absolute = 0;
            this.image.bottomAnchor.target = this.image.transform.parent;
            this.image.bottomAnchor.relative = 0f;
            this.image.bottomAnchor.absolute = -this.image.height;
            // Anchors are re-evaluated every frame, so size changes made later by AssignImage
            // carry through to the layout.
            this.image.updateAnchors = UIRect.AnchorUpdate.OnUpdate;

            // 因為圖方塊與最外母widget區域差太遠，so，另外設方塊跟著圖
            background.topAnchor.target = this.image.transform;
            background.bottomAnchor.target = this.image.transform;
            background.leftAnchor.target = this.image.transform;
            background.rightAnchor.target = this.image.transform;
            background.UpdateAnchors();

            this.image.ResizeCollider();
            this.UpdateDialogWidgetSize();
        }
        else // 文字
        {
            var linkRegex = new Regex(@"(http(s)?://.)?(www\.)?[-a-zA-Z0-9@:%._\+~#=]{2,256}\.[a-z]{2,6}\b([-a-zA-Z0-9@:%_\+.~#?&//=]*)",
                RegexOptions.IgnoreCase);
            MatchCollection matches = linkRegex.Matches(d.content);
            // Match indices refer to the original string, so addedLength tracks how far earlier
            // insertions have shifted them. For "see a.com", the match is at index 4 with length
            // 5: "[u][url=a.com]" (14 characters) goes in at 4, then the closing tags go in at 4 +
            // 5 + 14 = 23.
            int addedLength = 0;
            for (int i = 0; i < matches.Count; i++)
            {
                var tagStart = "[u][url=" + matches[i].Value + "]";
                var tagEnd = "[/url][/u]";
                // This rewrites the content on the passed-in data object itself, not on a copy.
                d.content = d.content.Insert(matches[i].Index + addedLength, tagStart);
                addedLength += tagStart.Length;
                d.content = d.content.Insert(matches[i].Index + matches[i].Length + addedLength, "[/url][/u]");
                addedLength += tagEnd.Length;
            }


            this.content.text = d.content;
            this.content.alignment = NGUIText.Alignment.Left;
            this.content.pivot = (UIWidget.Pivot)(this.data.isOpponent ? UIWidget.Pivot.TopLeft : UIWidget.Pivot.TopRight);  // 因為多行時，可自動以此對齊
            // The static NGUIText region is made very wide so that CalculatePrintedSize measures
            // the text as one unwrapped line in this label's font and size.
            NGUIText.rectWidth = 1000000;
            NGUIText.regionWidth = 1000000;
            NGUIText.dynamicFont = this.content.trueTypeFont;
            NGUIText.fontSize = this.content.fontSize;
            int printedWidth = (int)NGUIText.CalculatePrintedSize(d.content).x;

            // Text wider than the limit is clamped to it and set to ResizeHeight so that it wraps.
            // Shorter text keeps its measured width.
            if (printedWidth > this._dialogDisplayMaxWidth)
            {
                printedWidth = this._dialogDisplayMaxWidth;
                this.content.overflowMethod = UILabel.Overflow.ResizeHeight;
            }
            else
            {
                this.content.overflowMethod = UILabel.Overflow.ClampContent;
            }
            this.content.width = printedWidth;
            this.content.height = (int)NGUIText.CalculatePrintedSize(d.content).y;

            //Import: Sending的訊息需要呈現灰色
            if (d.content == LM.Text("LABEL_MAIL_SENDING"))
                this.content.color = new Color(Color.gray.r, Color.gray.g, Color.gray.b,  this.content.color.a);
            else
                this.content.color = new Color(Color.black.r, Color.black.g, Color.black.b, this.content.color.a);

            // Like the image branch, the label is re-anchored every frame, and its top is pinned
            // to the parent's top.
            this.content.updateAnchors = UIRect.AnchorUpdate.OnUpdate;

            if (this.data.isOpponent)
            {
                this.content.leftAnchor.target = this.selfWidget.transform;
                this.content.leftAnchor.absolute = 35;
                this.content.rightAnchor.target = this.selfWidget.transform;
                // Uses the same mirrored offsets as the image branch, with the measured text width
                // standing in for the image width.
                this.content.rightAnchor.absolute = 35 + printedWidth;
                this.content.rightAnchor.relative = 0;
                this.content.topAnchor.target = this.content.transform.parent;
                this.content.topAnchor.Set(1, 0);

                this.background.rightAnchor.absolute = 15 + talkBoxSideSpace;    // 訊息方塊比文字圖片多出一段
            }
            else
            {
                this.content.rightAnchor.target = this.selfWidget.transform;
                this.content.rightAnchor.absolute = -35 - talkBoxSideSpace;
                this.content.leftAnchor.target = this.selfWidget.transform;
                this.content.leftAnchor.absolute = -35 - printedWidth - talkBoxSideSpace;
                this.content.leftAnchor.relative = 1;
                this.content.topAnchor.target = this.content.transform.parent;
                this.content.topAnchor.Set(1, 0);

                this.background.rightAnchor.absolute = 25 + talkBoxSideSpace;
            }

            this.content.UpdateNGUIText();
            this.content.UpdateAnchors();
            this.background.UpdateAnchors();
            // Set after anchoring, so the label can grow vertically for wrapped lines even when
            // ClampContent was chosen above.
            this.content.overflowMethod = UILabel.Overflow.ResizeHeight;

            this.UpdateDialogWidgetSize();
        }

        // The nested GameTools.DoAction calls, each with a delay of 0, run in sequence. The
        // background anchors are refreshed, the optional callback runs, the anchors are refreshed
        // again, and the dialog size is recomputed last.
        GameTools.DoAction(() => {
            GameTools.DoAction(() => {
                this.background.UpdateAnchors();
                if(callback != null)
                {
                    callback();
                }
                GameTools.DoAction(() => {
                    this.background.UpdateAnchors();
                    GameTools.DoAction(() => {
                        this.UpdateDialogWidgetSize();
                    }, 0);
                }, 0);
            }, 0);
        }, 0);
    }

    /// <summary>
    /// Handles both the first download and the full-image download. It copies the texture, sizes
    /// the image to keep the texture's aspect ratio, and re-applies the side-dependent anchors.
    /// </summary>
    public void AssignImage(Texture2D tex)
    {
        int talkBoxSideSpace = 63;

        // The widget shows a clone made with Instantiate, not the downloaded texture object
        // itself.
        this.image.mainTexture = Instantiate<Texture2D>(tex);

        // Width follows the current height times the texture's aspect ratio. A 400×200 texture at
        // height 100 gives width 200; with a container 400 wide, the 40% cap of 160 applies, and
        // the height becomes floor(160 / 2) = 80.
        var ratio = (float)tex.width / tex.height;
        this.image.width = Mathf.RoundToInt(this.image.height * ratio);

        float limit = MenuSceneSingleton<MailContentController>.GetInstance().container.width;
        if (((float)this.image.width).CompareTo(limit * 0.4f) > 0)
        {
            this.image.width = Mathf.FloorToInt(limit * 0.4f);
            this.image.height = Mathf.FloorToInt(this.image.width / ratio);
        }

        if (this.data.isOpponent)
        {
            this.image.leftAnchor.target = this.selfWidget.transform;
            this.image.leftAnchor.absolute = 35;
            this.image.rightAnchor.target = this.selfWidget.transform;
            this.image.rightAnchor.absolute = 35 + this.image.width;
            this.image.rightAnchor.relative = 0;

            this.background.rightAnchor.absolute = 15 + talkBoxSideSpace; // 訊息方塊比文字圖片多出一段

        }
        else
        {
            this.image.rightAnchor.target = this.selfWidget.transform;
            this.image.rightAnchor.absolute = -35 - talkBoxSideSpace;
            this.image.leftAnchor.target = this.selfWidget.transform;
            this.image.leftAnchor.absolute = -35 - this.image.width - talkBoxSideSpace;
            this.image.leftAnchor.relative = 1;

            this.background.rightAnchor.absolute = 25 + talkBoxSideSpace;
        }

        this.image.UpdateAnchors();
        this.background.UpdateAnchors();
        this.image.ResizeCollider();
    }

    /// <summary>
    /// Shows or hides the date header. When it is shown, the talk box's top is anchored to the
    /// header with a -22 offset, and the label is re-anchored.
    /// </summary>
    public void ShowDate(bool show)
    {
        ExtendTransform.SetActive(this.dateHead, show);
        if(show)
        {
            this.talkBox.topAnchor.target = dateHead;
            this.talkBox.topAnchor.Set(0.0f, -22f);
            this.content.UpdateAnchors();
            this.content.overflowMethod = UILabel.Overflow.ResizeHeight;
        }
    }

    /// <summary>
    /// Opens the popup only when downImage is true and the download cover is already hidden. Every
    /// other case, including a cover still fading, runs DownloadImage.
    /// </summary>
    public void OnClick()
    {
        if(this.downImage && !dlCover.gameObject.activeInHierarchy)
        {
            this.OpenImage();
        }
        else
        {
            ExtendMonoBehaviour.SaftyCoroutine(this, DownloadImage());
        }
    }

    /// <summary>
    /// Runs in three phases: a cross-fade from the download icon to the loading group, the download
    /// itself if still needed, and a fade-out of the cover.
    /// </summary>
    IEnumerator DownloadImage()
    {
        // 先播gap，再往下走
        if(this.dlCover.gameObject.activeInHierarchy)
        {
            this.grpDown.gameObject.SetActive(true);
            this.grpLoad.gameObject.SetActive(true);

            // The 0.15 s fade starts from grpLoad's current alpha, so a fade already under way
            // continues. The wait covers only what remains: at alpha 0.4 it lasts 0.15 × 0.6 =
            // 0.09 s.
            EasyTimer.External(this.grpLoad.gameObject, false)
                .SetDuration(0.15f)
                .SetPercent(this.grpLoad.alpha)
                .SetOnProcess((caller) => {
                    this.grpDown.alpha = Mathf.Lerp(1f, 0f, caller.percentage);
                    this.grpLoad.alpha = Mathf.Lerp(0f, 1f, caller.percentage);
                })
                .SetOnFinish(()=> {
                    this.grpDown.gameObject.SetActive(false);
                    this.grpLoad.gameObject.SetActive(true);
                })
                .Call();

            // waitForSeconds可偵測xxx.Pause；waitForSecondsRealTime 則waitTime無法中斷
            yield return new WaitForSeconds(0.15f * Mathf.Clamp01(1f - this.grpLoad.alpha));
        }




        // 沒下載過才下載
        if (!this.downImage)
        {
            // Fetches the full image address, not the thumbnail. Progress is copied into the fill
            // bar once per frame until the request finishes.
            var www = new WWW(this.imageURL);

            // for optimize
            www.threadPriority = ThreadPriority.BelowNormal;
            while (!www.isDone)
            {
                this.downPercent = Mathf.Clamp01(www.progress);
                this.loadPercent.fillAmount = this.downPercent;

                yield return null;
            }
            // The bar is forced to full even when the request failed. On an error no texture is
            // assigned and downImage stays false, so the next click tries again.
            this.loadPercent.fillAmount = this.downPercent = 1f;

            if (string.IsNullOrEmpty(www.error))
            {
                this.AssignImage(www.textureNonReadable);
                this.downImage = true;
            }

            yield return null;
        }

        // 效果倒退
        if (this.dlCover.gameObject.activeInHierarchy)
        {
            // The cover fades out over 0.25 s, starting at a point that matches its current alpha.
            // The wait is scaled the same way: at alpha 1 the fade starts at 0 and the wait is the
            // full 0.25 s.
            EasyTimer.External(this.dlCover.gameObject, false)
                .SetDuration(0.25f)
                .SetPercent(Mathf.Clamp01(1f - this.dlCover.alpha))
                .SetOnProcess((caller) => {
                    this.dlCover.alpha = Mathf.Lerp(1f, 0f, caller.percentage);
                })
                .SetOnFinish(()=> {
                    this.dlCover.gameObject.SetActive(false);
                })
                .Call();

            // waitForSeconds可偵測xxx.Pause；waitForSecondsRealTime 則waitTime無法中斷
            yield return new WaitForSeconds(0.25f * Mathf.Clamp01(this.dlCover.alpha));
        }
    }

    /// <summary>
    /// Passes the image widget to the controller's popup handler.
    /// </summary>
    public void OpenImage()
    {
        MenuSceneSingleton<MailContentController>.GetInstance().HandlePopup(this.image);
    }
    
    /// <summary>
    /// MonoBehavior, so add animation by you yourself.
    /// </summary>
    public void SetAlpha(float a)
    {
        this.content.alpha = a;
        this.image.alpha = a;
        this.background.alpha = a;
        this.timeLabel.alpha = a;
        // Clears the image button's tween target so that button effects stop acting on the image's
        // scale.
        this.image.GetComponent<UIButton>().tweenTarget = null;   // 附帶效果會使Scale變0
    }

    /// <summary>
    /// Also available from the component's context menu in the editor.
    /// </summary>
    [ContextMenu("UpdateDialogWidgetSize")]
    public void UpdateDialogWidgetSize()
    {
        // Copies the bubble's height to the outer widget and aligns the label and image vertically
        // with it. The controller's table is repositioned afterwards so that neighbouring messages
        // make room.
        this.selfWidget.height = this.background.height;
        this.content.transform.position = new Vector3(this.content.transform.position.x, this.selfWidget.transform.position.y, this.content.transform.position.z);
        this.image.transform.position = new Vector3(this.image.transform.position.x, this.selfWidget.transform.position.y, this.image.transform.position.z);
        this.background.UpdateAnchors();
        MenuSceneSingleton<MailContentController>.GetInstance().table.Reposition();
    }

    public void UpdateCollider()
    {
        this.image.ResizeCollider();
        this.content.ResizeCollider();
    }
}

/// <summary>
/// Attached to a text label. A click opens the url tag under the last touch position, such as the
/// ones AssignData inserts around links.
/// </summary>
public class MailContentDialogText : MonoBehaviour
{
    public UILabel lbl;

    void OnClick()
    {
        string urlRawText = lbl.GetUrlAtPosition(UICamera.lastWorldPosition);

        // Clicks outside any url tag give an empty result and do nothing.
        if (!string.IsNullOrEmpty(urlRawText))
        {
            MenuSceneSingleton<MenuController>.GetInstance().OpenWebView(urlRawText);
        }
    }
}
