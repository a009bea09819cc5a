/*
 * Turns the first touch, or the left mouse button where touch is unsupported, into an Up, Down or
 * Click state and a position scaled to -1..1 per axis. It is not a component, so its owner must
 * call Update once per frame. X and Y read an L2DTargetPoint after it is fed that position, while
 * Position gives the raw scaled value.
 */
using UnityEngine;
using live2d;
using live2d.framework;


public enum L2DTouchState : int { Up,Down,Click }


public class L2DTouchHandler 
{
	/// <summary>
	/// A press released within this many seconds becomes Click and longer ones Up; either way Click
	/// lasts only one frame, because the next frame starts a new press or falls back to Up.
	/// </summary>
	private const float _touchClickDetectTime =0.1f;

	private int _touchid;
	private L2DTouchState _touchState;

	private Vector2 _lastPosition;
	private L2DTargetPoint _touchPoint;

	/// <summary>
	/// Seconds the current press has lasted, or -1 when no press is tracked.
	/// </summary>
	private float _touchDownTime = -1;
	
	public L2DTouchHandler()
	{
		_touchid=-1;
		_touchState=L2DTouchState.Up;
		_lastPosition=new Vector2();
		
		_touchPoint=new L2DTargetPoint();
	}
	
	public L2DTouchState TouchState
	{
		get
		{
			return _touchState;
		}
	}
	
	public Vector2 Position
	{
		get
		{
			return _lastPosition;
		}
	}
	
	public float X
	{
		get
		{
			return _touchPoint.getX();
		}
	}
	

	public float Y
	{
		get
		{
			return _touchPoint.getY();
		}
	}

	public void Update ()
	{
		if (Input.touchSupported) 
		{
			_HandleTouch();
		} else {
			_HandleMouse();
		}

		Vector2 pos=Position;
		_touchPoint.Set(pos.x,pos.y);
		_touchPoint.update();
	}

	private void _HandleTouch(){

		Touch touch;

		// 上一帧还没有手指触摸到屏幕	
		if(_touchid == -1)
		{
			if(!GetTouch(out touch))
			{
				_touchState = L2DTouchState.Up;
				_touchDownTime = -1.0f;
			}
			else
			{				
				// Locks onto this finger so that later frames follow it even when other fingers
				// touch.
				_touchid = touch.fingerId;
				_touchState= L2DTouchState.Down;
				_touchDownTime = 0.0f;
			}
		}
		else 
		{
			if(!GetTouch(out touch,_touchid))
			{
				// The tracked finger vanished without an Ended phase being seen, so its held time
				// is judged as a release.
				if(_touchDownTime <= _touchClickDetectTime)
				{
					_touchState = L2DTouchState.Click;
				}
				else 
				{
					_touchState = L2DTouchState.Up;
					_touchDownTime =-1.0f;
				}
				_touchid = -1;
			}
			else 
			{
				switch(touch.phase)
				{
					case TouchPhase.Began:
					case TouchPhase.Moved:
					case TouchPhase.Stationary:
						_touchDownTime += touch.deltaTime;
						_touchState = L2DTouchState.Down;
						break;
					case TouchPhase.Ended:
						if(_touchDownTime <= _touchClickDetectTime)
						{
							_touchState=L2DTouchState.Click;
						}
						else 
						{
							_touchState = L2DTouchState.Up;
							_touchDownTime =-1.0f;
						}
						_touchid = -1;
						break;
					}
			}

		}

		if(_touchState == L2DTouchState.Up)
		{
			_lastPosition.x=0;
			_lastPosition.y=0;
		}
		else 
		{
			Vector2 pos=touch.position;
			// Maps pixels to -1..1, so on a 1080-wide screen x = 810 gives 810 * 2 / 1080 - 1 =
			// 0.5.
			_lastPosition.x = pos.x *2/Screen.width - 1 ;
			_lastPosition.y = pos.y *2/Screen.height - 1 ;
		}
	}

	/// <summary>
	/// With id -1 returns the first touch. Otherwise it returns the touch with that fingerId, or
	/// false and an empty Touch once that finger has lifted.
	/// </summary>
	private bool GetTouch (out Touch tou, int id = -1)
	{
		Touch[] touches = Input.touches;
		int count = touches.Length;


		if(count==0) 
		{
			tou=new Touch();
			return false;
		}


		if(id==-1)
		{
			tou = touches[0];
			return true;
		}

		for(int i =0;i<count;i++)
		{
			if(touches[i].fingerId==id)
			{
				tou = touches[i];
				return true;
			}
		}

		tou=new Touch();
		return false;

	}

	private void _HandleMouse()
	{

		if(Input.GetMouseButtonDown(0)) {
			_touchDownTime = 0.0f;
			_touchState =L2DTouchState.Down;
		}else if(Input.GetMouseButton(0)){
			// At 60 fps, releasing after 5 held frames (about 0.083 s) gives Click, and after 10
			// frames (about 0.167 s) gives Up.
			_touchDownTime +=Time.deltaTime;
			_touchState=L2DTouchState.Down;
		}else if(Input.GetMouseButtonUp(0)){
			if(_touchDownTime <= _touchClickDetectTime){
				_touchState = L2DTouchState.Click;
			}else{
				_touchState = L2DTouchState.Up ;
				_touchDownTime =-1.0f;
			}
		}else{
			_touchState=L2DTouchState.Up;
			_touchDownTime =-1.0f;
		}



		if(_touchState == L2DTouchState.Up)
		{
			_lastPosition.x=0;
			_lastPosition.y=0;
		}
		else 
		{
			Vector3 pos=Input.mousePosition;
			_lastPosition.x = pos.x * 2/Screen.width - 1 ;
			_lastPosition.y = pos.y*2/ Screen.height -1;
		}
	}

}
