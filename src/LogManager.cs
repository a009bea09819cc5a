/*
 * Keeps a 500-slot ring buffer of Report entries. Each time an error or exception is logged, it
 * writes them newest first, after a cached device and build header, to a ReportLog file in
 * persistentDataPath. Entries arrive through the static Log overloads and, while the component is
 * enabled, from Unity's logMessageReceived. Only Report has storage, so plain DebugLog messages
 * are dropped and only DebugLog errors and exceptions are kept. Errors are rate-limited per
 * two-second window, which Update resets. Once an error has been saved, a full buffer takes no new
 * entries.
 */
using UnityEngine;
using System.IO;
using System.Text;

/// <summary>
/// One log entry. The constructor stamps it with the AppLaunch watchdog timer at the moment the
/// entry is created.
/// </summary>
public class LogMessage
{
	/// <summary>
	/// Each line holds the channel letter, the type name, the elapsed time, an optional color, and
	/// the message, with the stack trace on its own line. The color forms wrap the message and
	/// trace in a rich-text color tag.
	/// </summary>
	private const string MESSAGE_FORMAT_WITH_STACKTRACE = "[{0}] [{1}] [{2:#,###0}ms] {3}\r\n{4}\r\n";
	private const string MESSAGE_FORMAT_WITHOUT_STACKTRACE = "[{0}] [{1}] [{2:#,###0}ms] {3}\r\n";
	private const string COLOR_MESSAGE_FORMAT_WITH_STACKTRACE = "[{0}] [{1}] [{2:#,###0}ms] <color={3}>{4}\r\n{5}</color>\r\n";
	private const string COLOR_MESSAGE_FORMAT_WITHOUT_STACKTRACE = "[{0}] [{1}] [{2:#,###0}ms] <color={3}>{4}</color>\r\n";

	public LogChannel channel;
	public LogType type = LogType.Log;
	public string message = string.Empty;
	public string stackTrace;
	public double timeSinceAppLaunch;

	public LogMessage()
	{
		message = string.Empty;
		stackTrace = null;
		type = LogType.Log;
		timeSinceAppLaunch = Watchdog.ReadTimer("AppLaunch");
	}

	/// <summary>
	/// Warnings are yellow, errors and exceptions light red, and everything else white; this is
	/// read only when withColor is set.
	/// </summary>
	private string colorText
	{
		get
		{
			switch(type)
			{
			case LogType.Warning:
				return "yellow";
			case LogType.Error:
			case LogType.Exception:
				return "#ff6666ff";
			default:
				return "white";
			}
		}
	}

	/// <summary>
	/// Appends the same text ToMessage returns to sb and returns sb. A null or empty stack trace
	/// selects the shorter format.
	/// </summary>
	public StringBuilder ToStringBuilder(StringBuilder sb, bool withColor = false)
	{
		if(!string.IsNullOrEmpty(stackTrace))
		{
			if(withColor)
			{
				sb.AppendFormat(COLOR_MESSAGE_FORMAT_WITH_STACKTRACE, channel.Shorten(), type.ToString(), timeSinceAppLaunch.ToString(), colorText, message.ToString(), stackTrace.ToString());
			}
			else
			{
				sb.AppendFormat(MESSAGE_FORMAT_WITH_STACKTRACE, channel.Shorten(), type.ToString(), timeSinceAppLaunch.ToString(), message.ToString(), stackTrace.ToString());
			}
		}
		else
		{
			if(withColor)
			{
				sb.AppendFormat(COLOR_MESSAGE_FORMAT_WITHOUT_STACKTRACE, channel.Shorten(), type.ToString(), timeSinceAppLaunch.ToString(), colorText, message.ToString());
			}
			else
			{
				sb.AppendFormat(MESSAGE_FORMAT_WITHOUT_STACKTRACE, channel.Shorten(), type.ToString(), timeSinceAppLaunch.ToString(), message.ToString());
			}
		}

		return sb;
	}

	public string ToMessage(bool withColor = false)
	{
		if(!string.IsNullOrEmpty(stackTrace))
		{
			if(withColor)
			{
				return string.Format(COLOR_MESSAGE_FORMAT_WITH_STACKTRACE, channel.Shorten(), type.ToString(), timeSinceAppLaunch.ToString(), colorText, message.ToString(), stackTrace.ToString());	
			}
			else
			{
				return string.Format(MESSAGE_FORMAT_WITH_STACKTRACE, channel.Shorten(), type.ToString(), timeSinceAppLaunch.ToString(), message.ToString(), stackTrace.ToString());
			}
		}
		else
		{
			if(withColor)
			{
				return string.Format(COLOR_MESSAGE_FORMAT_WITHOUT_STACKTRACE, channel.Shorten(), type.ToString(), timeSinceAppLaunch.ToString(), colorText, message.ToString());
			}
			else
			{
				return string.Format(MESSAGE_FORMAT_WITHOUT_STACKTRACE, channel.Shorten(), type.ToString(), timeSinceAppLaunch.ToString(), message.ToString());
			}
		}
	}

	public override string ToString()
	{
		return ToMessage(false);
	}
}

public class LogManager : BaseSingleton<LogManager>
{
	/// <summary>
	/// PlayerPrefs key that is set to 1 the first time a saved report contains an error.
	/// </summary>
	public const string REPORT_LOG_HAVE_ERROR_KEY = "LogManger_HaveError";

	public const int FLUSH_RATE = 10;

	/// <summary>
	/// Upper bound on the report text length, header included.
	/// </summary>
	public const int REPORT_MAX_LENGTH = 1048400;

	private const int MAX_MESSAGE_COUNT = 500;

	/// <summary>
	/// The report log file path. Log will save in path.
	/// </summary>
	public static string REPORT_LOG_FILE_PATH
	{
		// Combines persistentDataPath with ReportLog once and caches the result.
		get
		{
			if(_REPORT_LOG_FILE_PATH != null)
				return _REPORT_LOG_FILE_PATH;
			_REPORT_LOG_FILE_PATH = Path.Combine(UnityEngine.Application.persistentDataPath, "ReportLog");
			return _REPORT_LOG_FILE_PATH;
		}
	}
	private static string _REPORT_LOG_FILE_PATH = null;

	/// <summary>
	/// Writes the message into the slot after the tail, wrapping at the end (tail 499 becomes 0);
	/// count grows to at most the array length. The tail starts at -2, so any channel other than
	/// Report, which has no buffer, is rejected. Once 500 entries are held and an error has been
	/// saved, new entries are ignored and the buffer stays as it was.
	/// </summary>
	private static void AddLogMessage(LogChannel channel, LogMessage message)
	{
		int tail = -2;
		int count = -1;
		LogMessage[] array = null;

		switch(channel)
		{
		case LogChannel.Report:
			array = _reportLogMessageArray;
			tail = _reportLogMessageTail;
			count = _reportLogMessageCount;
			break;
		}

		if(array == null)
			return;
		if(tail < -1)
			return;
		if(count >= MAX_MESSAGE_COUNT && _haveError)
			return;

		tail++;
		if(tail >= array.Length)
		{
			tail -= array.Length;
		}
		array[tail] = message;
		count ++;
		if(count > array.Length)
		{
			count = array.Length;
		}

		switch(channel)
		{
		case LogChannel.Report:
			_reportLogMessageTail = tail;
			_reportLogMessageCount = count;
			break;
		}
	}

	/// <summary>
	/// Maps a logical index (0 = oldest) to a slot and returns that entry. It returns null for a
	/// negative index, a channel without a buffer, or an index past the array.
	/// </summary>
	private static LogMessage GetLogMessage(LogChannel channel, int index)
	{
		index = _GetLogMessageIndex(channel, index);
		if(index < 0)
			return null;

		LogMessage[] array = null;
		switch(channel)
		{
		case LogChannel.Report:
			array = _reportLogMessageArray;
			break;
		}
		
		if(array == null)
			return null;
		
		if(index >= array.Length)
			return null;
		
		return array[index];
	}

	private static void SetLogMessage(LogChannel channel, int index, LogMessage message)
	{
		index = _GetLogMessageIndex(channel, index);
		if(index < 0)
			return;
		
		LogMessage[] array = null;
		switch(channel)
		{
		case LogChannel.Report:
			array = _reportLogMessageArray;
			break;
		}
		
		if(array == null)
			return;
		
		if(index >= array.Length)
			return;
		
		array[index] = message;
	}

	/// <summary>
	/// Until the buffer is full, entries sit in slots 0..count-1, so the logical index is the slot.
	/// Once full, the oldest entry is in the slot after the tail. With tail 9, index 0 maps to slot
	/// 10, and index 499 maps to 9 + 1 + 499 - 500 = 9, the newest entry.
	/// </summary>
	private static int _GetLogMessageIndex(LogChannel channel, int conceptIndex)
	{
		int maxCount = 0;
		int currentCount = 0;
		int tail = 0;

		switch(channel)
		{
		case LogChannel.Report:
			tail = _reportLogMessageTail + 1;
			currentCount = _reportLogMessageCount;
			maxCount = MAX_MESSAGE_COUNT;
			break;
		}

		if(currentCount < maxCount)
			return conceptIndex;

		tail += conceptIndex;
		if(tail >= maxCount)
			tail -= maxCount;
		return tail;
	}

	private static int GetLogMessageCount(LogChannel channel)
	{
		switch(channel)
		{
		case LogChannel.Report:
			return _reportLogMessageCount;
		}
		return 0;
	}

	private static LogMessage[] _reportLogMessageArray = new LogMessage[MAX_MESSAGE_COUNT];
	private static int _reportLogMessageTail = -1;
	private static int _reportLogMessageCount = 0;

	/// <summary>
	/// Header text built once by GetReportHeader; _reportHeaderLength holds its length after the
	/// first build.
	/// </summary>
	private static StringBuilder _reportHeaderSB = null;
	private static int _reportHeaderLength = 0;

	private static int _headerLength
	{
		get
		{
			return REPORT_MAX_LENGTH - _reportHeaderLength;
		}
	}

	/// <summary>
	/// Set after the first saved report that contains an error; from then on, a full buffer takes
	/// no new entries.
	/// </summary>
	private static bool _haveError = false;
	
	public static void Log(string message)
	{
		Log(LogChannel.Report, message);
	}

	public static void Log(LogType type, string message)
	{
		Log(LogChannel.Report, type, message);
	}

	public static void Log(LogChannel channel, string message)
	{
		Log(channel, LogType.Log, message);
	}

	public static void Log(LogChannel channel, LogType type, string message)
	{
		Log(channel, type, message, null);
	}

	public static void Log(LogChannel channel, LogType type, string message, string stackTrace)
	{
		// While a BattleController exists, Report entries other than errors and exceptions are
		// dropped.
		if (BattleController.GetInstance() != null && channel == LogChannel.Report && type != LogType.Error && type != LogType.Exception)
			return;
		
		// Errors and exceptions count against the per-window limit. The check reads the counter
		// before incrementing it, so counts 0 through 60 pass and 61 errors fit in one two-second
		// window.
		if (type == LogType.Error || type == LogType.Exception)
		{
			if (!CanLogError())
				return;
			
			BaseSingleton<LogManager>.GetInstance()._currentCheckLimitCount++;
		}
		
		LogMessage logMessage = new LogMessage();
		logMessage.channel = channel;
		logMessage.type = type;
		logMessage.message = message;
		logMessage.stackTrace = stackTrace;
      
        // Messages containing [EGL], in any letter case, are dropped when the GPU name contains
        // POWERVR.
        if (isLimitedDevicesAndMessage(logMessage))
            return;
		
		// DebugLog has no buffer, so the DebugLog add stores nothing. Only errors and exceptions,
		// copied into Report, are kept.
		if (channel == LogChannel.DebugLog)
		{
			if (type == LogType.Error || type == LogType.Exception)
				AddLogMessage(LogChannel.Report, logMessage);
			
			if (type != LogType.Error && type != LogType.Exception)
				logMessage.stackTrace = string.Empty;
			
			AddLogMessage(LogChannel.DebugLog, logMessage);
		}
		else
		{
			AddLogMessage(LogChannel.Report, logMessage);
		}
		// Each error or exception rewrites the whole report file.
		if (type == LogType.Error || type == LogType.Exception)
			SaveReportLog();
	}
	
	/// <summary>
	/// First ensures the header is built, so _reportHeaderLength is known. Then it joins entries
	/// newest first until the running length would pass maxChar minus the header length. The header
	/// itself is not included, and a maxChar of 0 or less means no limit. WatchDog reads the Report
	/// buffer, while DebugLog yields an empty string. For example, maxChar 1048400 with a
	/// 1400-character header leaves 1047000 characters for entries.
	/// </summary>
	public static string FlushToString(LogChannel channel, int maxChar = REPORT_MAX_LENGTH, bool withColor = false)
	{
		GetReportHeader();
		LogChannel tempChannel = LogChannel.DebugLog;
        int count = 0;
		switch(channel)
		{
		case LogChannel.WatchDog:
		case LogChannel.Report:
			tempChannel = LogChannel.Report;
			break;
		}

        count = GetLogMessageCount(tempChannel);

		string result = string.Empty;

		string message;
		int cur = 0;
		for (int i = count - 1; i >= 0; i--)
		{
			message = GetLogMessage(tempChannel, i).ToMessage(withColor);
			cur += message.Length;

			if(maxChar > 0 && cur > maxChar - _reportHeaderLength)
				break;
			
			result += message;
		}

		return result;
	}
	
	public static void SaveFullLog()
	{
	}

	/// <summary>
	/// Builds the header plus entries newest first, stopping before the first entry that would push
	/// the text past REPORT_MAX_LENGTH, then overwrites the file.
	/// </summary>
	public static void SaveReportLog()
	{
		bool haveError = false;
		string message = null;
		int count = GetLogMessageCount(LogChannel.Report);
		StringBuilder result = new StringBuilder();
		result.Append(GetReportHeader());

        for (int i = count - 1; i >= 0; i--)
        {
        	message = GetLogMessage(LogChannel.Report, i).ToMessage();
			if(result.Length + message.Length > REPORT_MAX_LENGTH)
				break;

        	result.Append(message);
			haveError = haveError || GetLogMessage(LogChannel.Report, i).type == LogType.Exception || GetLogMessage(LogChannel.Report, i).type == LogType.Error;
        }
		System.IO.File.WriteAllText(REPORT_LOG_FILE_PATH, result.ToString());
		
		// The first save that includes a written error stores the flag in PlayerPrefs and sets
		// _haveError, which freezes a full buffer. The Debug.Log call goes to the empty Debug
		// class and prints nothing.
		if(haveError && !_haveError)
		{
			Debug.Log("<color=#ffff00ff>PlayerPrefs.SetInt(REPORT_LOG_HAVE_ERROR_KEY, 1)</color>");
			PlayerPrefs.SetInt(REPORT_LOG_HAVE_ERROR_KEY, 1);
			PlayerPrefs.Save();
			_haveError = true;
		}
	}

	/// <summary>
	/// Any read failure, such as a missing file, yields an empty string.
	/// </summary>
	public static string LoadSavedReportLog()
	{
		string message;
		try
		{
			message = System.IO.File.ReadAllText(REPORT_LOG_FILE_PATH);
		}
		catch
		{
			return string.Empty;
		}
		return message;
	}

    /// <summary>
    /// Parses digits 0-9 (':' is the character after '9'), skips every other character, and treats
    /// '.' as the start of the fraction. For example, '12.5' gives 12 + 5/10 = 12.5, '-3' gives 3,
    /// and an empty string gives 0. Each fraction digit is divided by 10 in float steps.
    /// </summary>
    public static float FloatParseFast(string value)
    {
       	float result = 0;
		int fraction = -1;
		int length = value.Length;
		for (int i = 0; i < length; ++i) {
			char c = value[i];
			// A later '.' resets the fraction position, so '1.2.3' gives 1 + 0.2 + 0.3 = 1.5.
			if (c == '.') {
				fraction = 0;
			}

			if (fraction < 0) {
				if ('0' <= c && c < ':') {
					result = result*10 + (float) (c - '0');
				}
			} else {
				if ('0' <= c && c < ':') {
					++fraction;
					float d = (float) (c - '0');
					for (int j = 0; j < fraction; ++j)
						d /= 10f;
					result += d;
				}
			}
		}
		return result;
    }
	
	/// <summary>
	/// Built once and cached, so uid and Watchdog Send Time keep their values from the first call.
	/// Each SystemInfo line has its own try block, so a property that throws loses only its own
	/// line.
	/// </summary>
	public static string GetReportHeader()
	{
		if(_reportHeaderSB != null)
			return _reportHeaderSB.ToString();
		
		StringBuilder sb = new StringBuilder();
		_reportHeaderSB = sb;
		
		sb.AppendLine("===========================Report===========================");
		
		sb.AppendFormat("App Name: {0}\n", Application.productName);
		sb.AppendFormat("Namespace: {0}\n", VersionConfig.NAME_SPACE);
		sb.AppendFormat("Version: {0}\n", VersionConfig.VERSION);
        sb.AppendFormat("Revision: {0}\n", VersionConfig.REVISION);
        sb.AppendFormat("BuildTime: {0}\n", VersionConfig.BUILD_TIME);	
		sb.AppendFormat("Server Domain: {0}\n", VersionConfig.SERVER_DOMAIN);
		sb.AppendFormat("Facebook App Id: {0}\n", Facebook.Unity.FB.AppId);
		sb.AppendFormat("Facebook SDK Version: {0}\n", Facebook.Unity.FacebookSdkVersion.Build);
		string uid = string.Empty;
		if (YPData.userData != null && YPData.userData.uid != null)
			uid = YPData.userData.uid;
		sb.AppendFormat("uid: {0}\n", uid);
		
		try { sb.AppendFormat("Devices Model: {0}\n", SystemInfo.deviceModel.ToString()); } catch(System.Exception){}
		try { sb.AppendFormat("Devices Name: {0}\n", SystemInfo.deviceName.ToString()); } catch(System.Exception){}
		try { sb.AppendFormat("Devices Unique Identifier: {0}\n", SystemInfo.deviceUniqueIdentifier.ToString()); } catch(System.Exception){}
		try { sb.AppendFormat("Graphics Device ID: {0}\n", SystemInfo.graphicsDeviceID.ToString()); } catch(System.Exception){}
		try { sb.AppendFormat("Graphics Device Name: {0}\n", SystemInfo.graphicsDeviceName.ToString()); } catch(System.Exception){}
		try { sb.AppendFormat("Graphics Device Type: {0}\n", SystemInfo.graphicsDeviceType.ToString()); } catch(System.Exception){}
		try { sb.AppendFormat("Graphics Device Version: {0}\n", SystemInfo.graphicsDeviceVersion.ToString()); } catch(System.Exception){}
		try { sb.AppendFormat("Graphics Memory Size: {0}\n", SystemInfo.graphicsMemorySize.ToString()); } catch(System.Exception){}
		try { sb.AppendFormat("Operating System: {0}\n", SystemInfo.operatingSystem.ToString()); } catch(System.Exception){}
		try { sb.AppendFormat("Processor Count: {0}\n", SystemInfo.processorCount.ToString()); } catch(System.Exception){}
		try { sb.AppendFormat("Processot Type: {0}\n", SystemInfo.processorType.ToString()); } catch(System.Exception){}
		try { sb.AppendFormat("System Memory Size: {0}\n", SystemInfo.systemMemorySize.ToString()); } catch(System.Exception){}
		// Android memory figures come as strings from a native ramlog class and are printed with
		// one decimal as pd/pdp/prss. If any Java call throws, the whole line is left out.
		try {
            AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject ajo = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            var RamLog_c = new AndroidJavaClass("ramlog.RamLogNative");
            float pd = 0, pdp = 0, prss = 0;
            {
                string[] pss_dirty = RamLog_c.CallStatic<string[]>("LogPssDirty");
                if (pss_dirty.Length >= 1)
                    pd = FloatParseFast(pss_dirty[0]);
                if (pss_dirty.Length >= 2)
                    pdp = FloatParseFast(pss_dirty[1]);

                string[] rss = RamLog_c.CallStatic<string[]>("LogRss");
                if (rss.Length >= 1)
                    prss = FloatParseFast(rss[0]);

                sb.AppendFormat("System Memory Usage: {0}\n", string.Format("{0:N1}/{1:N1}/{2:N1}", pd, pdp, prss));
            }
		} catch(System.Exception){}
		try { sb.AppendFormat("Watchdog Send Time: {0}\n", ServerTime.getCurrentTimeStamp(0L).ToString()); } catch(System.Exception){}

		sb.AppendLine("============================================================");
		
		_reportHeaderLength = sb.Length;
		
		return sb.ToString();
	}

    /// <summary>
    /// Sends the file contents from the last save, not the live buffer.
    /// </summary>
    public static void SendSavedLogToServer()
    {
        SendLogToServer(LoadSavedReportLog(), string.Empty, null);
    }
	
	/// <summary>
	/// Sends the header followed by the in-memory Report entries, newest first.
	/// </summary>
	public static void SendLogToServer(string texture, Texture2D screenShot)
	{
		SendLogToServer(GetReportHeader() + FlushToString(LogChannel.Report, REPORT_MAX_LENGTH), texture, screenShot);
	}

	public static void SendLogToServer(string report, string texture, Texture2D screenShot)
	{
		APICallHelper.WatchdogCall(report, string.Empty, string.Empty, screenShot, true, "report");
	}

    private static bool isLimitedDevicesAndMessage(LogMessage message)
    {
        string model = SystemInfo.graphicsDeviceName.ToString();
        if (model.ToUpper().Contains("POWERVR") &&
            message.message.ToUpper().Contains("[EGL]"))
        {
            return true;
        }

        return false;
    }

    #region LimitUtil
    private static bool CanLogError()
    {
        return BaseSingleton<LogManager>.GetInstance()._currentCheckLimitCount <= BaseSingleton<LogManager>.GetInstance()._checkLimitCount;
    }

    private float _checkLimitDuration = 2f;
    private int _checkLimitCount = 60;
    #endregion


	private float _lastTime;
    private float _lastCheckLimitTime;
    private int _currentCheckLimitCount;

	/// <summary>
	/// The gameObject survives scene loads only when no LuckyDrawACG2016 instance exists.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		
		if(LuckyDrawACG2016.GetInstance() == null)
			LogForDontDestroy.GetInstance().DontDestroyOnLoad(gameObject);
		
		_lastTime = 0;
	}
	
	// Use this for initialization
	void Start () {
	}
	
	/// <summary>
	/// Unity log messages are captured only while the component is enabled, and each enable
	/// restarts the error window.
	/// </summary>
	protected void OnEnable()
	{
		Application.logMessageReceived += _OnDebugLogReceived;
        _lastTime = Time.unscaledTime;
        _lastCheckLimitTime = Time.unscaledTime;
        _currentCheckLimitCount = 0;
    }
	
	protected void OnDisable()
	{
		Application.logMessageReceived -= _OnDebugLogReceived;
	}
	
	private void _OnDebugLogReceived(string condition, string stackTrace, LogType type)
	{
		Log(LogChannel.DebugLog, type, condition, stackTrace);
	}
	
	/// <summary>
	/// Unscaled time keeps the two-second window running when Time.timeScale is 0.
	/// </summary>
	protected void Update()
    {
        if (Time.unscaledTime - _lastCheckLimitTime > _checkLimitDuration)
        {
            _currentCheckLimitCount = 0;
            _lastCheckLimitTime = Time.unscaledTime;
        }
    }
}
