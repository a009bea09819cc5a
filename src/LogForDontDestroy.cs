using UnityEngine;

public partial class LogForDontDestroy : MonoBehaviour {
	
}
