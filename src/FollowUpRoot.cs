/*
 * Runs a dialog with a title, scrollable text content and an optional banner image fetched from a
 * URL. Callers fill it through SetTitle, SetBanner and SetContent, then call InitObject, which
 * sets the bar tween end points from height and starts the banner download when a URL was stored.
 * If the banner is absent or its texture is null, the banner is hidden and the content's top
 * anchor moves to the title bar. Links in the content or on the banner open through OpenLink,
 * which prefers an app link. OnClickOkay reverses the tweens in stages, then quits through
 * PauseMenuController and destroys the dialog.
 */
using UnityEngine;
using System.Collections;

public class FollowUpRoot : MonoBehaviour
{
    public UIPlayTween playTween;
    public UILabel title;
    public UIScrollView view;
    public UIScrollBar scroll;
    public UILabel content;
    public UITexture banner;

    [Header("Tween")]
    public TweenAlpha panelTween;
    public TweenAlpha borderTween;
    public TweenPosition topTween;
    public TweenWidth topChainTween;
    public TweenPosition bottomTween;
    public TweenWidth bottomChainTween;

    [Header("Positioning")]
    public Transform titleBar;
    public int height = 350;

    public string bannerLink = string.Empty;

    private string _BannerURL = string.Empty;

    #region Public API

    public void SetTitle(string title)
    {
        this.title.text = title ?? string.Empty;
    }

    /// <summary>
    /// An empty url hides the banner at once and leaves _BannerURL empty, so InitObject starts no
    /// download; the link argument is ignored in that case.
    /// </summary>
    public void SetBanner(string url, string link = "")
    {
        if (!string.IsNullOrEmpty(url))
        {
            this._BannerURL = url;
            bannerLink = link ?? string.Empty;
        }
        else
        {
            banner.gameObject.SetActive(false);
            content.topAnchor.target = titleBar;
        }
    }

    public void SetContent(string content)
    {
        this.content.text = content ?? string.Empty;
    }

    #endregion

    public void InitObject()
    {
        // The bars tween to plus and minus half of height. For example, 350 gives end points y=175
        // and y=-175, so the bars end 350 units apart.
        float heightHalf = height / 2f;
        topTween.to = new Vector3(0, heightHalf, 0);
        bottomTween.to = new Vector3(0, -heightHalf, 0);

        //DownloadBanner
        if (!string.IsNullOrEmpty(this._BannerURL))
        {
            this.SaftyCoroutine(this.DownloadBanner);
        }
    }

    public IEnumerator DownloadBanner()
    {
        var www = new WWW(this._BannerURL);
        yield return www;

        var fail = false;

        if (www.isDone && string.IsNullOrEmpty(www.error))
        {
            var tex = www.textureNonReadable;
            fail = tex == null;

            if (!fail)
            {
                banner.gameObject.SetActive(true);
                banner.mainTexture = tex;

                // A texture narrower than or equal to the panel keeps its own height. A wider one
                // is fitted to the panel width. For example, a 1200x400 texture in a 600-wide
                // panel has ratio 3 and ends up 600x200.
                var ratio = (float)tex.width / (float)tex.height;
                banner.aspectRatio = ratio;

                if (tex.width <= this.view.panel.width)
                {
                    banner.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
                    banner.height = tex.height;
                }
                else
                {
                    banner.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
                    banner.width = Mathf.FloorToInt(this.view.panel.width);
                    banner.height = Mathf.FloorToInt(banner.width / ratio);
                }
            }
        }

        if (fail)
        {
            banner.gameObject.SetActive(false);
            content.topAnchor.target = titleBar;
            content.UpdateAnchors();
        }
    }

    public void OnFinishTween()
    {
        // Passing true includes inactive children. Their anchors switch to updating only on start,
        // so the resize below is not undone by per-frame anchoring.
        var widgets = this.view.GetComponentsInChildren<UIWidget>(true);
        foreach (var widget in widgets)
        {
            widget.updateAnchors = UIRect.AnchorUpdate.OnStart;    
        }

        // The label grows to fit its text, and the scroll bar is then reset to the top so the view
        // starts at the first line.
        content.overflowMethod = UILabel.Overflow.ResizeHeight;
        view.movement = UIScrollView.Movement.Vertical;
        view.verticalScrollBar = scroll;

        scroll.backgroundWidget.UpdateAnchors();
        scroll.foregroundWidget.UpdateAnchors();
        scroll.value = 0f;
        scroll.ForceUpdate();
    }

    private void OpenLink(string url)
    {
        if (!string.IsNullOrEmpty(url))
        {
            var appLink = WebViewRoot.GetAppLink(url);

            if (!string.IsNullOrEmpty(appLink))
            {
                Application.OpenURL(appLink);
            }
            else
            {
                Application.OpenURL(url);
            }
        }
    }

    public void OnClickDialog()
    {
        // Hit-tests the label at the last touch position; the click sound plays only when a URL
        // lies under it.
        var link = content.GetUrlAtPosition(UICamera.lastWorldPosition);
        if (!string.IsNullOrEmpty(link))
        {
            BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.Click);
            this.OpenLink(link);
        }
    }

    public void OnClickBanner()
    {
        if (!string.IsNullOrEmpty(bannerLink))
        {
            BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.Click);
            this.OpenLink(bannerLink);
        }
    }

    public void OnClickOkay()
    {
        BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.Click);
        this.StartCoroutine(this.coClose());
    }

    public IEnumerator coClose()
    {

        // The top and bottom bars reverse first, and the wait lasts their duration. The panel and
        // border then fade out.
        topTween.delay = bottomTween.delay = 0f;
        topTween.Play(false);
        bottomTween.Play(false);

        yield return new WaitForSeconds(topTween.duration);

        panelTween.delay = 0f;
        panelTween.Play(false);
        borderTween.delay = 0f;
        borderTween.Play(false);

        // The chain tweens are delayed so they end together with the panel fade. For example, a
        // panel duration of 0.5 and a chain duration of 0.2 give a delay of 0.3.
        topChainTween.delay = bottomChainTween.delay = panelTween.duration - topChainTween.duration;
        topChainTween.Play(false);
        bottomChainTween.Play(false);

        yield return new WaitForSeconds(topChainTween.duration);

        PauseMenuController.GetInstance().QuitGame(false);
        Destroy(this.gameObject);
    }
}
