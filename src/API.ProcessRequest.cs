/*
 * Sends one API call as a coroutine: it counts the attempt, builds the URL from the server address
 * and the call's link, sends it by POST or GET, then waits on the timeout coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class API
{
	IEnumerator ProcessRequest<T>(APICall<T> apiCall, bool isRetry) where T : ReturnJSONData.BaseData
	{
		apiCall.callCount++;
		_isRunning = true;
		apiStartTime = Watchdog.ReadTimer("APITimer", true);

		string url = APIConfig.serverUrl + "/" + apiCall.apiPath.link;
		fullLink2 = url;
		WWW www;
		if (apiCall.isPost)
		{
			// Encrypts only when the call asks for it and loaded global settings do not disable
			// it.
			bool usingRSA = apiCall.isEncrypt && !(YPData.globalSettings != null && YPData.globalSettings.disableEncry);
			Dictionary<string, string> headers = new Dictionary<string, string>();
			headers.Add("Content-Type", usingRSA ? "application/octet-stream" : "application/json");
			www = RunAPI(url, usingRSA, apiCall.data, headers, apiCall.apiPath.link);
		}
		else
		{
			www = RunAPI(string.IsNullOrEmpty(apiCall.data) ? url : url + "?" + apiCall.data);
		}
		yield return StartCoroutine(APITimeOut<T>(www, apiCall));
	}
}
