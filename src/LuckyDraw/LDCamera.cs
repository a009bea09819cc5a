/*
 * Moves a camera rig through two animation clips by sampling them frame by frame, and fades a mask
 * mesh over the view by writing its vertex colors. Setting state to StartUpAnimation or
 * DiamondAnimation resets progress and samples the first frame at once. Update then keeps sampling
 * until progress passes the clip length, and the state moves to WaitSelection. The mask color and
 * alpha setters share one cached mesh and color array, and each rewrites every vertex using the
 * stored value of the other. The two tween coroutines animate the mask through those setters and
 * must be started with StartCoroutine.
 */
using UnityEngine;
using System.Collections;

namespace LuckyDraw
{
    public class LDCamera : MonoBehaviour
    {

        public AnimationClip cameraAnimationClip1, cameraAnimationClip2;

        public GameObject self;
        public Camera cameraInstance;
        public MeshFilter cameraMask;

        /// <summary>
        /// Taken from cameraMask.mesh the first time either mask property is set; Unity hands back
        /// a per-object mesh instance, so vertex color edits stay on this mask.
        /// </summary>
        Mesh _cameraMaskMesh;
        Color32[] _cameraMaskColorArray;
        Color32 _cameraMaskColor;
        internal Color32 cameraMaskColor
        {
            get
            {
                return _cameraMaskColor;
            }
            set
            {
                // Lazy setup, repeated in the alpha setter, so whichever property is set first
                // creates the mesh and the array.
                if (_cameraMaskMesh == null)
                {
                    _cameraMaskMesh = cameraMask.mesh;
                    _cameraMaskColorArray = new Color32[_cameraMaskMesh.vertexCount];
                }
                for (int i = 0; i < _cameraMaskColorArray.Length; i++)
                {
                    _cameraMaskColorArray[i].r = value.r;
                    _cameraMaskColorArray[i].g = value.g;
                    _cameraMaskColorArray[i].b = value.b;
                    // The alpha byte always comes from _cameraMaskAlpha and the incoming color's
                    // own alpha is ignored; for example, an alpha of 0.5 gives 127.5, which the
                    // cast truncates to 127.
                    _cameraMaskColorArray[i].a = (byte)(_cameraMaskAlpha * 255);
                }
                _cameraMaskMesh.colors32 = _cameraMaskColorArray;
                cameraMask.mesh = _cameraMaskMesh;
                _cameraMaskColor = value;
            }
        }
        float _cameraMaskAlpha = 1f;
        internal float cameraMaskAlpha
        {
            get
            {
                return _cameraMaskAlpha;
            }
            set
            {

                // A positive alpha re-enables the mask before its colors are written, and an alpha
                // of 0 or less hides the mask object once the write is done.
                if (value > 0)
                {
                    cameraMask.gameObject.SetActive(true);
                }
                if (_cameraMaskMesh == null)
                {
                    _cameraMaskMesh = cameraMask.mesh;
                    _cameraMaskColorArray = new Color32[_cameraMaskMesh.vertexCount];
                }
                for (int i = 0; i < _cameraMaskColorArray.Length; i++)
                {
                    _cameraMaskColorArray[i].r = _cameraMaskColor.r;
                    _cameraMaskColorArray[i].g = _cameraMaskColor.g;
                    _cameraMaskColorArray[i].b = _cameraMaskColor.b;
                    _cameraMaskColorArray[i].a = (byte)(value * 255);
                }
                _cameraMaskMesh.colors32 = _cameraMaskColorArray;
                cameraMask.mesh = _cameraMaskMesh;
                _cameraMaskAlpha = value;
                if (value <= 0)
                {
                    cameraMask.gameObject.SetActive(false);
                }
            }
        }

        float progress;

        LDCameraState _state;
        public LDCameraState state
        {
            get
            {
                return _state;
            }
            set
            {
                // Assigning the current state again does nothing, so a running animation is not
                // restarted.
                if (_state == value)
                {
                    return;
                }

                switch (value)
                {
                    // Resetting progress and sampling at once applies the clip's first pose in the
                    // same frame the state changes.
                    case LDCameraState.StartUpAnimation:
                        progress = 0f;
                        UpdateStartUpAnimation();
                        break;
                    case LDCameraState.DiamondAnimation:
                        progress = 0f;
                        UpdateDiamondAnimation();
                        break;
                }
                _state = value;
            }
        }



        void Awake()
        {
            // Sets the field directly, so the setter's reset logic does not run. The mask then
            // starts black and fully opaque, covering the view until its alpha is tweened down.
            // The 1 in the color is ignored because the setter takes alpha from _cameraMaskAlpha.
            _state = LDCameraState.Idle;
            cameraMaskColor = new Color32(0, 0, 0, 1);
            cameraMaskAlpha = 1;
        }

        void Update()
        {
            switch (state)
            {
                case LDCameraState.StartUpAnimation:
                    UpdateStartUpAnimation();
                    break;
                case LDCameraState.DiamondAnimation:
                    UpdateDiamondAnimation();
                    break;
            }
        }


        void UpdateStartUpAnimation()
        {
            // For example, with a clip length of 1.0 and steps of 0.3, the poses at 0, 0.3, 0.6
            // and 0.9 are sampled, then progress reaches 1.2 and the state moves to WaitSelection.
            if (progress > cameraAnimationClip1.length)
            {
                state = LDCameraState.WaitSelection;
            }
            else
            {
                SetFromStartUpAnimation(progress);
                progress += Time.deltaTime;
            }
        }

        /// <summary>
        /// Public, so other code can scrub the startup clip to any time without going through the
        /// state machine.
        /// </summary>
        public void SetFromStartUpAnimation(float prog)
        {
            cameraAnimationClip1.SampleAnimation(self, prog);
        }

        void UpdateDiamondAnimation()
        {
            if (progress > cameraAnimationClip2.length)
            {
                state = LDCameraState.WaitSelection;
            }
            else
            {
                SetFromDiamondAnimation(progress);
                progress += Time.deltaTime;
            }
        }

        void SetFromDiamondAnimation(float prog)
        {
            cameraAnimationClip2.SampleAnimation(self, prog);
        }



        /// <summary>
        /// Progress grows by deltaTime/duration each frame; at 60 fps with a duration of 0.5 that
        /// is about 0.033 per step, or roughly 30 frames. A duration of 0 pushes progress past 1
        /// after the first frame. The final assignment snaps exactly to the target, and alpha is
        /// left as it was.
        /// </summary>
        public IEnumerator TweenCameraMaskColor(Color32 target, float duration)
        {
            // This local progress hides the field of the same name, so tweens don't disturb the
            // clip sampling.
            float progress = 0;
            Color32 start = cameraMaskColor;
            Color32 current = start;
            while (progress < 1)
            {
                current.r = (byte)GameMaths.Linear(start.r, target.r, progress);
                current.g = (byte)GameMaths.Linear(start.g, target.g, progress);
                current.b = (byte)GameMaths.Linear(start.b, target.b, progress);
                cameraMaskColor = current;
                // Yielding any value just waits one frame.
                yield return 1f;
                progress += Time.deltaTime / duration;
            }
            current.r = target.r;
            current.g = target.g;
            current.b = target.b;
            cameraMaskColor = current;
        }

        /// <summary>
        /// Runs through the cameraMaskAlpha setter, so reaching 0 deactivates the mask object and
        /// any positive value shows it again.
        /// </summary>
        public IEnumerator TweenCameraMaskAlpha(float target, float duration)
        {
            float progress = 0;
            float start = cameraMaskAlpha;
            while (progress < 1)
            {
                cameraMaskAlpha = GameMaths.Linear(start, target, progress);
                yield return 1f;
                progress += Time.deltaTime / duration;
            }
            cameraMaskAlpha = target;
        }


    }
}
