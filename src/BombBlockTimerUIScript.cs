/*
 * Pops in a time label with a scale tween and moves it to given positions; Init must run before
 * UpdateValues, which relies on the transform cached here.
 */
using UnityEngine;

public class BombBlockTimerUIScript : MonoBehaviour {

	public UILabel timeText;

	private Transform _transform;

	public BombBlockTimerUIScript()
	{
	}

	public void Init(float time, Vector3 start)
	{
		if(_transform == null)
		{
			_transform = transform;
		}

		transform.localScale = Vector3.zero;
		
		Go.to(transform, 0.3f, new GoTweenConfig()
			.scale(Vector3.one)
			.setEaseType(GoEaseType.BackOut)
			);

		// Whole seconds print without decimals: time 3 gives 30 % 10 == 0, so "3s"; 2.5 gives
		// remainder 5, so "2.5s".
		if((time*10f)%10==0)
		{
			timeText.text = time + "s";
		}
		else 
		{
			timeText.text = time.ToString("0.0") + "s";
		}
		gameObject.SetActive(true);
		_transform.position = start;
	}	
	private void SetActive(GameObject go, bool active)
	{
		go.SetActive(active);
		// Recurses through every descendant, not only direct children.
		foreach (Transform child in go.transform )
		    SetActive(child.gameObject, active);
	}

	public void UpdateValues(Vector3 pos, float time)
	{
		_transform.position = pos;
		if((time*10f)%10==0)
		{
			timeText.text = time + "s";
		}
		else 
		{
			timeText.text = time.ToString("0.0") + "s";
		}
	}
}
