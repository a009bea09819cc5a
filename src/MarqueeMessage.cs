/*
 * Shows timed marquee announcements that scroll across a clipped NGUI panel, and remembers which
 * ones were read. QueueMessages replaces a static list and restores read flags from a
 * '|'-separated id string kept in MH.MPlayerPrefs. ShowMessage picks up to displayCount unread
 * messages whose time window covers the server time. A coroutine then fades the bar in, scrolls
 * each message, marks it read and fades out. Close stops this early and marks the current message
 * read.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class MarqueeMessage : BaseSingleton<MarqueeMessage> {
   public GameObject content;
   public UIWidget widget;
   public UISprite icon;
   public UILabel titleLabel;
   public UILabel messageLabel;
   public UIPanel messagePanel;
   public Transform positionLeft;
   public Transform positionRight;

   private float _clipLeft;
   private float _clipRight;

   /// <summary>
   /// Static, so the queued messages and their read flags outlive scene changes and are shared by
   /// every instance.
   /// </summary>
   private static List<MarqueeMessageData> _messageList = new List<MarqueeMessageData>();

   public int displayCount = 3;
   [NonSerialized]
   public int messageCount = 0;
   public float fadeTime = 0.2f;
   public float moveSpeed = 30f;
   public float intervalTime = 0.1f;

   [NonSerialized]
   public bool isShow = false;
   [NonSerialized]
   public string currentMessage = string.Empty;
   [NonSerialized]
   public MarqueeMessageData currentData;

   /// <summary>
   /// Overrides the inspector value of displayCount with 3, and hides the bar until a message is
   /// shown.
   /// </summary>
   protected override void Start () {
      widget = NGUITools.AddMissingComponent<UIWidget>(gameObject);
      displayCount = 3;
      titleLabel.text = LM.Text("LABEL_VERUPDATE", TranslationTable.MCSV) + " :";
      titleLabel.gameObject.SetActive(false);
      content.SetActive(false);
   }

   #region QueueMessage
   /// <summary>
   /// Queues the messages when launching new scene.
   /// </summary>
   /// <param name="data">Data.</param>
   public static void QueueMessages (MarqueeMessageData[] data) {
      // Ids saved earlier mark the matching incoming messages as read; any previously queued list
      // is discarded.
      List<int> readIds = GetReadIdList();
      List<int> tempIds = new List<int>();

      _messageList.Clear();
      for (int i = 0; i < data.Length; i++) {
         tempIds.Add(data[i].id);
         if (readIds.Contains(data[i].id)) {
            data[i].isRead = true;
         }
         _messageList.Add(data[i]);
      }

      // Remove old id
      for (int i = readIds.Count - 1; i >= 0; i--) {
         if (!tempIds.Contains(readIds[i])) {
            readIds.RemoveAt(i);
         }
      }

      // The saved string is rebuilt from the isRead flags of the new list, so ids absent from data
      // are dropped from storage.
      SaveReadIdList();
   }

   public static List<int> GetReadIdList () {
      List<int> readIds = new List<int>();

      var s = MH.MPlayerPrefs.LoadPref<string>("ReadMarqueeMessage");
      
      // A missing or empty pref yields an empty list; for example, "3|7" becomes [3, 7].
      if (!string.IsNullOrEmpty(s)) {
         var tempArr = s.Split('|');

         for (int i = 0; i < tempArr.Length; i++) {
            readIds.Add(ObjectParser.IntParse(tempArr[i]));
         }
      }

      return readIds;
   }

   public static void SaveReadIdList () {
      List<int> readIds = new List<int>();

      for (int i = 0; i < _messageList.Count; i++) {
         if (_messageList[i].isRead) {
            readIds.Add(_messageList[i].id);
         }
      }

      string strIds = string.Empty;

      // Joins ids with '|' and no trailing separator, e.g. [3, 7] gives "3|7"; with no read
      // messages an empty string is saved.
      for (int i = 0; i < readIds.Count; i++) {
         if (i != readIds.Count - 1) {
            strIds += readIds[i] + "|";
         }
         else {
            strIds += readIds[i];
         }
      }

      Debug.Log("s == " + strIds);

      MH.MPlayerPrefs.SavePref<string>("ReadMarqueeMessage", strIds);
   }


   [ContextMenu("Add TestMessage")]
   public void AddTestMessage () {
      // Its window from int.MinValue to int.MaxValue lets it pass the time check in ShowMessage at
      // any server time.
      MarqueeMessageData msgData = new MarqueeMessageData() {
         id = 10000,
         startTimestamp = int.MinValue,
         endTimestamp = int.MaxValue,
         language = UserLanguage.zh_HK,
         message = "Testing long long message, I am English, 我是中文, 私は日本語です, I am Google Translate (╬☉д⊙)"
      };
      _messageList.Add(msgData);
   }

   [ContextMenu("ResetRead")]
   public void ResetRead () {
      foreach (var item in _messageList) {
         item.isRead = false;
      }
   }

#endregion

   [ContextMenu("ShowMessage")]
   public void ShowMessage () {
      // Clip edges come from the marker transforms when set, else from the panel; e.g. width 600
      // with clip center 0 gives -300 and 300.
      if (positionLeft != null) {
         _clipLeft = positionLeft.localPosition.x;
      }
      else {
         _clipLeft = -(messagePanel.width / 2f - messagePanel.finalClipRegion.x);
      }

      if (positionRight != null) {
         _clipRight = positionRight.localPosition.x;
      }
      else {
         _clipRight = messagePanel.width / 2f + messagePanel.finalClipRegion.x;
      }

      var currentTime = ServerTime.getCurrentTimeStamp();
      // The capacity equals displayCount and is what stops the scan below once that many messages
      // are collected.
      List<MarqueeMessageData> currentMessageList = new List<MarqueeMessageData>(displayCount);

      for (int i = 0; i < _messageList.Count; i++) {
         var message = _messageList[i];
         if (!message.isRead) {
            if (currentTime >= message.startTimestamp &&
                currentTime < message.endTimestamp) {
               currentMessageList.Add(message);
            }
            else if (currentTime >= message.endTimestamp) {
               message.isRead = true;
            }
         }

         if (currentMessageList.Count >= currentMessageList.Capacity) {
            break;
         }
      }

      if (currentMessageList.Count > 0) {
         this.SaftyCoroutine(_ShowMessage(currentMessageList));
      }
   }

   private IEnumerator _ShowMessage (List<MarqueeMessageData> list) {
      isShow = true;
      content.SetActive(true);
      messageLabel.transform.localPosition = new Vector3(_clipRight, 0f, 0f);
      if (list.Count > 0) {
         EasyTimer.External(this.gameObject, false).
                   SetDuration(fadeTime).
                   SetOnProcess((EasyTimer caller) => {
            widget.alpha = Mathf.Lerp(0f, 1f, caller.percentage);
         }).Call();

         yield return new WaitForSeconds(fadeTime);

         // Each message waits for its own scroll to finish, is marked read, then waits
         // intervalTime when that is positive.
         for (int i = 0; i < list.Count; i++) {
            currentData = list[i];
            yield return messageLabel.SaftyCoroutine(_ShowMessage(currentData.message));
            MarkRead(currentData);
            if (intervalTime.CompareTo(0f) > 0) {
               yield return new WaitForSeconds(intervalTime);
            }
         }

         EasyTimer.External(this.gameObject, false).
                   SetDuration(fadeTime).
                   SetOnProcess((EasyTimer caller) => {
            widget.alpha = Mathf.Lerp(1f, 0f, caller.percentage);
         }).Call();

         yield return new WaitForSeconds(fadeTime);
      }

      content.SetActive(false);
      isShow = false;
   }

   /// <summary>
   /// Scrolls from the right edge until the end of the text passes the left edge; the speed is
   /// reset so that crossing the panel width takes 7 seconds. E.g. with edges -300 and 300 and text
   /// width 400, the label goes from 300 to -700. That is a distance of 1000 at speed 600/7 ≈ 85.7,
   /// so about 11.7 s per pass, and the wait covers displayCount passes.
   /// </summary>
   private IEnumerator _ShowMessage (string msg) {
      messageLabel.text = currentMessage = msg;
      // Forces the label to lay out now so printedSize.x holds the new text's width.
      messageLabel.ProcessText();
      var width = messageLabel.printedSize.x;

      var xf = _clipRight;
      var xt = _clipLeft - width;
      var vf = new Vector3(xf, 0f, 0f);
      var vt = new Vector3(xt, 0f, 0f);

      messageLabel.transform.localPosition = vf;
      yield return 0;

      float distance = Mathf.Abs(xt - xf);

      moveSpeed = Mathf.Abs(_clipRight - _clipLeft) / 7f;
      var dur = distance / moveSpeed;
      EasyTimer.External(this.messageLabel.gameObject, false).
                SetDuration(dur).
                SetRepeat(displayCount).
                SetOnProcess((EasyTimer caller) => {
         this.messageLabel.transform.localPosition = Vector3.Lerp(vf, vt, caller.percentage);
      }).Call();

      yield return new WaitForSeconds(dur * displayCount);
   }

   /// <summary>
   /// Acts only while a sequence runs: it stops this object's coroutines and timers, then fades out
   /// and hides the content when the fade ends.
   /// </summary>
   public void Close () {
      if (isShow) {
         isShow = false;
         MarkRead(currentData);

         StopAllCoroutines();
         EasyCoroutine.StopAllCoroutine(this.gameObject, true, true);
         EasyTimer.External(this.gameObject, false).
                   SetDuration(fadeTime).
                   SetOnProcess((EasyTimer caller) => {
            widget.alpha = Mathf.Lerp(1f, 0f, caller.percentage);
         }).
                   SetOnFinish(() => {
            content.SetActive(false);
         }).
                   Call();
      }
   }

   [ContextMenu("CloseButton")]
   public void OnCloseButtonClicked () {
      Close();
   }

   /// <summary>
   /// Clears currentMessage and currentData and saves the read ids at once.
   /// </summary>
   public void MarkRead (MarqueeMessageData msg) {
      if (msg != null) {
         currentMessage = string.Empty;
         currentData.isRead = true;
         SaveReadIdList();
         currentData = null;
      }
   }
}

/// <summary>
/// A message is shown while startTimestamp &lt;= server time &lt; endTimestamp and isRead is false.
/// </summary>
public class MarqueeMessageData {
   public int id;
   public int startTimestamp;
   public int endTimestamp;
   public UserLanguage language;
   public string message;
   public bool isRead;
}
