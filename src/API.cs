/*
 * Sends game server requests through a hidden singleton component that survives scene loads, and
 * turns each reply into either a typed callback or a dialog. Static Request and ChatRequest build
 * an APIPath. _Request then serializes the data, as JSON with extra identity and hash fields for
 * POST or as a query string otherwise, and starts the ProcessRequest coroutine on the singleton.
 * Replies reach ResultReceive, which screens raw prefixes, decrypts, and hands the text to
 * commonFunction to dispatch on ErrorCode. Retry dialogs feed the same APICall back into
 * ProcessRequest. The static _retryDelay and _retryCnt counters are zeroed only when a new call
 * starts, so the wait grows on each retry of one call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections;
using UnityEngine;
using MH;
using LitJson;
using System.Runtime.InteropServices;
using System.IO;


public partial class API : MonoBehaviour
{
    /// <summary>
    /// Pairs the endpoint entry with the link string used in log lines and for the /floor/enter
    /// check. Request uses the entry's string form as the link, while ChatRequest appends version,
    /// language and path to it.
    /// </summary>
    public struct APIPath
    {
        public APIEntry entry;
        public string link;

        public APIPath(APIEntry e, string l)
        {
            this.entry = e;
            this.link = l;
        }
    }

    /// <summary>
    /// Queued texture fetch: ExtraDownloadCoroutine loads url and hands the texture to callback
    /// before the next OK reply's callback runs.
    /// </summary>
    public struct ExtraDownload
    {
        public string url;
        public Action<Texture2D> callback;
    }

    /// <summary>
    /// Server result codes that commonFunction switches on; each listed code maps to a dialog with
    /// its own follow-up, and any other value falls to the unknown-error dialog.
    /// </summary>
    public enum ErrorCode
    {
        CHAT_ERROR = -1,
        ERROR = 0,
        OK = 1,
        RETRY = 2,
        DAILYUPDATE = 3,
        MAINTANCE = 4,
        APP_UPDATE = 5,
        BANNED = 6,
        DELETEPP = 7,
        NOTICE = 8,
        QUITAPP = 9,
        ERROR_NORETRY = 10,
    }

    /// <summary>
    /// Controls how visible a call is. NORMAL shows the loading dialog at once, SLIENT shows it
    /// after half a second, and CHAT and both FORCE modes never show it. FORCE_SLIENT_NORETRY also
    /// skips the phash-mismatch dialog, the error report on parse failure, and the server's own
    /// message text in error dialogs.
    /// </summary>
    public enum Mode
    {
        SLIENT = -1,
        NORMAL = 0,
        CHAT = 3,
        FORCE_SLIENT = 4,
        FORCE_SLIENT_NORETRY = 5,
    }

    private static API _instance;

    public static int         apiRequestCount;        // total API requests count
    public static double      apiProcessTime;         // API call process time spent
    /// <summary>
    /// Baseline subtracted from the APITimer reading to give apiProcessTime once a reply is parsed.
    /// </summary>
    public static double      apiStartTime;

    /// <summary>
    /// Path of the binary response log; null until the first AddAPILog call creates the file.
    /// </summary>
    private string fullPath;
    private TextAsset fullPathR;
    /// <summary>
    /// Number of responses written to the log, which is also the index of the next header slot.
    /// </summary>
    private int logCnt;
    private int logCntR;
    /// <summary>
    /// Byte offset where the next response body is appended; it starts after the 4000-byte header.
    /// </summary>
    private int logPos;
    /// <summary>
    /// While this is negative, successful replies are checked for a matching phash.
    /// </summary>
    private int ansId = -1;
    private int floorId2 = -1;
    /// <summary>
    /// Inserted as the link target in the error reports sent through APICallHelper.WatchdogCall.
    /// </summary>
    private string fullLink2 = string.Empty;
    private bool teamSaveAPI = false;
    private bool helperlist = false;
    private bool flowCompleteAPI = false;
    private bool ACGPlayer_Cards_info = false;
    private bool flowEnterAPI = false;
    /// <summary>
    /// Set by RunAPI to the url and the plain post data joined with a bar.
    /// </summary>
    private string newUrl;
    private static string _systemInfoString;
    private bool isAAA;

    /// <summary>
    /// Creates the singleton lazily on a hidden GameObject kept across scene loads. The data hash
    /// is cleared and re-saved only when the instance is first created; later calls return the same
    /// component without touching it.
    /// </summary>
    public static API GetInstance()
    {
        if (_instance == null)
        {
            GameObject instanceObj = new GameObject("[API]");
            instanceObj.hideFlags = HideFlags.HideInHierarchy | HideFlags.HideInInspector | HideFlags.NotEditable;
            LogForDontDestroy.GetInstance().DontDestroyOnLoad(instanceObj);
            _instance = instanceObj.AddComponent<API>();
            YPData.ClearDataHash();
            YPData.SaveDataHash();
        }
        return _instance;
    }

    /// <summary>
    /// Android keeps streaming assets inside the package, so each file is read through WWW and
    /// written to the same relative path under persistentDataPath. File.WriteAllBytes does not
    /// create folders, so the Bundles folder must already exist there.
    /// </summary>
    public static IEnumerator CopyFileAsyncOnAndroid()
    {
        string fromPath = Application.streamingAssetsPath;
        string toPath = Application.persistentDataPath;

        string[] filesNamesToCopy = new string[] 
        {
            "/Bundles/API_LOG.bin", 
            "/Bundles/ABHLbk.bin", 
            "/Bundles/ABHL.bin", 
            "/Bundles/Serverbk.json", 
            "/Bundles/Server.json", 
            "/Parse.settings", 
            "/Parse0", 
            "/Parse1", 
            "/Parse2", 
            "/Parse4", 
            "/Parse7", 
            "/Parse8" 
        };

        foreach (string fileName in filesNamesToCopy)
        {
			Debug.Log("copying from " + fromPath + fileName + " to " + toPath);
            WWW www = new WWW(fromPath + fileName);
            yield return www;

            File.WriteAllBytes(toPath + fileName, www.bytes);
			Debug.Log("file copy done");
            yield return 0;
        }

        yield break;
    
    }

    /// <summary>
    /// Appends a response to a binary log. The first 4 bytes hold the entry count, entry n stores
    /// its body offset at 4 + 8n and its length at 8 + 8n, and bodies start at byte 4000. For
    /// example, a first 10-byte response is written at 4000, slot 0 records 4000 and 10, the count
    /// becomes 1, and the next body goes to 4010. The header has room for 499 slots before reaching
    /// 4000.
    /// </summary>
    public void AddAPILog(string response)
    {
        // The first call writes a zeroed 4000-byte block to hold the header.
        if (fullPath == null)
        {
            fullPath = GamePath.GetBundlesPath(false) + "/API_LOG.bin";
            this.logPos = 4000;
            byte[] initData = new byte[logPos];

            GameUtils.OpenFileForWriting(fullPath, initData, 0, initData.Length);
        }
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(response);
        GameUtils.OpenFileForWriting2(fullPath, bytes, logPos, bytes.Length);
        byte[] bytes2 = BitConverter.GetBytes(logPos);
        GameUtils.OpenFileForWriting2(fullPath, bytes2, logCnt * 8 + 4, 4);
        byte[] bytes3 = BitConverter.GetBytes(bytes.Length);
        GameUtils.OpenFileForWriting2(fullPath, bytes3, logCnt * 8 + 8, 4);

        // The count at offset 0 is rewritten after each entry's slot, so it reflects every entry
        // written so far.
        logCnt++;
        byte[] hex = BitConverter.GetBytes(logCnt);
        GameUtils.OpenFileForWriting2(fullPath, hex, 0, 4);
        logPos += bytes.Length;
    }

	/// <summary>
	/// Builds the request body: RSA-encrypted bytes when usingRSA is set, otherwise the UTF-8 bytes
	/// of postData. Passing a body makes WWW send a POST with the given headers.
	/// </summary>
	public WWW RunAPI(string url, bool usingRSA, string postData, Dictionary<string, string> headers, string link)
    {
        byte[] bodyRaw = null;
        this.newUrl = url + "|" + postData;

        if (usingRSA)
        {
            bodyRaw = RSA.Encrypt(postData);

            // dispOffset is the static value set by the latest _Request, so the log shows the tail
            // of the link.
            Watchdog.Log("<color=#ffff00ff>^(" + link.Substring(dispOffset) + ")------- End Encryption: " + Watchdog.ReadTimer("APITimer", true).ToString() + "ms -------</color>");
        }
        else
        {
            bodyRaw = System.Text.Encoding.UTF8.GetBytes(postData);
        }
		return new WWW(url, bodyRaw, headers);
    }

    /// <summary>
    /// No body is given, so WWW issues a plain GET.
    /// </summary>
    public WWW RunAPI(string url)
    {
        return new WWW(url);
    }

    /// <summary>
    /// Shorthand that sends with Mode.SLIENT and the default POST, encrypt and decrypt flags.
    /// </summary>
    public static void Request<T>(APIEntry api, Dictionary<string, object> data, Action<T> callback = null, Func<ReturnJSONData.BaseData, bool> failCallback = null) where T : ReturnJSONData.BaseData
    {
        API.Request<T>(api, data, Mode.SLIENT, callback, failCallback);
    }

    /// <summary>
    /// Maps the current UI language to the code placed in chat links. Any other language yields an
    /// empty string, leaving just a slash before the path.
    /// </summary>
    static string _ChatSysLang()
    {
        string sys_lang = string.Empty;

        switch (LanguageManager.currentLanguage)
        {
            case UserLanguage.zh_HK:
                sys_lang = "zh_HK";
                break;
            case UserLanguage.zh_TW:
                sys_lang = "zh_TW";
                break;
            case UserLanguage.zh_CN:
                sys_lang = "zh_CN";
                break;
            case UserLanguage.en_US:
                sys_lang = "en_US";
                break;
        }

        return sys_lang;
    }

    /// <summary>
    /// The chat link is the apiChat entry's string, the chat version, a slash, the language code
    /// and path.path; version 1 with en_US gives the entry string followed by 1/en_US and the path.
    /// Chat calls are POST with isEncrypt and isDecrypt false and use Mode.CHAT, so no loading
    /// dialog appears.
    /// </summary>
    public static void ChatRequest<T>(ChatPath path, Dictionary<string, object> postData = null, Action<T> callback = null, Func<ReturnJSONData.BaseData, bool> failCallback = null) where T : ReturnJSONData.BaseData
    {
        API._Request<T>(new API.APIPath(APIEntry.apiChat, APIEntry.apiChat.ToString() + _chatSysVer.ToString() + "/" + API._ChatSysLang() + path.path), postData, Mode.CHAT, callback, failCallback, isPost:true, isEncrypt:false, isDecrypt:false);
    }

    /// <summary>
    /// Full form of Request; the link is just the entry's string form.
    /// </summary>
    public static void Request<T>(APIEntry api, Dictionary<string, object> data, Mode m, Action<T> callback = null, Func<ReturnJSONData.BaseData, bool> failCallback = null, bool isPost = true, bool isEncrypt = true, bool isDecrypt = true) where T : ReturnJSONData.BaseData
    {
        API._Request<T>(new API.APIPath(api, api.ToString()), data, m, callback, failCallback, isPost, isEncrypt, isDecrypt);
    }


    /// <summary>
    /// Start index used to log only the last 20 characters of a link. It is shared by every call
    /// and overwritten by each new request.
    /// </summary>
    private static int dispOffset = 10;
    private static readonly int _chatSysVer = 1;

    /// <summary>
    /// Prepares a call: starts the timer, makes a fresh phash, serializes the data, and hands an
    /// APICall to the other _Request overload, which starts the coroutine.
    /// </summary>
    static void _Request<T>(API.APIPath apiPath, Dictionary<string, object> data, Mode m, Action<T> callback = null, Func<ReturnJSONData.BaseData, bool> failCallback = null, bool isPost = true, bool isEncrypt = true, bool isDecrypt = true) where T : ReturnJSONData.BaseData
    {
        // A 35-character link gives 15, so Substring keeps its last 20 characters. Links of 20 or
        // fewer characters give zero or less, which is clamped to zero so the whole link shows.
        dispOffset = apiPath.link.Length - 20;
        if (dispOffset < 0)
        {
            dispOffset = 0;
        }

        Watchdog.SetTimer("APITimer");
        Watchdog.Log("<color=#ffff00ff>Start API: '" + apiPath.link.Substring(dispOffset) + "' " + Watchdog.ReadTimer("APITimer", true).ToString() + "ms</color>");


        string phash = string.Empty;

        // phash is the MD5 of the current timestamp, the proxy secret and a fresh GUID string. It
        // is kept on userData so it can be sent in the body and checked against the reply.
        var now = ServerTime.getCurrentTimeStamp();
        var ptime = now.ToString();
        var pstring = GameUtils.GetGuidString();
        YPData.userData.curPHash = phash = GameTools.ToMD5(ptime + APIConfig.proxySecret + pstring);
        // Floor-enter calls also store this hash as lastPHash and persist it, so later requests
        // send it as lastphash.
        if (apiPath.link.Contains("/floor/enter"))
        {
            YPData.userData.lastPHash = YPData.userData.curPHash;
            YPData.userData.SaveLastphash();
        }

        string sendStr = string.Empty;
        if (isPost)
        {
			string content = string.Empty;
            // Null data becomes an empty JSON object so ExtraParamInclude can still splice its
            // fields in.
            if (data != null)
            {
                content = JsonMapper.ToJson(data);
            }
            else
            {
                content="{}";
            }

            content = ExtraParamInclude(apiPath, content, YPData.userData.curPHash, YPData.userData.lastPHash, ptime, pstring);
            sendStr = content;
        }
        else
        {
            // Non-POST calls build a query string. Chat-category entries get the uid added to the
            // caller's own dictionary, so data must not already hold a uid key, or Dictionary.Add
            // throws.
            var apiItem = apiPath.entry.item;
            if (apiItem.category == APIConfig.Category.chat)
            {
                if (data == null)
                {
                    data = new Dictionary<string, object>();
                }
                data.Add("uid", YPData.userData.uid);
            }

            // For example, {a:1, b:2} becomes a=1&b=2 once the trailing ampersand is removed; null
            // or empty data leaves sendStr empty.
            if (data != null && data.Count > 0)
            {
                foreach (KeyValuePair<string, object> item in data)
                {
                    sendStr += item.Key + "=" + item.Value + "&";
                }

                sendStr = sendStr.Remove(sendStr.Length - 1);
            }
        }

        Watchdog.Log("<color=#ffff00ff>^(" + apiPath.link.Substring(dispOffset) + ")------- End MakeJSON: " + Watchdog.ReadTimer("APITimer", true).ToString() + "ms -------</color>");

        // A forced collection runs at most once every 2 seconds of game time; _lastGC is shared
        // with the other _Request overload.
        if (Time.time > _lastGC + 2f)
        {
            System.GC.Collect();
            _lastGC = Time.time;
        }


        // The APICall carries the serialized string rather than the dictionary, plus the phash
        // used for the reply check.
        API._Request<T>(new APICall<T>() { apiPath = apiPath, data = sendStr, mode = m, callback = callback, failCallback = failCallback, isPost = isPost, isEncrypt = isEncrypt, isDecrypt = isDecrypt, phash = YPData.userData.curPHash });
    }

    /// <summary>
    /// Game time of the last forced GC, read by both _Request overloads.
    /// </summary>
    static float _lastGC = 0;

    /// <summary>
    /// Cleared in ResultReceive when a reply arrives, with or without a transport error.
    /// </summary>
    public static bool _isRunning = false;

    /// <summary>
    /// Starts a new call. The retry counters are zeroed here and not in retryDilaog, so only
    /// retries of the same call accumulate delay. The coroutine runs on the singleton with the
    /// retry flag false.
    /// </summary>
    static void _Request<T>(APICall<T> apiCall) where T : ReturnJSONData.BaseData
    {

        if (Time.time > _lastGC + 2f)
        {
            System.GC.Collect();
            _lastGC = Time.time;
        }

        _retryDelay = 0;
        _retryCnt = 0;

        GetInstance().StartCoroutine(GetInstance().ProcessRequest<T>(apiCall, false));
    }

    static bool isLoadingDialog = false;

    /// <summary>
    /// Records that this component opened the loading dialog, so CloseLoading closes it once.
    /// </summary>
    bool _loadingDialogAppeared = false;
    /// <summary>
    /// Wait shown on retry dialogs: the first failure takes the server's wait and each later
    /// failure adds 10. With a server wait of 5, three failures give 5, 15 and 25.
    /// </summary>
    static int _retryDelay = 0;
    static int _retryCnt = 0;

    /// <summary>
    /// Parses a reply into T and dispatches on its error code. OK queues messages, checks the
    /// phash, runs pending image downloads and then invokes the callback. Other codes open dialogs
    /// whose follow-up is retry, relogin, quit or close. An exception while parsing or dispatching
    /// shows a return-error dialog that retries the call.
    /// </summary>
    private void commonFunction<T> (string response, APICall<T> apiCall)
        where T : ReturnJSONData.BaseData
    {
        try
        {
            JsonData jsonData = (JsonData)JsonMapper.ToObject(response.ToString());
            ReturnJSONData.BaseData retData = null;
            // ObjectParser fills retData with the base fields, including errorCode, and returns
            // the typed result; both are used below.
            ReturnJSONData.BaseData result = ObjectParser.Parse<T>(jsonData, ref retData);

            Watchdog.Log("<color=#ffff00ff>v(" + apiCall.apiPath.link.Substring(dispOffset) + ")------- End JSONParse: " + Watchdog.ReadTimer("APITimer", true).ToString() + "ms -------</color>");


            apiProcessTime = Watchdog.ReadTimer("APITimer", true) - apiStartTime;
            apiRequestCount++;

            Debug.Log("BBB2:" + retData.errorCode);

            switch (retData.errorCode)
            {
                case ErrorCode.OK:
                    if (result.dropDownMessages != null)
                    {
                        MarqueeMessage.QueueMessages(result.dropDownMessages);
                    }
                    if (result.missionMessages != null)
                    {
                        result.missionMessages.ForEach(delegate (MissionMessage m, int i)
                        {
                            MissionMessageManager.GetInstance().AddMessage(result.missionMessages[i]);
                        });
                    }


                    Debug.Log("ooooo: " + apiCall.apiPath.link);

                    // The phash check applies only to categories other than chat and none, and
                    // only while ansId is negative. A missing or different echo adds 10 to the
                    // retry delay, opens a proxy-error dialog that resends the call, and withholds
                    // the callback. In FORCE_SLIENT_NORETRY mode the mismatch is ignored and the
                    // callback runs.
                    bool phashMismatch = false;
                    if (ansId < 0)
                    {
                        if (apiCall.apiPath.entry.item.category != APIConfig.Category.chat && apiCall.apiPath.entry.item.category != APIConfig.Category.none)
                        {
                            if (result.phash == null || result.phash != apiCall.phash)
                            {
                                if (apiCall.mode != Mode.FORCE_SLIENT_NORETRY)
                                {
                                    Debug.Log(result.phash);
                                    Debug.Log(apiCall.phash);
                                    _retryDelay += 10;
                                    _retryCnt++;
                                    phashMismatch = true;
                                    StartCoroutine(showMessageDialog<T>(LM.Text("LABEL_PROXY_ERROR_TITLE"), LM.Text("LABEL_PROXY_ERROR") + "\r\n" + apiCall.apiPath.entry.item.suffix, _retryDelay, null, apiCall));
                                }
                            }
                        }
                    }

                    if (!phashMismatch)
                    {
                        // Queued image downloads finish before the callback fires. Monster bundles
                        // named in deltaMonsterList are first queued with ABLoader, unless
                        // skipMonsterInDownload is set or the bundle JSON is not loaded.
                        StartCoroutine(ExtraDownloadCoroutine(delegate
                        {
                            if (result.deltaMonsterList != null && result.deltaMonsterList.Count > 0 && ABLoader.GetInstance().abJsonData != null)
                            {
                                int[] deltaMonsterList = new int[result.deltaMonsterList.Count];
                                result.deltaMonsterList.CopyTo(deltaMonsterList);
                                for (int i = 0; i < deltaMonsterList.Length; ++i)
                                {
                                    if (!GameUtils.skipMonsterInDownload)
                                    {
                                        ABLoader.GetInstance().AddDownload(AssetsBundleType.Monsters, deltaMonsterList[i].ToString());
                                    }
                                }

                                Watchdog.Log("<color=#ffff00ff>v(" + apiCall.apiPath.link.Substring(dispOffset) + ")------- End DownloadExtraAB: " + Watchdog.ReadTimer("APITimer", true).ToString() + "ms -------</color>");
                            }
                            // callback is non-null here because ResultReceive calls commonFunction
                            // only when it is set.
                            apiCall.callback.Invoke((T)result);
                            Watchdog.Log("<color=#ffff00ff>v(" + apiCall.apiPath.link.Substring(dispOffset) + ")------- End CallbackTrigger: " + Watchdog.ReadTimer("APITimer", true).ToString() + "ms -------</color>");
                        }
                                   )
                        );
                    }
                    break;
                case ErrorCode.CHAT_ERROR:
                case ErrorCode.ERROR:
                    // A failCallback that returns true takes over the error and nothing else
                    // happens. Otherwise a retry dialog shows the server message, or the entry
                    // suffix and subcode when there is no message or the mode is
                    // FORCE_SLIENT_NORETRY.
                    if (apiCall.failCallback != null && apiCall.failCallback(retData))
                    {
                        //  failCallback has consumed this error, no other process will be triggered
                    }
                    else
                    {
                        if (_retryCnt == 0)
                        {
                            _retryDelay = retData.errorDetail.wait;
                        }
                        else
                        {
                            _retryDelay += 10;
                        }
                        _retryCnt++;
                        if (retData.errorDetail.displayMessage.Length > 0 && apiCall.mode != Mode.FORCE_SLIENT_NORETRY)
                        {
							StartCoroutine(showMessageDialog<T>(LM.Text("LABEL_RETRY_TITLE"), retData.errorDetail.displayMessage, _retryDelay, null, apiCall));
                        }
                        else
                        {
							StartCoroutine(showMessageDialog<T>(LM.Text("LABEL_API_ERROR_TITLE"), apiCall.apiPath.entry.item.suffix + ", " + retData.errorDetail.subcode.ToString(), _retryDelay, null, apiCall));
                        }
                    }
                    break;
                // Works like ERROR but consults no failCallback. It allows a custom button label
                // and uses the two-delegate dialog when the server sends a URL.
                case ErrorCode.RETRY:
                    if (_retryCnt == 0)
                    {
                        _retryDelay = retData.errorDetail.wait;
                    }
                    else
                    {
                        _retryDelay += 10;
                    }
                    _retryCnt++;
                    string button = null;
                    if (retData.errorDetail.buttonLabel != null && retData.errorDetail.buttonLabel.Length > 0)
                    {
                        button = retData.errorDetail.buttonLabel;
                    }
                    if (retData.errorDetail.displayMessage.Length > 0 && apiCall.mode != Mode.FORCE_SLIENT_NORETRY)
                    {
                        if (retData.errorDetail.url != null && retData.errorDetail.url.Length > 0)
                        {
                            StartCoroutine(showMessageDialog2<T>(LM.Text("LABEL_RETRY_TITLE"), retData.errorDetail.displayMessage, _retryDelay, button, apiCall, retData.errorDetail.url, false, APIErrorDialogFollowUpMode.RETRY, true));
                        }
                        else
                        {
                            StartCoroutine(showMessageDialog<T>(LM.Text("LABEL_RETRY_TITLE"), retData.errorDetail.displayMessage, _retryDelay, button, apiCall, null, false, APIErrorDialogFollowUpMode.RETRY, true));
                        }
                    }
                    else
                    {
                        StartCoroutine(showMessageDialog<T>(LM.Text("LABEL_API_RETRY_TITLE"), apiCall.apiPath.entry.item.suffix + ", " + retData.errorDetail.subcode.ToString() + "\r\n\r\n" + retData.errorDetail.errorMessage, _retryDelay, button, apiCall));
                    }
                    break;
                // Maintenance uses the server wait directly rather than the accumulated retry
                // delay, and retries the call when dismissed.
                case ErrorCode.MAINTANCE:
                    string button2 = null;
                    if (retData.errorDetail.buttonLabel != null && retData.errorDetail.buttonLabel.Length > 0)
                    {
                        button2 = retData.errorDetail.buttonLabel;
                    }
                    if (retData.errorDetail.url != null && retData.errorDetail.url.Length > 0)
                    {
						StartCoroutine(showMessageDialog2<T>(LM.Text("LABEL_MAINTANCE_TITLE"), retData.errorDetail.displayMessage, retData.errorDetail.wait, button2, apiCall, retData.errorDetail.url, false, APIErrorDialogFollowUpMode.RETRY, true));
                    }
                    else
                    {
                        StartCoroutine(showMessageDialog<T>(LM.Text("LABEL_MAINTANCE_TITLE"), retData.errorDetail.displayMessage, retData.errorDetail.wait, button2, apiCall, null, false, APIErrorDialogFollowUpMode.RETRY, true));
                    }
                    break;
                // Dismissing the dialog leads to reLoginProcess instead of a retry.
                case ErrorCode.DAILYUPDATE:
                    if (retData.errorDetail.displayMessage.Length > 0)
                    {
                    	StartCoroutine(showMessageDialog<T>(LM.Text("LABEL_RELOGIN_TITLE"), retData.errorDetail.displayMessage, retData.errorDetail.wait, LM.Text("LABEL_RELOGIN_BUTTON"), apiCall, null, false, APIErrorDialogFollowUpMode.RELOGIN, false));
                    }
                    else
                    {
                        StartCoroutine(showMessageDialog<T>(LM.Text("LABEL_RELOGIN_TITLE"), LM.Text("LABEL_RELOGIN"), retData.errorDetail.wait, LM.Text("LABEL_RELOGIN_BUTTON"), apiCall, null, false, APIErrorDialogFollowUpMode.RELOGIN));
                    }
                    break;
                // With the DEADLOOP follow-up, dismissing opens retData.url and neither retries
                // nor closes anything else.
                case ErrorCode.APP_UPDATE:
                    if (retData.errorDetail.displayMessage.Length > 0)
                    {
                        StartCoroutine(showMessageDialog<T>(LM.Text("LABEL_APP_UPDATE_TITLE"), retData.errorDetail.displayMessage, retData.errorDetail.wait, LM.Text("LABEL_APP_UPDATE_BUTTON"), apiCall, retData.url, false, APIErrorDialogFollowUpMode.DEADLOOP, true));
                    }
                    else
                    {
                        StartCoroutine(showMessageDialog<T>(LM.Text("LABEL_APP_UPDATE_TITLE"), LM.Text("LABEL_APP_ANDROID_UPDATE"), retData.errorDetail.wait, LM.Text("LABEL_APP_UPDATE_BUTTON"), apiCall, retData.url, false, APIErrorDialogFollowUpMode.DEADLOOP, true));
                    }
                    break;
                // The ban, DELETEPP and QUITAPP dialogs pass no APICall and quit the app when
                // dismissed; DELETEPP also wipes prefs and Restore data first.
                case ErrorCode.BANNED:
                    if (retData.errorDetail.displayMessage.Length > 0)
                    {
                        StartCoroutine(showMessageDialog<T>(LM.Text("LABEL_BANNED_TITLE"), retData.errorDetail.displayMessage, retData.errorDetail.wait, LM.Text("LABEL_BANNED_BUTTON"), null, null, false, APIErrorDialogFollowUpMode.QUIT));
                    }
                    else
                    {
                        StartCoroutine(showMessageDialog<T>(LM.Text("LABEL_BANNED_TITLE"), LM.Text("LABEL_BANNED"), retData.errorDetail.wait, LM.Text("LABEL_BANNED_BUTTON"), null, null, false, APIErrorDialogFollowUpMode.QUIT));
                    }
                    break;
                case ErrorCode.DELETEPP:
                    if (retData.errorDetail.displayMessage.Length > 0)
                    {
                        StartCoroutine(showMessageDialog<T>(LM.Text("LABEL_DELETEPP_TITLE"), retData.errorDetail.displayMessage, retData.errorDetail.wait, LM.Text("LABEL_DELETEPP_BUTTON"), null, null, true, APIErrorDialogFollowUpMode.QUIT));
                    }
                    else
                    {
                        StartCoroutine(showMessageDialog<T>(LM.Text("LABEL_DELETEPP_TITLE"), LM.Text("LABEL_DELETEPP"), retData.errorDetail.wait, LM.Text("LABEL_DELETEPP_BUTTON"), null, null, true, APIErrorDialogFollowUpMode.QUIT));
                    }
                    break;
                // A notice just closes: the call is not retried and its callback never runs.
                case ErrorCode.NOTICE:
                    StartCoroutine(showMessageDialog<T>(LM.Text("LABEL_NOTIFICATION_TITLE"), retData.errorDetail.displayMessage, retData.errorDetail.wait, LM.Text("LABEL_OK"), null, null, false, APIErrorDialogFollowUpMode.CLOSE));
                    break;
                case ErrorCode.QUITAPP:
                    if (retData.errorDetail.displayMessage.Length > 0)
                    {
                        StartCoroutine(showMessageDialog<T>(LM.Text("LABEL_QUITAPP_TITLE"), retData.errorDetail.displayMessage, retData.errorDetail.wait, LM.Text("LABEL_QUITAPP_BUTTON"), null, null, false, APIErrorDialogFollowUpMode.QUIT));
                    }
                    else
                    {
                        StartCoroutine(showMessageDialog<T>(LM.Text("LABEL_QUITAPP_TITLE"), LM.Text("LABEL_QUITAPP"), retData.errorDetail.wait, LM.Text("LABEL_QUITAPP_BUTTON"), null, null, false, APIErrorDialogFollowUpMode.QUIT));
                    }
                    break;
                // ERROR_NORETRY closes rather than retries, so the request ends without a
                // callback.
                case ErrorCode.ERROR_NORETRY:
                    if (retData.errorDetail.displayMessage.Length > 0 && apiCall.mode != Mode.FORCE_SLIENT_NORETRY)
                    {
						StartCoroutine(showMessageDialog<T>(LM.Text("LABEL_API_ERROR_TITLE"), retData.errorDetail.displayMessage, _retryDelay, LM.Text("LABEL_OK"), apiCall, null, false, APIErrorDialogFollowUpMode.CLOSE));

                    }
                    else
                    {
						StartCoroutine(showMessageDialog<T>(LM.Text("LABEL_API_ERROR_TITLE"), apiCall.apiPath.entry.item.suffix + ", " + retData.errorDetail.subcode.ToString(), _retryDelay, LM.Text("LABEL_OK"), apiCall, null, false, APIErrorDialogFollowUpMode.CLOSE));
                    }
                    
                    break;
                // Unknown codes show the numeric code and retry the call.
                default:
                    StartCoroutine(showMessageDialog<T>(LM.Text("LABEL_API_UNKNON_ERROR_TITLE"), LM.Text("LABEL_API_UNKNON_ERROR") + "\r\n" + apiCall.apiPath.entry.item.suffix + "\r\n\r\n(" + retData.errorCode.ToString() + ")", _retryDelay, null, apiCall));
                    break;
            }
        }
        catch (Exception e)
        {
            LogManager.Log(LogChannel.Report, "[API] " + e.Message);
            Debug.Log(e);
            
            // The report carries the exception, link, sent data and raw response, and it is
            // skipped in FORCE_SLIENT_NORETRY mode; the retrying dialog is shown in every mode.
            if (apiCall.mode != Mode.FORCE_SLIENT_NORETRY)
            {
                APICallHelper.WatchdogCall(LogManager.GetReportHeader() + "\n" + e.ToString() + "\n\n" + apiCall.apiPath.link + "\n" + apiCall.data + "\n======\n<color=#7eaefeff>(W)------- <a href='" + fullLink2 + "'>Link</a> -------</color>\n======\n" + response, string.Empty, string.Empty, null, true, "APIError");
            }
            StartCoroutine(showMessageDialog<T>(LM.Text("LABEL_API_RETURN_ERROR_TITLE"), LM.Text("LABEL_API_RETURN_ERROR") + "\r\n" + apiCall.apiPath.entry.item.suffix, _retryDelay, null, apiCall));
        }
    }

    /// <summary>
    /// Closes the loading dialog only if this component opened it, then clears the flag so a second
    /// call does nothing.
    /// </summary>
    void CloseLoading()
    {
        if (_loadingDialogAppeared == true)
        {
            DialogManager.GetInstance().CloseDialog();
            _loadingDialogAppeared = false;
        }
    }

    /// <summary>
    /// Polls at each short wait until the menu scene's MenuController exists, then ends the battle
    /// transition and enters the main menu.
    /// </summary>
    private IEnumerator switchMainMenuToBattle()
    {
        while (MenuController.GetInstance() == null)
        {
            yield return CoroutineReturnHelper.shortWait0100;
        }

        GameManager.GetInstance().EndGoToBattleTransition();
        MenuController.GetInstance().EnterMainMenu();
        yield return 1;
    }

    /// <summary>
    /// Clears blockers and overlays from Live2D, inventory, dialogs, shop, battle results and the
    /// world map, then logs in again in NORMAL mode. On success it resets the floor, closes
    /// remaining views, and returns battle states to the menu scene. It enters the main menu unless
    /// the world map is showing and isTimeOutRelogin is false.
    /// </summary>
    public void reLoginProcess(bool isTimeOutRelogin = false)
    {
        UnityEngine.Debug.Log("Re-Login");

        #region Close Live2D
        if (Live2DManager.GetInstance() != null)
        {
			Live2DManager.GetInstance().MenuBlocker(false);

            if (Live2DManager.GetInstance().isShowing)
            {
                Live2DManager.GetInstance().Close();
            }
        }
        #endregion Close Live2D

        #region Close Level Up Animation For Inventory Page
        if (InventoryController.GetInstance() != null)
        {
            if (MenuController.GetInstance() != null
                && MenuController.GetInstance().currentView == MenuContent.Inventory3
                && InventoryController.GetInstance().upgradeAnimation.gameObject.activeSelf)
            {
                InventoryController.GetInstance().upgradeAnimation.MoveOutQuick(true);
            }
            InventoryController.GetInstance().blockerForSellCard.SetActive(false);
        }
        #endregion Close Level Up Animation For Inventory Page

        #region Close Dialog
        if (DialogManager.GetInstance() != null)
        {
            DialogManager.GetInstance().BlockerToggle(false);
        }
        #endregion Close Dialog

        #region Deactive Buy Coin Blocker If Block
        if (ShopController.GetInstance() != null)
        {
            ShopController.GetInstance().block.gameObject.SetActive(false);
        }
        #endregion

        #region Deactive BattleResult If Active
        if (MenuController.GetInstance() != null)
        {
            if (MenuController.GetInstance().battleResultController != null
                && MenuController.GetInstance().battleResultController.isActiveAndEnabled)
            {
                MenuController.GetInstance().battleResultController.ChangeState(BattleResultState.ShowButton);
                MenuController.GetInstance().battleResultController.Quit();
            }

            if (MenuController.GetInstance().currentMCO != null)
            {
                MenuController.GetInstance().ShiftMiddleContent(2);
            }

            if (MenuController.GetInstance().tutorialHolder != null)
            {
                MenuController.GetInstance().tutorialHolder.gameObject.SetActive(false);
            }
        }

        if (WorldMapController.GetInstance() != null)
        {
            WorldMapController.GetInstance().enterBattleBtn.enabled = true;
        }
        #endregion

		Live2DManager.GetInstance().BackAction();

        bool isLoginTime = YPData.userData.isLogin;

        APICallHelper.Login(Mode.NORMAL, (loginData) =>
        {
            YPData.userData.isLogin = true;
            Restore.GetInstance().ClearFloor();
            ResourcesManager.GetInstance().SwitchTextureGroup2(true);

            if (SkillDialogController.GetInstance() != null && SkillDialogController.GetInstance().isSlow)
            {
                SkillDialogController.GetInstance().Move(InOrOut.Out);
            }

            if (CardView.GetInstance() != null && CardView.GetInstance().isShowing)
            {
                CardView.GetInstance().CloseCardView();
            }

            if (DialogManager.GetInstance() != null && DialogManager.GetInstance().isShowing)
            {
                DialogManager.GetInstance().BackAction(false);
            }

            if (Live2DManager.GetInstance() != null && Live2DManager.GetInstance().isShowing)
            {
                Live2DManager.GetInstance().BackAction();
            }

            if (AnnouncementDialog.GetInstance() != null && AnnouncementDialog.GetInstance().isShowing)
            {
                MenuMainController.GetInstance().DialogReset(true);
            }

            if (FilterSortingController.GetInstance() != null && FilterSortingController.GetInstance().isShowing)
            {
                FilterSortingController.GetInstance().MoveAction(0);
            }

            if (MonsterProfileController.GetInstance() != null && MonsterProfileController.GetInstance().isShowing)
            {
                MonsterProfileController.GetInstance().MoveAction(0);
            }

            if (DialogManager.GetInstance() != null)
                DialogManager.GetInstance().CloseDialog(true, true);

            if (MailContentController.GetInstance() != null && MailContentController.GetInstance().gameObject.activeInHierarchy)
            {
                MailContentController.GetInstance().CloseBtnClick();
            }

            // Any battle state is reset to Started and the menu scene is loaded; the coroutine
            // waits for that scene's MenuController before entering the main menu.
            if (YPData.gameState == GameState.Battling || YPData.gameState == GameState.WinBattle || YPData.gameState == GameState.LoseBattle || YPData.gameState == GameState.QuitBattle)
            {
                YPData.gameState = GameState.Started;
                GameManager.LoadScene("MenuScene");
                StartCoroutine(switchMainMenuToBattle());
            }

            if (MenuController.GetInstance() != null)
            {
                if (MenuController.GetInstance().currentMCO == null || MenuController.GetInstance().currentMCO.type != ViewType.WorldMap || isTimeOutRelogin)
                {
                    MenuController.GetInstance().EnterMainMenu();
                    // isDailyFirstLogin is set only when MenuMainController exists.
                    if (MenuMainController.GetInstance() != null) YPData.userData.isDailyFirstLogin = true;
                }
            }
        }, null);
        
    }

    /// <summary>
    /// Handles raw replies that carry the maintenance respond prefix: it parses them as
    /// MainTainData, shows the message with its wait, and retries when dismissed.
    /// </summary>
    private IEnumerator showMaintanceDialog<T>(string response, APICall<T> apiCall) where T : ReturnJSONData.BaseData
    {
        JsonData jsonData = (JsonData)JsonMapper.ToObject(response.ToString());
        var result = ObjectParser.Parse(jsonData) as ReturnJSONData.MainTainData;
		yield return showMessageDialog<T>(null, result.errorMessage, result.wait, null, apiCall, null, false, APIErrorDialogFollowUpMode.RETRY);
    }
    
    /// <summary>
    /// Waits for the dialog queue to empty and replaces any open dialog after a short pause.
    /// Dismissing the new dialog runs, in order, the prefs wipe when needDelPP is set, opening url
    /// when it is set, and the follow-up. DEADLOOP passes true for both flag arguments and has no
    /// follow-up branch of its own; CLOSE does nothing more.
    /// </summary>
    IEnumerator showMessageDialog<T>(string title, string msg, int wait, string buttonText, APICall<T> retryApiCall, string url = null, bool needDelPP = false, APIErrorDialogFollowUpMode followUpMode = APIErrorDialogFollowUpMode.RETRY, bool msgAlignLeft = false) where T : ReturnJSONData.BaseData
    {
        while(DialogManager.GetInstance().HasDialogInQueue())
        {
            yield return 0;
        }

        if (DialogManager.GetInstance().isShowing)
        {
            DialogManager.GetInstance().CloseDialog(true);
            yield return CoroutineReturnHelper.shortWait0100;
        }

        DialogManager.GetInstance().ShowNetworkMaintance(delegate ()
        {
            if (needDelPP)
            {
                MPlayerPrefs.DeleteAllPref();
                Restore.GetInstance().DeleteData();
            }
            if (url != null)
            {
                UnityEngine.Application.OpenURL(url);
            }
            if (followUpMode == APIErrorDialogFollowUpMode.RETRY)
            {
                StartCoroutine(retryDilaog(retryApiCall));
            }
            else if (followUpMode == APIErrorDialogFollowUpMode.QUIT)
            {
                UnityEngine.Application.Quit();
            }
            else if (followUpMode == APIErrorDialogFollowUpMode.CLOSE)
            {
                
            }
            else if (followUpMode == APIErrorDialogFollowUpMode.RELOGIN)
            {
                reLoginProcess();
            }

        }, title, msg, wait, buttonText, (followUpMode == APIErrorDialogFollowUpMode.DEADLOOP), (followUpMode == APIErrorDialogFollowUpMode.DEADLOOP), msgAlignLeft);
    }
    /// <summary>
    /// Same waiting as showMessageDialog, but the follow-up and the prefs-wipe-and-URL steps are
    /// passed to ShowNetworkMaintance2 as two separate delegates, so each runs only when
    /// DialogManager invokes it.
    /// </summary>
    IEnumerator showMessageDialog2<T>(string title, string msg, int wait, string buttonText, APICall<T> retryApiCall, string url = null, bool needDelPP = false, APIErrorDialogFollowUpMode followUpMode = APIErrorDialogFollowUpMode.RETRY, bool msgAlignLeft = false) where T : ReturnJSONData.BaseData
    {
        while(DialogManager.GetInstance().HasDialogInQueue())
        {
            yield return 0;
        }

        if (DialogManager.GetInstance().isShowing)
        {
            DialogManager.GetInstance().CloseDialog(true);
            yield return CoroutineReturnHelper.shortWait0100;
        }

        DialogManager.GetInstance().ShowNetworkMaintance2(delegate ()
        {
            if (followUpMode == APIErrorDialogFollowUpMode.RETRY)
            {
                StartCoroutine(retryDilaog(retryApiCall));
            }
            else if (followUpMode == APIErrorDialogFollowUpMode.QUIT)
            {
                UnityEngine.Application.Quit();
            }
            else if (followUpMode == APIErrorDialogFollowUpMode.CLOSE)
            {

            }
            else if (followUpMode == APIErrorDialogFollowUpMode.RELOGIN)
            {
                reLoginProcess();
            }

        }, delegate ()
        {   
            if (needDelPP)
            {
                MPlayerPrefs.DeleteAllPref();
                Restore.GetInstance().DeleteData();
            }
            if (url != null)
            {
                UnityEngine.Application.OpenURL(url);
            }
        }, 
        title, msg, wait, buttonText, null, (followUpMode == APIErrorDialogFollowUpMode.DEADLOOP), false, true, false, true, msgAlignLeft);
    }

    /// <summary>
    /// Shows the loading dialog with its mask kept, waits for it to fade in, then resends the same
    /// APICall with the retry flag true. The static retry counters keep their values.
    /// </summary>
    IEnumerator retryDilaog<T>(APICall<T> retryApiCall) where T : ReturnJSONData.BaseData
    {
        _loadingDialogAppeared = true;
        DialogManager.GetInstance().KeepDialogMask(true);
        DialogManager.GetInstance().ShowLoadingDialog();
        yield return CoroutineReturnHelper.shortWaitLDFI;

        StartCoroutine(GetInstance().ProcessRequest<T>(retryApiCall, true));
    }

    /// <summary>
    /// Waits about 15 seconds for the request, counting Time.deltaTime each loop pass. NORMAL calls
    /// show the loading dialog at once unless one is already showing. Otherwise, once half a second
    /// has passed with no dialog, it appears for any mode except CHAT and the two FORCE modes. A
    /// finished request goes to ResultReceive; a timeout disposes it and shows a retry dialog with
    /// a 10-second wait.
    /// </summary>
    IEnumerator APITimeOut<T>(WWW www, APICall<T> apiCall) where T : ReturnJSONData.BaseData
    {
        float timeoutCounter = 15f;
        bool wwwDone = false;

        if (apiCall.mode == Mode.NORMAL && !DialogManager.GetInstance().IsShowingDialog(DialogTypeDetail.LoadingDialog))
        {
            _loadingDialogAppeared = true;
            DialogManager.GetInstance().ShowLoadingDialog();
            yield return CoroutineReturnHelper.shortWaitLDFI;
        }

        while (timeoutCounter > 0f)
        {
            yield return 0;
            if (www.isDone)
            {
                wwwDone = true;
                break;
            }

            if (!_loadingDialogAppeared && (timeoutCounter < 14.5f && apiCall.mode != Mode.CHAT && apiCall.mode != Mode.FORCE_SLIENT && apiCall.mode != Mode.FORCE_SLIENT_NORETRY))
            {
                _loadingDialogAppeared = true;
                DialogManager.GetInstance().ShowLoadingDialog();
                yield return CoroutineReturnHelper.shortWaitLDFI;
            }
            // Only the frame's deltaTime is subtracted, so time spent waiting for the loading
            // dialog to fade in is not counted.
            timeoutCounter -= Time.deltaTime;
        }

        Watchdog.Log("<color=#ffff00ff>=------- End WWWDone : " + www.url.Substring(dispOffset) + " : " + Watchdog.ReadTimer("APITimer", true).ToString() + "ms (just reply from server) -------</color>");
        if (wwwDone)
        {
            ResultReceive<T>(www, apiCall);
        }
        else
        {
            if (www != null)
            {
                www.Dispose();
                www = null;
            }

            StartCoroutine(showMessageDialog<T>(LM.Text("LABEL_CONNECTION_TIMEOUT_TITLE"), LM.Text("LABEL_CONNECTION_TIMEOUT") + "\r\n" + apiCall.apiPath.entry.item.suffix, 10, null, apiCall));
        }
    }

    /// <summary>
    /// Routes a finished request. Null means a timeout. A transport error goes to failCallback or
    /// to a reported system-error dialog. A good reply is checked for the raw respond prefixes
    /// before it is decrypted and passed to commonFunction. The request is disposed at the end if
    /// it is still held.
    /// </summary>
    void ResultReceive<T>(WWW www, APICall<T> apiCall) where T : ReturnJSONData.BaseData
    {
        if (www == null)
        {
            LogManager.Log(LogChannel.Report, "[API] API Error: TimeOut");

            CloseLoading();
            StartCoroutine(showMessageDialog<T>(LM.Text("LABEL_SYSTEM_TIMEOUT_TITLE"), LM.Text("LABEL_SYSTEM_TIMEOUT") + "\r\n" + apiCall.apiPath.entry.item.suffix, _retryDelay, null, apiCall));
        }
        else if (www.error != null)
        {
			LogManager.Log (LogChannel.Report, "[API] API Error: " + www.error);
            
            CloseLoading();
            _isRunning = false;
            // failCallback receives null because no parsed data exists. Returning true suppresses
            // the report and the dialog, though the loading dialog is already closed.
            if ((apiCall.failCallback != null && !apiCall.failCallback(null)) || apiCall.failCallback == null)
            {
                string plainText = string.Empty;
                if (www.text != null)
                {
                    plainText = www.text;
                }
                try
                {
                    // Decryption is tried only to make the report readable; on failure the raw
                    // text is kept with a Plain Text label.
                    if (www.bytes != null)
                    {
                        plainText = RSA.Decrypt(www.bytes);
                    }
                }
                catch (Exception)
                {
                    plainText = "Plain Text: " + plainText;
                }

				string err = string.Empty;
				if (www.error != null) {
	                err = www.error;
				}
            	APICallHelper.WatchdogCall(LogManager.GetReportHeader() + "\n" + www.error + "\n" + apiCall.apiPath.link + "\n" + apiCall.data + "\n======\n<color=#7eaefeff>(W)------- <a href='" + fullLink2 + "'>Link</a> -------</color>\n======\n" + plainText, string.Empty, string.Empty, null, true, "APIError");

				if (www != null)
				{
					www.Dispose();
					www = null;
				}

				StartCoroutine(showMessageDialog<T>(LM.Text("LABEL_SYSTEM_ERROR_TITLE"), LM.Text("LABEL_SYSTEM_ERROR") + "\r\n" + apiCall.apiPath.entry.item.suffix  + "\r\n" + err, _retryDelay, null, apiCall));

            }
        }
        else
        {
            _isRunning = false;
            string response = string.Empty;
            if (www.text != null)
            {
                response = www.text;
            }

            // Each test compares the first 14 characters of the raw, undecrypted text with a fixed
            // prefix ending in the respond digit, so it matches only that exact layout.
            if (String.Compare("{\n\"respond\":\"2", 0, response, 0, 14) == 0)
            {
                LogManager.Log(LogChannel.Report, "[API] RESPONSE01: ");    
                
                StartCoroutine(showMaintanceDialog<T>(response, apiCall));
            }
            else if (String.Compare("{\n\"respond\":\"3", 0, response, 0, 14) == 0)
            {
                StartCoroutine(showMessageDialog<T>(LM.Text("LABEL_RELOGIN_TITLE"), LM.Text("LABEL_RELOGIN"), 0, LM.Text("LABEL_RELOGIN_BUTTON"), apiCall, null, false, APIErrorDialogFollowUpMode.RELOGIN, false));
            }
            else if (String.Compare("{\n\"respond\":\"5", 0, response, 0, 14) == 0)
            {
				// The update prompt uses DEADLOOP and opens a fixed store URL when dismissed.
				StartCoroutine(showMessageDialog<T>(LM.Text("LABEL_APP_UPDATE_TITLE"), LM.Text("LABEL_APP_ANDROID_UPDATE"), 0, LM.Text("LABEL_APP_UPDATE_BUTTON"), apiCall, "https://play.google.com/store/apps/details?id=com.zentatix.tos.en&hl=en", false, APIErrorDialogFollowUpMode.DEADLOOP));
            }
            else if (String.Compare("{\n\"respond\":\"6", 0, response, 0, 14) == 0)
            {
                StartCoroutine(showMessageDialog<T>(LM.Text("LABEL_BANNED_TITLE"), LM.Text("LABEL_BANNED"), 0, LM.Text("LABEL_BANNED_BUTTON"), null, null, false, APIErrorDialogFollowUpMode.QUIT));
            }
            else if (String.Compare("{\n\"respond\":\"7", 0, response, 0, 14) == 0)
            {
                // Same as the previous ban case but with needDelPP, which wipes prefs and Restore
                // data before quitting.
                StartCoroutine(showMessageDialog<T>(LM.Text("LABEL_BANNED_TITLE"), LM.Text("LABEL_BANNED"), 0, LM.Text("LABEL_BANNED_BUTTON"), null, null, true, APIErrorDialogFollowUpMode.QUIT));
            }
            else if (String.Compare("{\n\"respond\":\"8", 0, response, 0, 14) == 0)
            {
                StartCoroutine(showMessageDialog<T>("Notification", "System Maintance", 0, null, null, null, false, APIErrorDialogFollowUpMode.CLOSE));
            }
            else if (apiCall.callback != null)
            {
                bool decryptFailed = false;
                // With isDecrypt false, the plain text is parsed directly.
                if (apiCall.isDecrypt == false)
                {
                    LogManager.Log(LogChannel.Report, "[API] RESPONSE03: ");    
                    Watchdog.Log("<color=#ffff00ff>v(" + apiCall.apiPath.link.Substring(dispOffset) + ")------- End No Decrypted: " + Watchdog.ReadTimer("APITimer", true).ToString() + "ms -------</color>");
                }
                else
                {
                    string plainText = string.Empty;
                    try
                    {
                        // A null decrypt result keeps the raw text. An exception rejects the reply
                        // and shows a retrying return-error dialog.
                        if (www.bytes != null)
                        {
                            plainText = RSA.Decrypt(www.bytes);
                            if (plainText != null)
                            {
                                response = plainText;
                            }
                        }
                        
                        LogManager.Log(LogChannel.Report, "[API] RESPONSE02: ");    
                        
                        Watchdog.Log("<color=#ffff00ff>v(" + apiCall.apiPath.link.Substring(dispOffset) + ")------- End Decrypted: " + Watchdog.ReadTimer("APITimer", true).ToString() + "ms -------</color>");
                    }
                    catch (Exception error)
                    {
                        LogManager.Log(LogChannel.Report, "[API] " + error.Message);
                        LogManager.Log(LogChannel.Report, "[API] Decryption fail, response rejected");
                        LogManager.Log(response);
                        decryptFailed = true;
                    }
                }
                CloseLoading();
                if (decryptFailed)
                {
                    StartCoroutine(showMessageDialog<T>(LM.Text("LABEL_API_RETURN_ERROR_TITLE"), LM.Text("LABEL_API_RETURN_ERROR") + "\r\n" + apiCall.apiPath.entry.item.suffix, _retryDelay, null, apiCall));
                }
                else
                {
                    commonFunction<T>(response, apiCall);
                }
            }
            else
            {
                CloseLoading();
            }
        }

        if (www != null)
        {
            www.Dispose();
            www = null;
        }
    }

    /// <summary>
    /// Splices shared fields into the serialized body. Every call gets platform and the three
    /// AntiCheat codes. Non-chat calls also get identity, session, version, hash and locale fields,
    /// while chat calls add only uid. For example, {"a":1} becomes {"a":1, followed by the extra
    /// fields and a closing brace, and {} becomes { followed by the fields and a closing brace.
    /// </summary>
    static string ExtraParamInclude(APIPath apiPath, string json, string phash, string lastphash, string now, string pstring)
    {
        string v = string.Format("{0:0.00}", VersionConfig.VERSION);
        Dictionary<string, string> extra = new Dictionary<string, string>();
        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
                extra.Add("platform", "ios");
                break;
            case RuntimePlatform.Android:
                extra.Add("isAPK", "0");
                extra.Add("platform", "android");
                break;
            default:
                extra.Add("platform", "unknown");
                break;
        }
        if (apiPath.entry.item.category != APIConfig.Category.chat)
        {
            if (YPData.userData != null)
            {
                // Register calls omit uid and session; an empty uid is sent as 000000.
                if (apiPath.entry.ToString() != APIEntry.apiRegister.ToString())
                {
                    extra.Add("uid", string.IsNullOrEmpty(YPData.userData.uid) ? "000000" : YPData.userData.uid);
                    if (YPData.userData.session != null)
                    {
                        extra.Add("session", YPData.userData.session);
                    }
                }
                extra.Add("loginType", YPData.userData.loginType);
                extra.Add("clientUniqueKey", GameUtils.GetUniqueClientKey());
                if (YPData.userData.serverUniqueKey.Length > 0)
                {
                    extra.Add("serverUniqueKey", YPData.userData.serverUniqueKey);
                }
            }
            extra.Add("systemInfo", YPData.systemInfo);        
            extra.Add("version", v);
            // versionKey is the MD5 of the version and proxy secret, so it changes only when the
            // version changes.
            string v2 = GameTools.ToMD5(VersionConfig.VERSION + APIConfig.proxySecret);
            extra.Add("versionKey", v2);
            extra.Add("phash", phash);
            extra.Add("lastphash", lastphash);
            extra.Add("ptime", now);
            extra.Add("pstring", pstring);   
            extra.Add("language", YPData.userData.languageInUse);
            extra.Add("default_lang", GameUtils.GetLocale());
            extra.Add("net_reachability", ((int)Application.internetReachability).ToString());
            extra.Add("PC", "false");
        }
        else
        {
            if (YPData.userData != null)
            {
                extra.Add("uid", YPData.userData.uid);
            }
        }
        extra.Add("3mhashs", AntiCheat.GetILCode2(0, now, null));
		extra.Add("ilCodeFirsts",AntiCheat.GetILCode2(1, now, null));
		extra.Add("ilCodeEnds",AntiCheat.GetILCode2(2, now, null));

        // Trim strips braces only from both ends, leaving the inner pairs as a comma-separated
        // list ready to append.
        string addedString = JsonMapper.ToJson(extra).Trim(new char[] { '{', '}' });

        if (json.Trim() == "{}")
        {
            json = "{";
        }
        else
        {
            if (json.EndsWith("}"))
            {
                json = json.Remove(json.Length - 1);
            }
            json += ",";
        }
        json += addedString + "}";
        return json;
    }

    /// <summary>
    /// Pending image fetches, drained by ExtraDownloadCoroutine after the next OK reply.
    /// </summary>
    public List<ExtraDownload> extraDownloads;

    /// <summary>
    /// Null or empty URLs are ignored; reaching the list through GetInstance also creates the
    /// singleton if needed.
    /// </summary>
    public static void AddExtraImageDownload(string url, Action<Texture2D> setTextureCallback)
    {
        if (url == null || url == string.Empty)
        {
            return;
        }

        if (API.GetInstance().extraDownloads == null)
        {
            API.GetInstance().extraDownloads = new List<ExtraDownload>();
        }

        ExtraDownload extraDownload = new ExtraDownload();

        extraDownload.url = url;
        extraDownload.callback = setTextureCallback;

        API.GetInstance().extraDownloads.Add(extraDownload);
    }

    /// <summary>
    /// Fetches each queued image in order, one at a time, and hands each texture to its callback.
    /// It then clears the list and runs callback; with nothing queued, callback runs straight away.
    /// Entries added while it runs are picked up because Count is re-read on each pass.
    /// </summary>
    IEnumerator ExtraDownloadCoroutine(Action callback)
    {
        if (extraDownloads != null && extraDownloads.Count > 0)
        {
            for (int i = 0; i < extraDownloads.Count; i++)
            {
                ExtraDownload extraDownload = extraDownloads[i];
                WWW www = new WWW(extraDownload.url);
                yield return www;
                extraDownload.callback(www.texture);
            }
            extraDownloads.Clear();
        }
        callback();
    }

    /// <summary>
    /// Makes one attempt only, since retry is passed as 0.
    /// </summary>
    public static void DownloadImageAsTexture2D(string path, Action<Texture2D> callback, Action failback = null)
    {
        API.GetInstance().StartCoroutine(API.GetInstance().DownloadImageAsTexture2DCoroutine(path, callback, failback, 0));
    }

    /// <summary>
    /// Waits for any network, then tries up to retry + 1 times, so retry 2 gives three attempts. It
    /// stops at the first attempt with no error and a texture. callback gets the texture on
    /// success; otherwise failback runs if given, and the request is disposed either way.
    /// </summary>
    public IEnumerator DownloadImageAsTexture2DCoroutine(string path, Action<Texture2D> callback, Action failback = null, int retry = 0)
    {
        while (Application.internetReachability == NetworkReachability.NotReachable)
        {
            yield return CoroutineReturnHelper.shortWait0100;
        }

        WWW www = null;
        bool done = false;
        do
        {
            www = new WWW(path);
            yield return www;
            done = www != null && string.IsNullOrEmpty(www.error) && www.texture != null;
            if (done) break;
        }
        while (retry-- > 0);

        if (www != null)
        {
            if (string.IsNullOrEmpty(www.error) && www.texture != null)
            {
                callback(www.texture);
            }
            else if (failback != null)
            {
                failback();
            }
            www.Dispose();
            www = null;
        }
    }

}
