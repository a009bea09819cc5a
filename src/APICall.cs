/// <summary>
/// Holds the settings of one API request: path, data, mode, a callback typed on T, a failure
/// predicate, flags, a hash and a call count.
/// </summary>
public class APICall<T> where T : ReturnJSONData.BaseData {
	public API.APIPath apiPath;
	public string data;
	public API.Mode mode;
	public System.Action<T> callback;
	public System.Func<ReturnJSONData.BaseData, bool> failCallback;
	public bool isPost;
	public bool isEncrypt;
	public bool isDecrypt;
	public string phash;
	public int callCount;
	public bool slientRetry;
}
