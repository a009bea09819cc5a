// NGUI replacement: UICamera, the UI's event system. The host (or a test) feeds it touches with Press, Drag and
// Release (Click for both); like NGUI it finds the touched object by raycast when none is given and sends it
// OnPress(bool), OnDragStart, OnDrag(Vector2), OnDragEnd, OnClick and OnDoubleClick through SendMessage.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 lastPos;
		public Vector2 delta;
		public Vector2 totalDelta;
		public GameObject pressed;
		public GameObject dragged;
		public bool dragStarted;
		public GameObject last;
		public float clickTime = -1f;
	}

	public static List<UICamera> list = new List<UICamera>();
	public static Camera currentCamera;
	public static MouseOrTouch currentTouch;
	public static Vector3 lastWorldPosition;
	public static Vector2 lastEventPosition;
	public static RaycastHit lastHit;
	public static GameObject hoveredObject;
	public static float dragThreshold = 4f;

	static MouseOrTouch mTouch = new MouseOrTouch();

	void OnEnable() { list.Add(this); }

	void OnDisable() { list.Remove(this); }

	public static Camera eventCamera
	{
		get
		{
			foreach (UICamera uc in list)
			{
				Camera cam = uc != null ? uc.GetComponent<Camera>() : null;
				if (cam != null && cam.enabled) return cam;
			}
			return Camera.main;
		}
	}

	public static bool IsPressed(GameObject go) { return go != null && mTouch.pressed == go; }

	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go != null && go.activeInHierarchy) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	// Finds the collider under this screen position (hoveredObject, lastHit); false when nothing is there.
	public static bool Raycast(Vector3 inPos)
	{
		currentCamera = eventCamera;
		hoveredObject = null;
		if (currentCamera == null) return false;
		RaycastHit hit;
		if (!Physics.Raycast(currentCamera.ScreenPointToRay(inPos), out hit)) return false;
		lastHit = hit;
		hoveredObject = hit.collider.gameObject;
		return true;
	}

	static void Begin(Vector2 pos)
	{
		currentCamera = eventCamera;
		mTouch.delta = pos - mTouch.pos;
		mTouch.lastPos = mTouch.pos;
		mTouch.pos = pos;
		lastEventPosition = pos;
		if (hoveredObject != null) lastWorldPosition = lastHit.point;
		else if (currentCamera != null) lastWorldPosition = currentCamera.ScreenToWorldPoint(pos);
		currentTouch = mTouch;
	}

	// A touch goes down on go (or on what is under pos when go is null).
	public static void Press(GameObject go, Vector2 pos)
	{
		if (go == null) Raycast(pos); else hoveredObject = go;
		Begin(pos);
		mTouch.delta = mTouch.totalDelta = Vector2.zero;
		mTouch.pressed = hoveredObject;
		mTouch.dragged = null;
		mTouch.dragStarted = false;
		Notify(mTouch.pressed, "OnPress", true);
		currentTouch = null;
	}

	// The pressed touch moves to pos.
	public static void Drag(Vector2 pos)
	{
		if (mTouch.pressed == null) return;
		Begin(pos);
		mTouch.totalDelta += mTouch.delta;
		if (!mTouch.dragStarted && mTouch.totalDelta.magnitude > dragThreshold)
		{
			mTouch.dragStarted = true;
			mTouch.dragged = mTouch.pressed;
			Notify(mTouch.dragged, "OnDragStart", null);
		}
		if (mTouch.dragStarted) Notify(mTouch.dragged, "OnDrag", mTouch.delta);
		currentTouch = null;
	}

	// The touch goes up at pos: a touch that did not drag clicks (twice on one object within 0.35 s: a double click).
	public static void Release(Vector2 pos)
	{
		GameObject pressed = mTouch.pressed;
		if (pressed == null) return;
		Begin(pos);
		Notify(pressed, "OnPress", false);
		if (mTouch.dragStarted) Notify(mTouch.dragged, "OnDragEnd", null);
		else
		{
			Notify(pressed, "OnClick", null);
			float time = Time.unscaledTime;
			if (mTouch.last == pressed && time - mTouch.clickTime < 0.35f) Notify(pressed, "OnDoubleClick", null);
			mTouch.clickTime = time;
			mTouch.last = pressed;
		}
		mTouch.pressed = mTouch.dragged = null;
		mTouch.dragStarted = false;
		currentTouch = null;
	}

	public static void Click(GameObject go, Vector2 pos)
	{
		Press(go, pos);
		Release(pos);
	}
}
