/*
 * Turns touch input into drags on tower blocks using Unity raycasts instead of physics-world
 * queries. Update feeds each finger's phase into OnTouchDown, OnTouchMove and OnTouchUp. A press
 * casts a ray from the camera, maps the hit collider to an FSTowerBlock and records a DragObject
 * under the finger id in two parallel lists. Moves and releases convert the screen point to the
 * world point at depth along the ray and pass it, with a smoothed speed, to the block's touch
 * callbacks. In UpDownDragging, the block under the pointer's row is swapped with the dragged one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FSTower
{
	public class FSTowerDragHandlerRaycast
	{
		private FSTowerController _tower;
		private Camera towerCamera;
		private float depth;
		/// <summary>
		/// Shared hit buffer written by each Physics.Raycast in OnTouchDown and OnTouchMove and
		/// read right after each cast.
		/// </summary>
		private RaycastHit raycastHit;

		/// <summary>
		/// _dragObjectsID[i] is the touch id of _dragObjectsObj[i]. Every add and remove changes
		/// both lists at the same index to keep them aligned.
		/// </summary>
		private List<int> _dragObjectsID;
		private List<DragObject> _dragObjectsObj;
		private bool _isDragEnable;
		
		/// <summary>
		/// The setter ignores value and stores false while BattleController is in TowerStable.
		/// </summary>
		public bool isDragEnable
		{
			get
			{
				return _isDragEnable;
			}
			set
			{
				if (BaseSingleton<BattleController>.GetInstance().state == BattleState.TowerStable)
				{
					_isDragEnable = false;
				}
				else
				{
					_isDragEnable = value;
				}
			}
		}

		public bool isTouchingAndDetechedSomething {
			get {
				if (!isDragEnable) {
					return false;
				}

				// The null check covers the state after Destroy.
				return (_dragObjectsObj != null && _dragObjectsObj.Count > 0);
			}
		}
		
		/// <summary>
		/// Fixed world point (0, 0) used for every callback of the preload drag.
		/// </summary>
		private Vector2 _point = new Vector2 (0, 0);

		public FSTowerDragHandlerRaycast (FSTowerController tower, Camera cam, float d)
		{
			_tower = tower;
			towerCamera = cam;
			depth = d;
			_dragObjectsID = new List<int> ();
			_dragObjectsObj = new List<DragObject> ();
		}
		
		public void Update ()
		{
			bool skip = false;
			if (BaseSingleton<FSTowerController>.GetInstance ().isPreloading ()) {	//在塔颤抖时要避开拖动
				skip = true;
			} else if (!isDragEnable) {
				for (int i = 0; i < _dragObjectsObj.Count; i++)
				{
					// Forced releases pass zero speed rather than the tracked Speed.
					_dragObjectsObj[i].onDragBlock.OnTouchUp(_dragObjectsObj[i].lastPos, Vector2.zero, false);
				}
				_dragObjectsID.Clear ();
				_dragObjectsObj.Clear ();
				return;
			}
			GetTouch (skip);
		}
		
		/// <summary>
		/// Treats the mouse as touch id 9999: a press, then a release, and otherwise a move, which
		/// is ignored unless a drag is tracked. With skip, only a press is issued, at the
		/// horizontal centre and one tenth of the screen height.
		/// </summary>
		void GetMouse (bool skip)
		{
			Vector2 screenPoint = GetMousePoint ();
			int touchId = 9999;
			if (skip) {
				screenPoint.x = Screen.width / 2f;
				screenPoint.y = Screen.height / 10f;
				OnTouchDown (touchId, screenPoint);
			} else if (Input.GetMouseButtonDown (0)) {
				OnTouchDown (touchId, screenPoint);
			} else if (Input.GetMouseButtonUp (0)) {
				OnTouchUp (touchId, screenPoint);
			} else {
				OnTouchMove (touchId, screenPoint);
			}
		}

		void GetTouch (bool skip)
		{
			int fingerId;
			Vector2 point;
			Touch[] touches = Input.touches;
			int count = touches.Length;
			if (skip) {	//在塔颤抖时模拟4根手指
				count = 4;
			}
			for (int id = 0; id < count; id++) {
				TouchPhase phase = TouchPhase.Canceled;
				if (skip) {
					fingerId = 100;
					if (id == 0) {
						phase = TouchPhase.Began;
					} else if (id == 1) {
						phase = TouchPhase.Moved;
					} else if (id == 2) {
						phase = TouchPhase.Stationary;
					} else if (id == 3) {
						phase = TouchPhase.Ended;
					}
					// The simulated finger stays at the horizontal centre, one tenth up the
					// screen. On a 1080x1920 screen that is (540, 192) for all four phases.
					point = new Vector2 ();
					point.x = Screen.width / 2f;
					point.y = Screen.height / 10f;
				}
				else {
					fingerId = touches [id].fingerId;
					phase = touches [id].phase;
					point = touches [id].position;
				}
				// Canceled touches match no case, so their drags stay tracked.
				switch (phase) {
				case TouchPhase.Began:
					OnTouchDown (fingerId, point);
					break;
				case TouchPhase.Moved:
				case TouchPhase.Stationary:
					OnTouchMove (fingerId, point);
					break;
				case TouchPhase.Ended:
					OnTouchUp (fingerId, point);
					break;
				}
			}
		}

		/// <summary>
		/// Runs a full press, move and release for the given block in one call, under the reserved
		/// id 999999 at world (0, 0). The move and the release add zero deltas, so from a zero
		/// starting speed the block receives Speed (0, 0). If the block can't be both detached and
		/// dragged and no 999999 entry exists, the method returns after the first search.
		/// </summary>
		public void OnTouchPreloadForFirstDrag(FSTowerBlock block)
		{
			if (block.IsDetechable () && block.IsDragable ()) {
				BaseSingleton<FSTowerController>.GetInstance ().towerBlocks.ForEach ((b, i) => {
					b.isCallWakeUp = true;
				});
				block.OnTouchDown (_point);
				DragObject dragObj = new DragObject ();
				dragObj.onDragBlock = block;
				dragObj.lastPos = _point;
				_dragObjectsID.Add (999999);
				_dragObjectsObj.Add (dragObj);
			}

			// find the right drag object
			DragObject currentDragObject = null;
			for (int i = 0; i < _dragObjectsID.Count; i++) {
				if (_dragObjectsID [i] == 999999) {
					currentDragObject = _dragObjectsObj [i];
				}
			}
			if (currentDragObject == null) {
				return;
			}
			FSTowerBlock touchBlock = currentDragObject.onDragBlock;
			if (block.IsDetechable ()) {
				currentDragObject.addTouch (_point - currentDragObject.lastPos, Time.deltaTime);
				block.OnTouchMove (_point, currentDragObject.Speed);
				currentDragObject.lastPos = _point;
			} else {
				for (int i = 0; i < _dragObjectsID.Count; i++) {
					if (_dragObjectsID [i] == 999999) {
						_dragObjectsID.RemoveAt (i);
						_dragObjectsObj.RemoveAt (i);
						break;
					}
				}
			}

			// find the right drag object
			currentDragObject = null;
			for (int i = 0; i < _dragObjectsID.Count; i++) {
				if (_dragObjectsID [i] == 999999) {
					currentDragObject = _dragObjectsObj [i];
				}
			}

			touchBlock = currentDragObject.onDragBlock;
			if (block.IsDetechable ()) {
				currentDragObject.addTouch (_point - currentDragObject.lastPos, Time.deltaTime);
				block.OnTouchUp (_point, currentDragObject.Speed, false);
			}
			for (int i = 0; i < _dragObjectsID.Count; i++) {
				if (_dragObjectsID [i] == 999999) {
					_dragObjectsID.RemoveAt (i);
					_dragObjectsObj.RemoveAt (i);
					break;
				}
			}
		}

		/// <summary>
		/// Ignores an id already being dragged. A press that hits nothing, or hits a collider not
		/// owned by a tower block, starts no drag.
		/// </summary>
		private void OnTouchDown (int touchId, Vector2 screenPoint)
		{
			if (_dragObjectsID.Contains (touchId)) {
				return;
			}
			// Construct a ray from the current touch coordinates
			Ray ray = GetRayFromScreenPoint (screenPoint);
			bool hit = false;
			hit = Physics.Raycast (ray, out raycastHit);
			if (!hit) {
				return;
			}
			FSTowerBlock block = GetTowerBlock (raycastHit.collider.gameObject);
			if (block == null) {
				return;
			}
			if (block.IsDetechable () && block.IsDragable ()) {
				BaseSingleton<FSTowerController>.GetInstance ().towerBlocks.ForEach ((b, i) => {
					b.isCallWakeUp = true;
				});
				// GetPoint(depth) gives the point depth units along the ray, and the cast to
				// Vector2 drops its z.
				Vector3 worldPoint = ray.GetPoint (depth);
				Vector2 point = (Vector2)worldPoint;
				block.OnTouchDown (point);

				DragObject dragObj = new DragObject ();
				dragObj.onDragBlock = block;
				dragObj.lastPos = point;
				_dragObjectsID.Add (touchId);
				_dragObjectsObj.Add (dragObj);
			}
		}

		private void OnTouchMove (int touchId, Vector2 screenPoint)
		{
			if (!_dragObjectsID.Contains (touchId)) {
				return;
			}
			
			// find the right drag object
			Ray ray = GetRayFromScreenPoint (screenPoint);
			Vector3 worldPoint = ray.GetPoint (depth);
			Vector2 point = (Vector2)worldPoint;
			DragObject currentDragObject = null;
			// Contains passed above, so an entry is found; if ids repeat, the last match wins.
			for (int i = 0; i < _dragObjectsID.Count; i++) {
				if (_dragObjectsID [i] == touchId) {
					currentDragObject = _dragObjectsObj [i];
				}
			}
			
			FSTowerBlock block = currentDragObject.onDragBlock;
			if (block.IsDetechable ()) {
				currentDragObject.addTouch (point - currentDragObject.lastPos, Time.deltaTime);
				block.OnTouchMove (point, currentDragObject.Speed);
				currentDragObject.lastPos = point;
				if (BaseSingleton<FSTowerController>.GetInstance ().state == TowerState.UpDownDragging) {
					// A second ray at the horizontal screen centre and the pointer's height picks
					// the swap target. Screen.width / 2 is integer division, so a width of 1081
					// gives 540.
					ray = GetRayFromScreenPoint (new Vector2 (Screen.width / 2, screenPoint.y));
					bool hit = Physics.Raycast (ray, out raycastHit);
					if (hit) {
						FSTowerBlock target_Block = GetTowerBlock(raycastHit.collider.gameObject);
						if (target_Block != null) {
							_tower.blockHandler.SwapBlock (block, target_Block);
						}
					}
				}
			} else {
				// A block that stops being detachable loses its drag without an OnTouchUp.
				for (int i = 0; i < _dragObjectsID.Count; i++) {
					if (_dragObjectsID [i] == touchId) {
						_dragObjectsID.RemoveAt (i);
						_dragObjectsObj.RemoveAt (i);
						break;
					}
				}
			}
		}

		private void OnTouchUp (int touchId, Vector2 screenPoint)
		{
			if (!_dragObjectsID.Contains (touchId)) {
				return;
			}

			// find the right drag object
			Vector3 worldPoint = GetRayFromScreenPoint (screenPoint).GetPoint (depth);
			Vector2 point = (Vector2)worldPoint;
			DragObject currentDragObject = null;
			for (int i = 0; i < _dragObjectsID.Count; i++) {
				if (_dragObjectsID [i] == touchId) {
					currentDragObject = _dragObjectsObj [i];
				}
			}
			
			FSTowerBlock block = currentDragObject.onDragBlock;
			if (block.IsDetechable ()) {
				// The final segment is added before OnTouchUp, so Speed includes the release
				// movement.
				currentDragObject.addTouch (point - currentDragObject.lastPos, Time.deltaTime);
				block.OnTouchUp (point, currentDragObject.Speed, false);
			}

			for (int i = 0; i < _dragObjectsID.Count; i++) {
				if (_dragObjectsID [i] == touchId) {
					_dragObjectsID.RemoveAt (i);
					_dragObjectsObj.RemoveAt (i);
					break;
				}
			}
		}

		/// <summary>
		/// Empties and nulls both lists. After this the handler must not be updated again;
		/// isTouchingAndDetechedSomething is the only member that checks for null lists.
		/// </summary>
		public void Destroy ()
		{
			if (_dragObjectsID != null) {
				_dragObjectsID.Clear ();
                _dragObjectsID = null;
			}
			if (_dragObjectsObj != null) {
				for (int i = 0; i < _dragObjectsObj.Count; i++) {
					_dragObjectsObj[i].deltaDistance.Clear ();
					_dragObjectsObj[i].deltaTime.Clear ();
				}
				_dragObjectsObj.Clear ();
  				_dragObjectsObj = null;
            }
		}

		/// <summary>
		/// Linear search that matches the hit GameObject against each block's
		/// baseBlock.colliderObject, returning null if none matches.
		/// </summary>
		private FSTowerBlock GetTowerBlock (GameObject collider)
		{
			for (int i = 0; i < _tower.towerBlocks.Count; i++) {
				if (_tower.towerBlocks [i].baseBlock.colliderObject == collider) {
					return _tower.towerBlocks [i];
				}
			}
			return null;
		}

		private Ray GetRayFromScreenPoint (Vector2 point)
		{
			return towerCamera.ScreenPointToRay ((Vector3)point);
		}

		private Vector2 GetMousePoint ()
		{
			Vector3 pos = Input.mousePosition;
			return new Vector2 (pos.x, pos.y);
		}



		/// <summary>
		/// Per-drag record holding a ten-sample window of deltas and frame times, plus an
		/// exponentially smoothed speed.
		/// </summary>
		protected class DragObject
		{
			public FSTowerBlock onDragBlock;
			public Vector2 lastPos;

			public Queue<Vector2> deltaDistance;
			public Queue<float> deltaTime;
			private Vector2 _lastSpeed;
			private Vector2 _currentSpeed;
			/// <summary>
			/// Latest smoothed velocity, set by calSpeed on each addTouch; it stays at its default
			/// until the first sample.
			/// </summary>
			public Vector2 Speed;

			public DragObject ()
			{
				deltaDistance = new Queue<Vector2> ();
				deltaTime = new Queue<float> ();
				_lastSpeed = Vector2.zero;
				_currentSpeed = Vector2.zero;
			}
			/// <summary>
			/// Blends new and old values with the factor clamped to [0, 1]: factor 1 returns n, and
			/// factor 0 returns o.
			/// </summary>
			static float ValueInterpolation(float n, float o, float factor)
			{
				factor = Mathf.Clamp01(factor);
				return (n * factor + o * (1f - factor));
			}

            /// <summary>
            /// _lastSpeed takes the previous result before the new sample is added, so calSpeed
            /// blends against the prior speed.
            /// </summary>
            public void addTouch (Vector2 deltaPos, float deltaT)
			{
				_lastSpeed = _currentSpeed;
				deltaDistance.Enqueue (deltaPos);
				while (deltaDistance.Count > 10) {
					deltaDistance.Dequeue ();
				}
				deltaTime.Enqueue (deltaT);
				while (deltaTime.Count > 10) {
					deltaTime.Dequeue ();
				}
				_currentSpeed = calSpeed ();
			}

			public Vector2 totalDeltaPosition ()
			{
				Vector2 result = Vector2.zero;
				deltaDistance.ToArray ().ForEach ((p, i) => {
					result += p;
				});
				return result;
			}

			public float totalDeltaTime ()
			{
				float result = 0;
				deltaTime.ToArray ().ForEach ((t, i) => {
					result += t;
				});
				return result;
			}

			/// <summary>
			/// Takes the window average, then weights it 80 % new and 20 % previous. For example,
			/// sums of (1, 0) over 0.1 s give a raw (10, 0), and with _lastSpeed (5, 0) the result
			/// is (9, 0).
			/// </summary>
			private Vector2 calSpeed ()
			{
				float t = totalDeltaTime ();
				Vector2 speed = totalDeltaPosition ();
				speed.x /= t;
				speed.y /= t;

				speed.x = ValueInterpolation(speed.x, _lastSpeed.x, 0.8f);
				speed.y = ValueInterpolation(speed.y, _lastSpeed.y, 0.8f);

				Speed = speed;
				return speed;
			}


		}
	}
}
