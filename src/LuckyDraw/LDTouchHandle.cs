/*
 * Tracks one pointer at a time and turns it into hover and tap events on the controller's active
 * bricks. Update, called each frame by the owner, reads Input.touches and sends each touch phase
 * to OnTouchDown, OnTouchMove or OnTouchUp. These raycast from the camera and match the hit
 * collider against activeBricks. The first finger down claims _touchId, and other fingers are
 * ignored until it lifts or is cancelled. A brick gets OnTouchOverStart when the pointer enters
 * it, OnTouchOverEnd when it leaves, and OnTouchUp when the pointer is released over it.
 */
using UnityEngine;


namespace LuckyDraw
{
    public class LDTouchHandle
    {

        LuckyDrawBrickController _controller;
        Camera _camera;

        /// <summary>
        /// The previous value of _touchId; -1 means no pointer was held.
        /// </summary>
        int _lastTouchId;
        int _usingTouchId;
        /// <summary>
        /// Every assignment shifts the old value into _lastTouchId, so isMouseDown and isMouseUp
        /// compare the last two assignments rather than two frames. For example, -1 followed by 3
        /// reads as down, and 3 followed by -1 reads as up.
        /// </summary>
        int _touchId
        {
            get
            {
                return _usingTouchId;
            }
            set
            {
                _lastTouchId = _usingTouchId;
                _usingTouchId = value;
            }
        }

        public bool isMouseDown
        {
            get
            {
                bool result = (_usingTouchId != -1 && _lastTouchId == -1);
                return result;
            }
        }

        public bool isMouseUp
        {
            get
            {
                bool result = (_usingTouchId == -1 && _lastTouchId != -1);
                return result;
            }
        }



        /// <summary>
        /// One hit record reused by every raycast in this class.
        /// </summary>
        RaycastHit raycastHit;

        public LDTouchHandle(LuckyDrawBrickController con, Camera cam)
        {
            _controller = con;
            _camera = cam;
            // Both start at -1, so no pointer is held and neither edge property is true.
            _lastTouchId = -1;
            _usingTouchId = -1;
        }

        LDBrick _touchingBrick;

        public void Update()
        {
            GetTouch();
        }




        void GetMouse()
        {
            Vector2 pos = GetMousePoint();
            // Every mouse event uses this same id, so the single-pointer checks treat the mouse as
            // one finger.
            int id = 9999;
            if (Input.GetMouseButtonDown(0))
            {
                OnTouchDown(id, pos);
            }
            else if (Input.GetMouseButtonUp(0))
            {
                OnTouchUp(id, pos);
            }
            else
            {
                // With no button change this runs every frame, but OnTouchMove returns at once
                // unless the mouse holds the claim.
                OnTouchMove(id, pos);
            }
        }

        void GetTouch()
        {
            foreach (var touch in Input.touches)
            {
                int id = touch.fingerId;
                TouchPhase phase = touch.phase;
                Vector2 pos = touch.position;

                switch (phase)
                {
                    case TouchPhase.Began:
                        OnTouchDown(id, pos);
                        break;
                    case TouchPhase.Moved:
                    // A stationary finger is checked again like a move, so the hover follows
                    // whatever is under it even when the finger does not move.
                    case TouchPhase.Stationary:
                        OnTouchMove(id, pos);
                        break;
                    case TouchPhase.Ended:
                        OnTouchUp(id, pos);
                        break;
                    // Releases only the owning touch and ends its hover without calling OnTouchUp,
                    // so a cancelled touch never counts as a tap.
                    case TouchPhase.Canceled:
                        if (_touchId != id) break;
                        _touchId = -1;
                        if (_touchingBrick != null) _touchingBrick.OnTouchOverEnd();
                        _touchingBrick = null;
                        break;
                }
            }
        }



        void OnTouchDown(int id, Vector2 point)
        {
            // Another pointer is already held, so this one is ignored.
            if (_touchId != -1) return;
            // The claim is taken before the raycast, so a press that hits nothing still owns the
            // pointer and can hover bricks as it moves.
            _touchId = id;
            Ray ray = GetRayFromScreenPoint(point);

            bool result = Physics.Raycast(ray, out raycastHit);
            if (!result) return;
            if (raycastHit.collider == null) return;
            if (raycastHit.collider.gameObject == null) return;

            LDBrick brick = GetBrick(raycastHit.collider.gameObject);
            if (brick == null)
            {
                // Reassigning the same id copies it into _lastTouchId as well, so isMouseDown
                // reads false afterwards.
                _touchId = id;
                return;
            }
            _touchingBrick = brick;
            _touchingBrick.OnTouchOverStart();
        }

        void OnTouchMove(int id, Vector2 point)
        {
            if (_touchId != id) return;
            Ray ray = GetRayFromScreenPoint(point);

            bool result = Physics.Raycast(ray, out raycastHit);
            if (!result || raycastHit.collider == null || raycastHit.collider.gameObject == null)
            {
                if (_touchingBrick != null) _touchingBrick.OnTouchOverEnd();
                _touchingBrick = null;
                return;
            }

            LDBrick brick = GetBrick(raycastHit.collider.gameObject);
            if (brick == null)
            {
                if (_touchingBrick != null) _touchingBrick.OnTouchOverEnd();
                _touchingBrick = null;
                return;
            }

            // Moving onto a different brick ends the old hover before starting the new one;
            // staying on the same brick does not start it again.
            if (brick != _touchingBrick)
            {
                if (_touchingBrick != null) _touchingBrick.OnTouchOverEnd();
                _touchingBrick = brick;
                _touchingBrick.OnTouchOverStart();
            }
        }

        void OnTouchUp(int id, Vector2 point)
        {
            if (_touchId != id) return;
            // The claim is released first, so every early return below still frees the pointer.
            _touchId = -1;
            Ray ray = GetRayFromScreenPoint(point);


            bool result = Physics.Raycast(ray, out raycastHit);
            if (!result || raycastHit.collider == null || raycastHit.collider.gameObject == null)
            {
                if (_touchingBrick != null) _touchingBrick.OnTouchOverEnd();
                _touchingBrick = null;
                return;
            }

            // Released over something without a hovered brick, so no tap is sent.
            if (_touchingBrick == null)
            {
                _touchId = -1;
                return;
            }
            LDBrick brick = GetBrick(raycastHit.collider.gameObject);
            if (brick == null)
            {
                if (_touchingBrick != null) _touchingBrick.OnTouchOverEnd();
                _touchingBrick = null;
                return;
            }

            // The hovered brick gets its hover ended, and the tap goes to the brick under the
            // release point even though it never got OnTouchOverStart.
            if (brick != _touchingBrick)
            {
                _touchingBrick.OnTouchOverEnd();
            }

            _touchingBrick = brick;
            _touchingBrick.OnTouchUp();
            _touchingBrick = null;
        }


        /// <summary>
        /// A linear search that matches the exact colliderObject reference; it returns null when
        /// the hit object is not one of the controller's active bricks.
        /// </summary>
        LDBrick GetBrick(GameObject collider)
        {
            for (int i = 0; i < _controller.activeBricks.Count; i++)
            {
                if (_controller.activeBricks[i].colliderObject == collider)
                {
                    return _controller.activeBricks[i];
                }
            }
            return null;
        }


        /// <summary>
        /// Uses the camera passed to the constructor, so hits are measured in that camera's view.
        /// </summary>
        Ray GetRayFromScreenPoint(Vector2 point)
        {
            return _camera.ScreenPointToRay(point);
        }


        Vector2 GetMousePoint()
        {
            Vector3 result = Input.mousePosition;
            return new Vector2(result.x, result.y);
        }



    }



}
