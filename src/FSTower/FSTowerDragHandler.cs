/*
 * Turns pointer input into drags on Farseer physics bodies for the tower. Each frame Update polls
 * touches, maps each screen point to world space with GetWorldPoint and finds the dynamic body
 * under it with GetBodyAtPoint. It keeps one DragObject per touch id in _dragObjects, from the
 * press until the release. While a drag lasts, the grabbed object's FSITouch callbacks get the
 * pointer position and a speed averaged by DragObject. In the tower's UpDownDragging state, the
 * block under the pointer is swapped with the dragged one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FarseerPhysics.Collision;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;

namespace FSTower
{
	public class FSTowerDragHandler
	{
		private FSTowerController _tower;
		/// <summary>
		/// Active drags keyed by touch id: a Unity fingerId, 9999 for the mouse, or 100 for
		/// simulated input. An entry exists only between a successful press and its release, or
		/// until its object stops being detachable.
		/// </summary>
		private Dictionary<int, DragObject> _dragObjects;
		private Camera camera;
		/// <summary>
		/// Distance from the camera, used as the z of the screen point in GetWorldPoint.
		/// </summary>
		public float depth;
		/// <summary>
		/// When false and the tower is not preloading, Update force-releases every held drag and
		/// reads no input.
		/// </summary>
		public bool isDragEnable;

		public FSTowerDragHandler (FSTowerController tower, Camera cam, float d)
		{
			_tower = tower;
			camera = cam;
			depth = d;
			_dragObjects = new Dictionary<int, DragObject> ();
		}

		public bool IsTouchingSomething ()
		{
			return (_dragObjects.Count > 0);
		}

		public void Update ()
		{
			bool skip = false;
			// Preloading is checked first, so the simulated input path runs even when isDragEnable
			// is false.
			if (BaseSingleton<FSTowerController>.GetInstance ().isPreloading ()) {	//在塔颤抖时要避开拖动
				skip = true;
			} else if (!isDragEnable) {
				// Forced releases pass true as the third OnTouchUp argument, unlike normal
				// releases, and all entries are dropped before returning.
				_dragObjects.ForEach ((touchId, obj) => {
					(obj.onDragBody.UserData as FSITouch).OnTouchUp (obj.lastPos, obj.speed (), true);
				});
				_dragObjects.Clear ();
				return;
			}
			GetTouch (skip);
		}

		/// <summary>
		/// Mouse form of the drag sequence: the left button acts as one finger with id 9999. With
		/// skip, the point is fixed at world (0.3, 0.3) and a press is attempted on every call.
		/// </summary>
		void GetMouse (bool skip = false)
		{
			FSITouch touchObj;
			DragObject dragObj;
			Vector2 pos = GetWorldPoint (GetMousePoint ());
			if (skip) {
				pos.x = 0.3f;
				pos.y = 0.3f;
			}

			int touchId = 9999;
			// Left mouse button down aka touch began
			if (Input.GetMouseButtonDown (0) || skip) {
				// A second press while already dragging is ignored, so only one mouse drag is
				// active at a time.
				if (!_dragObjects.ContainsKey (touchId)) {
					Body body = this.GetBodyAtPoint (pos);
					if (body != null && body.UserData is FSITouch) {
						touchObj = body.UserData as FSITouch;
						if (touchObj.IsDetechable () && touchObj.IsDragable ()) {
							// Every tower block is flagged to wake up before the touch is
							// delivered.
							BaseSingleton<FSTowerController>.GetInstance ().towerBlocks.ForEach ((b, i) => {
								b.isCallWakeUp = true;
							});
							touchObj.OnTouchDown (pos);
							dragObj = new DragObject ();
							dragObj.onDragBody = (B2Body)(object)body.UserBody;
							dragObj.lastPos = pos;
							_dragObjects.Add (touchId, dragObj);
						}
					}
				}
			}
			// The release adds the last segment to the speed window before OnTouchUp, so the
			// reported speed includes the final movement.
			if (Input.GetMouseButtonUp (0) && _dragObjects.ContainsKey (touchId)) {
				dragObj = _dragObjects [touchId];
				touchObj = dragObj.onDragBody.UserData as FSITouch;
				if (touchObj.IsDetechable ()) {
					dragObj.addTouch (pos - dragObj.lastPos, Time.deltaTime);
					touchObj.OnTouchUp (pos, dragObj.speed (), false);
				}
				_dragObjects.Remove (touchId);
			}
			// This also runs in the frame of the press, where the delta from lastPos is zero. If
			// the body stops being detachable, the drag is dropped without an OnTouchUp.
			if (_dragObjects.ContainsKey (touchId)) {
				dragObj = _dragObjects [touchId];
				touchObj = dragObj.onDragBody.UserData as FSITouch;
				if (touchObj.IsDetechable ()) {
					dragObj.addTouch (pos - dragObj.lastPos, Time.deltaTime);
					touchObj.OnTouchMove (pos, dragObj.speed ());
					dragObj.lastPos = pos;
					if (BaseSingleton<FSTowerController>.GetInstance ().state == TowerState.UpDownDragging) {
						// The swap target is searched at x = 0 with the pointer's y, and only a
						// different FSITouch body qualifies.
						Body target = GetBodyAtPoint(new Vector2(0, pos.y));
						// Make sure we hold over a new body, that is not already dragged
						if (target != null && target.UserData is FSITouch && target != dragObj.onDragBody.body) {
							FSTowerBlock tmp = dragObj.onDragBody.UserData as FSTowerBlock;
							FSTowerBlock target_Block = target.UserData as FSTowerBlock;
							_tower.blockHandler.SwapBlock (tmp, target_Block);
						}
					}
				} else {
					_dragObjects.Remove (touchId);
				}
			}
		}

		/// <summary>
		/// Per-finger drag sequence over Input.touches. With skip, four iterations take finger 100
		/// through Began at (0.3, 0.3), Moved and Stationary at (0.4, 0.3), and Ended at (0.3,
		/// 0.3), so a complete short drag happens within one call if a draggable body is at the
		/// start point.
		/// </summary>
		void GetTouch (bool skip = false)
		{
			FSITouch touchObj;
			DragObject dragObj;
			Vector2 point;
			Touch[] touches = Input.touches;
			int count = touches.Length;
			if (skip) {	//在塔颤抖时模拟4根手指
				count = 4;
			}
			for (int id = 0; id < count; id++) {
				int fingerId_new;
				// Canceled matches no case below, so a canceled finger's entry stays in
				// _dragObjects.
				TouchPhase phase = TouchPhase.Canceled;
				if (skip) {
					fingerId_new = 100;
					if (id == 0) {
						phase = TouchPhase.Began;
					} else if (id == 1) {
						phase = TouchPhase.Moved;
					} else if (id == 2) {
						phase = TouchPhase.Stationary;
					} else if (id == 3) {
						phase = TouchPhase.Ended;
					}
				} else {
					fingerId_new = touches [id].fingerId;
					phase = touches [id].phase;
				}
				switch (phase) {
				case TouchPhase.Began:
					if (_dragObjects.ContainsKey (fingerId_new)) {
						// A repeated Began for a tracked finger leaves the whole method, so later
						// touches in this frame are not handled.
						return;
					}
					if (skip) {
						point.x = 0.3f;
						point.y = 0.3f;
					} else {
						point = GetWorldPoint (touches [id].position);
					}

					var body = GetBodyAtPoint (point);
					if (body != null && body.UserData is FSITouch) {
						touchObj = body.UserData as FSITouch;
						if (touchObj.IsDetechable () && touchObj.IsDragable ()) {
							BaseSingleton<FSTowerController>.GetInstance ().towerBlocks.ForEach ((b, i) => {
								b.isCallWakeUp = true;
							});
							touchObj.OnTouchDown (point);
							dragObj = new DragObject ();
							dragObj.onDragBody = (body.UserBody as B2Body);
							dragObj.lastPos = point;
							_dragObjects.Add (fingerId_new, dragObj);
						}
					}
					break;
				case TouchPhase.Moved:
				case TouchPhase.Stationary:
					if (!_dragObjects.ContainsKey (fingerId_new)) {
						continue;
					}
					if (skip) {
						point.x = 0.4f;
						point.y = 0.3f;
					} else {
						point = GetWorldPoint (touches [id].position);
					}
					dragObj = _dragObjects [fingerId_new];
					touchObj = dragObj.onDragBody.UserData as FSITouch;
					if (touchObj.IsDetechable ()) {
						dragObj.addTouch (point - dragObj.lastPos, Time.deltaTime);
						touchObj.OnTouchMove (point, dragObj.speed ());
						dragObj.lastPos = point;
						if (BaseSingleton<FSTowerController>.GetInstance ().state == TowerState.UpDownDragging) {
							// Here the swap target is looked up at the pointer itself rather than
							// at x = 0.
							Body target = GetBodyAtPoint (point);
							// Make sure we hold over a new body, that is not already dragged
							if (target != null && target.UserData is FSITouch && target != dragObj.onDragBody.body) {
								FSTowerBlock target_Block = target.UserData as FSTowerBlock;
								FSTowerBlock tmp = dragObj.onDragBody.UserData as FSTowerBlock;
								_tower.blockHandler.SwapBlock (target_Block, tmp);
							}
						}
					} else {
						_dragObjects.Remove (fingerId_new);
					}

					break;
				case TouchPhase.Ended:
					if (!_dragObjects.ContainsKey (fingerId_new)) {
						continue;
					}
					dragObj = _dragObjects [fingerId_new];
					if (skip) {
						point.x = 0.3f;
						point.y = 0.3f;
					} else {
						point = GetWorldPoint (touches [id].position);
					}
					touchObj = dragObj.onDragBody.UserData as FSITouch;
					if (touchObj.IsDetechable ()) {
						dragObj.addTouch (point - dragObj.lastPos, Time.deltaTime);
						touchObj.OnTouchUp (point, dragObj.speed (), false);
					}
					_dragObjects.Remove (fingerId_new);
					break;
				}
			}
		}

		/// <summary>
		/// Returns the first dynamic, non-sensor body whose shape contains the point, or null. The
		/// box spans 0.2 wide by 0.02 tall around the point; for (1, 2) it runs from (0.9, 1.99) to
		/// (1.1, 2.01). The callback returns false on a hit to end the query.
		/// </summary>
		public Body GetBodyAtPoint (Vector2 point)
		{
			FVector2 pos = PhyExtension.ToFV2 (point);
			//限制一个检测区域，缩小检测范围，提高效率
			FVector2 pos1 = new FVector2 (pos.X - 0.1f, pos.Y - 0.01f);
			FVector2 pos2 = new FVector2 (pos.X + 0.1f, pos.Y + 0.01f);
			AABB aabb = new AABB (pos1, pos2);
			Body body = null;
			Func<Fixture, bool> query = delegate(Fixture fixture0) {
				FVector2 fpos = new FVector2 (pos.X, pos.Y);	//必须重新new 一个，因为有 ref 坑
				var shape = fixture0.Shape;
				FarseerPhysics.Common.Transform xf = new FarseerPhysics.Common.Transform ();
				if (fixture0.Body.BodyType == BodyType.Dynamic && !fixture0.IsSensor) {
					fixture0.Body.GetTransform (out xf);
					bool inside = shape.TestPoint (ref xf, ref fpos);
					if (inside) {
						body = fixture0.Body;
						return false;
					}
				}
				return true;
			};
			Phy.GetWorld ().world.QueryAABB (query, ref aabb);
			return body;
		}

		/// <summary>
		/// Unity reads the z of the screen point as distance from the camera, so depth picks the
		/// plane the point lands on, and the resulting world z is dropped.
		/// </summary>
		private Vector2 GetWorldPoint (Vector2 screen)
		{
			Vector3 screenPos = new Vector3 (screen.x, screen.y, depth);
			screenPos = camera.ScreenToWorldPoint (screenPos);
			return new Vector2 (screenPos.x, screenPos.y);
		}

		private Vector2 GetMousePoint ()
		{
			Vector3 pos = Input.mousePosition;
			return new Vector2 (pos.x, pos.y);
		}

		//没有使用
		private float GetWorldPointXSpeed (float ox, float nx, float dt)
		{
			return (nx - ox) / dt;
		}

		/// <summary>
		/// Keeps the last three movement deltas and frame times of one drag to estimate its speed.
		/// </summary>
		protected class DragObject
		{
			public B2Body onDragBody;
			public Vector2 lastPos;

			public Queue<Vector2> deltaDistance;
			public Queue<float> deltaTime;

			public DragObject ()
			{
				deltaDistance = new Queue<Vector2> ();
				deltaTime = new Queue<float> ();
			}

			/// <summary>
			/// Both queues are trimmed to their three newest entries, so they stay paired sample by
			/// sample.
			/// </summary>
			public void addTouch (Vector2 deltaPos, float deltaT)
			{
				deltaDistance.Enqueue (deltaPos);
				while (deltaDistance.Count > 3) {
					deltaDistance.Dequeue ();
				}
				deltaTime.Enqueue (deltaT);
				while (deltaTime.Count > 3) {
					deltaTime.Dequeue ();
				}
			}

			public Vector2 totalDeltaPosition ()
			{
				Vector2 result = new Vector2 ();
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
			/// Average velocity over the window is summed displacement over summed time. For
			/// example, deltas (0.1, 0), (0.2, 0) and (0.3, 0) at 0.02 s each give (0.6 / 0.06, 0)
			/// = (10, 0).
			/// </summary>
			public Vector2 speed ()
			{
				float t = totalDeltaTime ();
				Vector2 speed = totalDeltaPosition ();
				speed.x /= t;
				speed.y /= t;
				return speed;
			}

		}

	}
}
