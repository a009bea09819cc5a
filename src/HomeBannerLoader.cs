/*
 * Shows a home-screen banner picked at random from the server config, downloads its image, fits it
 * into the area, and opens its link on tap. AfterAPIConfig, which can also be run from the
 * inspector context menu, starts the download. WWWBanner passes a successfully downloaded texture
 * to SetBanner.
 */
using System.Collections;
using UnityEngine;

public class HomeBannerLoader : MonoBehaviour
{
    public UIWidget area;
    public UITexture banner;
    public bool isLoaded = false;
    public string title = string.Empty;
    public string imageURL = string.Empty;
    public string clickURL = string.Empty;

    [ContextMenu("Load Banner")]
    private void AfterAPIConfig()
    {
        var BootLoader = FindObjectOfType<BootLoader>();

        // Nothing loads unless a BootLoader exists, its showHomeBanner flag is set, and a config
        // is present.
        if (BootLoader != null && BootLoader.showHomeBanner && YPData.configData != null)
        {
            var banners = YPData.configData.banners;
            if (banners != null && banners.Length > 0)
            {
                // Get a random banner for show.
                var idx = Random.Range(0, banners.Length);
                // Integer Random.Range excludes the upper bound. For example, three banners give
                // index 0, 1 or 2.
                var data = banners[idx];
                title = data.title;
                imageURL = data.imgURL;
                clickURL = data.clickURL;
                EasyCoroutine.External(gameObject).SetOnce(WWWBanner(imageURL)).Call();
            }
        }
    }

    private IEnumerator WWWBanner(string url)
    {
        if (!string.IsNullOrEmpty(url))
        {
            var www = new WWW(url);
            yield return www;
            // On a download error or a null texture, SetBanner is not called and isLoaded stays
            // false.
            if (www.isDone && string.IsNullOrEmpty(www.error))
            {
                var tex = www.textureNonReadable;
                if (tex != null)
                {
                    SetBanner(tex);
                }
            }
        }
    }

    private void SetBanner(Texture2D tex)
    {
        if (tex != null)
        {
            banner.gameObject.SetActive(true);
            banner.mainTexture = tex;
            float ratio = (float)tex.width / tex.height;
            banner.aspectRatio = ratio;
            // Height is fixed at 160 and the width follows the image ratio. A 400×100 image gives
            // 640. If the area is narrower, the banner takes the area's width and the area takes
            // the banner's resulting height.
            var h = 160;
            var resultW = Mathf.FloorToInt(h * ratio);
            if (resultW <= area.width)
            {
                banner.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
                banner.height = h;
            }
            else
            {
                banner.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
                banner.width = area.width;
                area.height = banner.height;
            }
            area.ResizeCollider();
            isLoaded = true;
        }
        else
        {
            banner.gameObject.SetActive(false);
        }
    }

    private void OnClick()
    {
        var url = WebViewRoot.GetAppLink(clickURL);

        // The app link is tried first. If nothing has set GameManager.leftApp within 2 seconds,
        // the plain clickURL is opened instead.
        GameManager.leftApp = false;
        Application.OpenURL(url);
        GameTools.DoAction(() => {
            if (!GameManager.leftApp)
            {
                Application.OpenURL(clickURL);
            }
        }, 2f);        
    }
}
