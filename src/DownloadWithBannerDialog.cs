/*
 * Download progress dialog with two parallel sets of labels and bars, kept in step by
 * UpdateProgress, plus a rotating banner. When the data asks for banners, Init starts two endless
 * coroutines that share _commonText as a one-slot handoff. DownloadBanners fills it with the next
 * texture from YPData.downloadPicPaths, and ShowBanners moves it into the banner once the display
 * duration has passed. useBanner and useNoBanner switch which of the first two children is active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pairs a banner URL with a texture slot; Init creates each entry with a null texture.
/// </summary>
public class DownloadBannerData
{
	public string bannerUrl;

	public Texture2D banner;

	public DownloadBannerData()
	{
	}
}

public class DownloadWithBannerDialog : BaseDialog
{
	public UILabel titleLabel;

	public UILabel downloading;

	public UILabel messageLabel;

	public UILabel progressLabel;

	public UILabel progressDetailLabel;

	public UIProgressBar progressBar;

	public UITexture banner;

	public UILabel titleLabel2;

	public UILabel downloading2;

	public UILabel messageLabel2;

	public UILabel progressLabel2;

	public UILabel progressDetailLabel2;

	public UIProgressBar progressBar2;

	private int _curSingleProgress;

	private int _currentProgress;

	private DownloadWithBannerDialogData _data;

	private float _lastPicDispTime;

	private Texture2D _commonText;

	private int _lastDispItem = -1;

	public int totalProgress
	{
		get;
		set;
	}

	public int currentProgress
	{
		get
		{
			return this._currentProgress;
		}
		set
		{
			this._currentProgress = value;
			this.UpdateProgress();
		}
	}

	public int curSingleProgress
	{
		get
		{
			return this._curSingleProgress;
		}
		set
		{
			this._curSingleProgress = value;
			this.UpdateProgress();
		}
	}

	private void UpdateProgress()
	{
		// With 512 as the single progress, 3 done and 10 in total, both labels read "512KB  3/10"
		// and both bars read 0.3.
		this.progressLabel.text = this._curSingleProgress.ToString() + "KB  " + this._currentProgress + "/" + this.totalProgress;
		this.progressBar.value = (float)this._currentProgress / (float)this.totalProgress;
		this.progressLabel2.text = this.progressLabel.text;
		this.progressBar2.value = this.progressBar.value;
	}

	public List<DownloadBannerData> itemsWithBannerToDownload = new List<DownloadBannerData>();

	private IEnumerator DownloadBanners()
	{
		int _commonItemID = 0;
		for (;;)
		{
			// Waits while the previous texture has not been shown yet, so at most one downloaded
			// texture is pending at a time.
			while (this._commonText != null)
			{
				yield return CoroutineReturnHelper.shortWait0015;
			}
			bool contFlag = false;
			// Success stores the texture and releases the wait. Failure only releases it, so a
			// failed URL is skipped until the list comes round again.
			API.DownloadImageAsTexture2D(this.itemsWithBannerToDownload[_commonItemID].bannerUrl, delegate(Texture2D texture)
			{
				Debug.Log("Download Complete: " + this.itemsWithBannerToDownload[_commonItemID].bannerUrl);
				this._commonText = texture;
				contFlag = true;
			}, delegate
			{
				Debug.Log("Download Fail: " + this.itemsWithBannerToDownload[_commonItemID].bannerUrl);
				contFlag = true;
			});
			while (!contFlag)
			{
				yield return CoroutineReturnHelper.shortWait0015;
			}
			// Advances through the URL list and wraps back to the start, so the banners cycle
			// without end.
			_commonItemID++;
			if (_commonItemID >= this.itemsWithBannerToDownload.Count)
			{
				_commonItemID = 0;
			}
		}
	}

	private IEnumerator ShowBanners()
	{
		yield return CoroutineReturnHelper.shortWait0100;
		for (;;)
		{
			// Swaps only when the display duration since the last swap has passed and a texture is
			// waiting, then clears the slot so the downloader fetches the next one.
			if (this._lastPicDispTime + YPData.downloadPicShowDur < Time.time && this._commonText != null)
			{
				yield return CoroutineReturnHelper.shortWaitEF;
				this.banner.fixedAspect = false;
				this.banner.mainTexture = this._commonText;
				this._lastPicDispTime = Time.time;
				this._commonText = null;
			}
			yield return CoroutineReturnHelper.shortWait0100;
		}
	}

	public override void Init(BaseDialogData data)
	{
		base.Init(data);
		this._data = (DownloadWithBannerDialogData)data;
		this.titleLabel.text = LM.Text("DIALOG_DL_ING", TranslationTable.MCSV);
		this.titleLabel2.text = LM.Text("DIALOG_DL_ING", TranslationTable.MCSV);
		this.messageLabel.text = LM.Text("DIALOG_DL_MSG", TranslationTable.MCSV);
		this.messageLabel2.text = LM.Text("DIALOG_DL_MSG", TranslationTable.MCSV);
		this.downloading.text = LM.Text("DIALOG_DL_ING", TranslationTable.MCSV);
		this.downloading2.text = LM.Text("DIALOG_DL_ING", TranslationTable.MCSV);
		this.totalProgress = this._data.totalProgress;
		this.currentProgress = 0;
		this.itemsWithBannerToDownload.Clear();
		for (int i = 0; i < YPData.downloadPicPaths.Length; i++)
		{
			DownloadBannerData downloadBannerData = new DownloadBannerData();
			downloadBannerData.banner = null;
			downloadBannerData.bannerUrl = YPData.downloadPicPaths[i];
			this.itemsWithBannerToDownload.Add(downloadBannerData);
		}
		// Resetting the last display time to zero lets the first downloaded texture show as soon
		// as Time.time exceeds the display duration.
		this._lastPicDispTime = 0f;
		this._lastDispItem = -1;
		if (this._data.useBanner)
		{
			base.StartCoroutine(this.DownloadBanners());
			base.StartCoroutine(this.ShowBanners());
		}
	}

	public void useBanner()
	{
		base.transform.GetChild(0).gameObject.SetActive(true);
		base.transform.GetChild(1).gameObject.SetActive(false);
	}

	public void useNoBanner()
	{
		base.transform.GetChild(1).gameObject.SetActive(true);
		base.transform.GetChild(0).gameObject.SetActive(false);
	}

	public virtual void OnCloseCompleted()
	{
		base.OnCloseCompleted();
		this.itemsWithBannerToDownload.Clear();
		this.banner.mainTexture = null;
	}
}
