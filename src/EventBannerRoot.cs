/*
 * Shows the main menu's rotating event banner. CheckEvent calls Reset to clear any earlier run,
 * then keeps the main-menu events whose window contains the current server time and sorts them by
 * order. It sizes eventTex to match, shows one pager ball per event, and starts DownloadBanner and
 * MoveIn side by side. DownloadBanner fills eventTex by event index and counts each success in
 * downloaded. MoveIn waits for the first texture, slides the widget in from the left, then hands
 * over to LoopBanners, which cycles through the loaded textures with a slide-over overlay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EventBannerRoot : MonoBehaviour
{
	[Header("Components")]
	public UIWidget widget;

	public UISprite frame;

	public UITexture banner;

	public UITexture fadeTex;

	public UIGrid ballGrid;

	/// <summary>
	/// One pager dot per slot; an event whose index reaches this length still downloads but is
	/// never shown.
	/// </summary>
	public UISprite[] balls = new UISprite[10];

	public UISprite ballPointer;

	[Header("Config")]
	public float loopSec = 5f;

	public float showWithinSec = 60f;

	public Texture2D[] eventTex = new Texture2D[0];

	[Header("Runtime")]
	public List<ReturnJSONData.LoginData.LoginAdsEvent> events;

	/// <summary>
	/// Index in eventTex of the banner currently on screen.
	/// </summary>
	public int show;

	/// <summary>
	/// Count of successful downloads; MoveIn waits until it is above zero.
	/// </summary>
	public int downloaded;

	public void Reset()
	{
		StopAllCoroutines();
		widget.gameObject.SetActive(false);
		banner.mainTexture = null;
		fadeTex.mainTexture = null;
		// Downloaded textures are destroyed here, so a repeated check does not keep the old ones
		// alive.
		for (int num = eventTex.Length - 1; num >= 0; num--)
		{
			UnityEngine.Object.Destroy(eventTex[num]);
			eventTex[num] = null;
		}
		downloaded = 0;
	}

	[ContextMenu("Check Event")]
	public void CheckEvent()
	{
		Reset();
		MenuController instance = MenuSceneSingleton<MenuController>.GetInstance();
		// If the menu was entered at 10 s, then from 70 s on (with the default 60) this returns
		// with the banner left hidden by Reset.
		if (instance != null && Time.time.CompareTo(instance.timestampIntoMenu + showWithinSec) >= 0)
		{
			return;
		}
		long num = ServerTime.getCurrentTimeStamp(0L);
		events = new List<ReturnJSONData.LoginData.LoginAdsEvent>();
		if (YPData.notifications.loginAdsEvents != null && YPData.notifications.loginAdsEvents.Length != 0)
		{
			ReturnJSONData.LoginData.LoginAdsEvent[] loginAdsEvents = YPData.notifications.loginAdsEvents;
			foreach (ReturnJSONData.LoginData.LoginAdsEvent loginAdsEvent in loginAdsEvents)
			{
				// Start time is inclusive and end time exclusive.
				if (loginAdsEvent.type == ReturnJSONData.LoginData.LoginAdsType.MainMenu && num >= loginAdsEvent.startTimestamp && num < loginAdsEvent.endTimestamp)
				{
					events.Add(loginAdsEvent);
				}
			}
			events.Sort((ReturnJSONData.LoginData.LoginAdsEvent x, ReturnJSONData.LoginData.LoginAdsEvent y) => x.order.CompareTo(y.order));
			int count = events.Count;
			// One slot per event keeps indices aligned with events; failed or pending downloads
			// leave null slots.
			eventTex = new Texture2D[count];
			if (count > 0)
			{
				for (int j = 0; j < balls.Length; j++)
				{
					if (j < count)
					{
						balls[j].gameObject.SetActive(true);
					}
					else
					{
						balls[j].gameObject.SetActive(false);
					}
				}
				StartCoroutine(DownloadBanner(events));
				StartCoroutine(MoveIn());
			}
		}
	}

	public IEnumerator DownloadBanner(List<ReturnJSONData.LoginData.LoginAdsEvent> list)
	{
		int i = 0;
		foreach (ReturnJSONData.LoginData.LoginAdsEvent item in list)
		{
			WWW www = new WWW(item.imageUrl);
			yield return www;
			if (www.isDone && string.IsNullOrEmpty(www.error))
			{
				eventTex[i] = www.textureNonReadable;
				downloaded++;
			}
			yield return new WaitForSeconds(0.2f);
			// i advances even after a failure, so each texture stays at its event's index.
			i++;
		}
	}

	public IEnumerator MoveIn()
	{
		// Polls every frame until some texture has arrived; with no success it keeps waiting until
		// Reset stops it.
		while (downloaded <= 0)
		{
			yield return new WaitForEndOfFrame();
		}
		show = 0;
		// Takes the first slot that is loaded, which is not always the first event.
		for (int i = 0; i < eventTex.Length; i++)
		{
			if (eventTex[i] != null)
			{
				show = i;
				break;
			}
		}
		if (show < eventTex.Length && show < balls.Length)
		{
			widget.gameObject.SetActive(true);
			widget.UpdateAnchors();
			widget.UpdateAnchors();
			Vector3 localPosition = widget.transform.localPosition;
			// Puts the widget one width to the left of its anchored spot, then slides it back over
			// 0.2 s.
			Vector3 posFado = localPosition + new Vector3(-widget.width, 0f, 0f);
			widget.transform.localPosition = posFado;
			frame.gameObject.SetActive(true);
			banner.mainTexture = eventTex[show];
			ballGrid.Reposition();
			ballPointer.transform.localPosition = balls[show].transform.localPosition;
			EasyTimer.External(widget.gameObject, false).SetDuration(0.2f).SetOnProcess(delegate(EasyTimer caller)
			{
				widget.transform.localPosition = Vector3.Lerp(posFado, localPosition, caller.percentage);
			})
				.Call();
			yield return new WaitForSeconds(0.2f);
			yield return new WaitForSeconds(loopSec);
			// With a single event the first banner simply stays.
			if (events.Count > 1)
			{
				StartCoroutine(LoopBanners());
			}
		}
	}

	public IEnumerator LoopBanners()
	{
		while (true)
		{
			// Steps to the next slot, wrapping to 0, then scans forward for a loaded one. With 3
			// slots, show 2 and slot 0 null, it wraps to 0 and lands on 1.
			show++;
			if (show >= eventTex.Length)
			{
				show = 0;
			}
			for (int i = show; i < eventTex.Length; i++)
			{
				if (eventTex[i] != null)
				{
					show = i;
					break;
				}
			}
			if (show >= eventTex.Length || show >= balls.Length)
			{
				continue;
			}
			Texture2D tex = eventTex[show];
			// A null slot restarts the search from the next index.
			if (!(tex != null))
			{
				continue;
			}
			fadeTex.gameObject.SetActive(true);
			fadeTex.mainTexture = tex;
			// The overlay slides in from one widget width to the left over the old banner while
			// the pointer moves to the new ball. After that, banner takes the texture and the
			// overlay is hidden.
			Vector3 posFadeOut = new Vector3(-widget.width, 0f, 0f);
			fadeTex.transform.localPosition = posFadeOut;
			Vector3 ballPointerFrom = ballPointer.transform.localPosition;
			Vector3 ballPointerTo = balls[show].transform.localPosition;
			yield return EasyTimer.External(fadeTex.gameObject, false).SetDuration(0.2f).SetOnProcess(delegate(EasyTimer caller)
			{
				fadeTex.transform.localPosition = Vector3.Lerp(posFadeOut, Vector3.zero, caller.percentage);
				ballPointer.transform.localPosition = Vector3.Lerp(ballPointerFrom, ballPointerTo, caller.percentage);
			})
				.Call();
			fadeTex.mainTexture = null;
			fadeTex.gameObject.SetActive(false);
			banner.mainTexture = eventTex[show];
			yield return new WaitForSeconds(loopSec);
		}
	}

	[ContextMenu("Click Banner")]
	public void OnClick()
	{
		// Opens the announcement only when the dialog exists and is not already showing.
		if (AnnouncementDialog.GetInstance() != null && !AnnouncementDialog.GetInstance().isShowing)
		{
			AnnouncementDialog.GetInstance().callPopUp = true;
			MenuSceneSingleton<MenuMainController>.GetInstance().callAnnouncement = true;
			MenuSceneSingleton<MenuMainController>.GetInstance().ShowDialog();
		}
	}
}
