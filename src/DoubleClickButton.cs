/// <summary>
/// Tells a single click from a double click. Each OnClick restarts a short wait, so a burst of
/// clicks fires singleCb at most once after the wait. OnDoubleClick cancels any pending wait and
/// fires doubleCb instead.
/// </summary>
public class DoubleClickButton : UnityEngine.MonoBehaviour
{
	public SimpleCallback singleCb;

	public SimpleCallback doubleCb;

	public void Reset()
	{
		singleCb = null;
		doubleCb = null;
	}

	public void Init(SimpleCallback sCb, SimpleCallback dCb)
	{
		singleCb = sCb;
		doubleCb = dCb;
	}

	public void OnClick()
	{
		_Count();
	}

	public void OnDoubleClick()
	{
		StopAllCoroutines();
		if (doubleCb != null)
		{
			doubleCb.SendCallback();
		}
	}

	private void _Count()
	{
		StopAllCoroutines();
		StartCoroutine(_StartCount());
	}

	private System.Collections.IEnumerator _StartCount()
	{
		yield return CoroutineReturnHelper.shortWait0030;
		if (singleCb != null)
		{
			singleCb.SendCallback();
		}
	}
}
