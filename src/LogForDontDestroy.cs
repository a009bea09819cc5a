/*
 * Empty singleton; LogManager.Awake calls DontDestroyOnLoad through its instance.
 */
using UnityEngine;

public class LogForDontDestroy : BaseSingleton<LogForDontDestroy> {
	
}
