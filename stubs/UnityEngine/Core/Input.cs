// Stand-in for UnityEngine.Input: touches, mouse, keys and accelerometer that the host sets before each frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	/// <summary>
	/// Only a subset of Unity's KeyCode members is defined, such as the letters, arrows and three
	/// mouse buttons. Values like the digit keys, F-keys or modifier keys do not exist here, though
	/// the values given match Unity's.
	/// </summary>
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		Mouse0 = 323, Mouse1, Mouse2
	}

	/// <summary>
	/// Unity's Touch also carries members such as pressure, radius, rawPosition and type. This one
	/// has only these six.
	/// </summary>
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static Touch[] _touches = new Touch[0];
		static readonly bool[] _mouse = new bool[3], _mouseDown = new bool[3], _mouseUp = new bool[3];
		static readonly HashSet<KeyCode> _keys = new HashSet<KeyCode>(), _keysDown = new HashSet<KeyCode>(), _keysUp = new HashSet<KeyCode>();

		public static Vector3 acceleration { get; set; }
		public static Vector3 mousePosition { get; set; }
		public static bool multiTouchEnabled { get; set; } = true;
		public static bool touchSupported { get; set; }
		public static Touch[] touches { get { return (Touch[])_touches.Clone(); } }
		public static int touchCount { get { return _touches.Length; } }
		public static Touch GetTouch(int index) { return _touches[index]; }

		public static bool GetMouseButton(int button) { return _mouse[button]; }
		public static bool GetMouseButtonDown(int button) { return _mouseDown[button]; }
		public static bool GetMouseButtonUp(int button) { return _mouseUp[button]; }
		public static bool GetKey(KeyCode key) { return _keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return _keysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return _keysUp.Contains(key); }

		// Set by the host (or a test) before PlayerLoop.Step; Down/Up last for the next frame.
		public static void SetTouches(params Touch[] touches) { _touches = touches ?? new Touch[0]; }
		public static void SetMouseButton(int button, bool pressed)
		{
			if (_mouse[button] == pressed) return;
			_mouse[button] = pressed;
			if (pressed) _mouseDown[button] = true;
			else _mouseUp[button] = true;
		}
		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed ? _keys.Add(key) : _keys.Remove(key)) (pressed ? _keysDown : _keysUp).Add(key);
		}

		internal static void EndFrame()
		{
			for (int i = 0; i < 3; i++) _mouseDown[i] = _mouseUp[i] = false;
			_keysDown.Clear();
			_keysUp.Clear();
		}

		internal static void Reset()
		{
			EndFrame();
			for (int i = 0; i < 3; i++) _mouse[i] = false;
			_keys.Clear();
			_touches = new Touch[0];
			acceleration = mousePosition = Vector3.zero;
		}
	}
}
