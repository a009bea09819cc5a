/*
 * A pooled brick driven by physics. Init binds it to a controller, a list with one mesh per type,
 * and a Farseer body whose UserData points back at the brick. ChangeType must then pick the mesh
 * before shineLevel or alpha are used, because both rewrite that mesh's vertex colours.
 * UpdatePosition copies the body's pose into the transform. The two shine coroutines share one
 * handle; Remove and both fade-outs finish by setting Freeze and calling the controller's
 * ReturnBrick, and OnReleaseToPool re-arms the landing sound, which plays once per use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;

namespace LuckyDraw
{
    public class LDBrick : MonoBehaviour
    {
        public MeshFilter modelMeshFilter;
        public MeshRenderer modelMeshRenderer;

        public GameObject colliderObject;

        /// <summary>
        /// One mesh per brick type, indexed by the type's integer value. ChangeType picks from it,
        /// and the colour setters then edit the chosen mesh in place.
        /// </summary>
        List<Mesh> brickMeshList;

        [System.NonSerialized]
        public Transform effectRoot;

        [System.NonSerialized]
        public Color32 meshColor = PublicColor.luckyDrawBrickShineColor[7];

        GameObject _effect;

        Transform _modelTransform;
        Vector3 _rotationTemp = new Vector3();

        Transform _transform;
        int _collisionCount = 0;

        LuckyDrawBrickController _controller;
        Mesh _currentMesh;

        /// <summary>
        /// Shared by PlayWaveShine and GoShine, so at most one of them runs at a time. It is
        /// cleared when either finishes or when a touch stops it.
        /// </summary>
        Coroutine _waveShineCoroutine;

        LuckyDrawBrickType _cType = LuckyDrawBrickType.Gray;
        /// <summary>
        /// Set after the first landing sound and cleared only by OnReleaseToPool, so each brick
        /// plays that sound at most once between pool releases.
        /// </summary>
        bool _isCalledPlayOnGroundSfx;

        /// <summary>
        /// Static, so every brick shares it: once one brick's touch is accepted, OnTouchUp on all
        /// bricks stops selecting until this is set back to false.
        /// </summary>
        internal static bool _IS_BLOCKED_TOUCH = false;

        /// <summary>
        /// Unlit end of the shine lerp. The shineLevel setter overwrites its alpha byte with the
        /// stored alpha.
        /// </summary>
        static Color32 _blackColor = new Color32(0, 0, 0, 1);

        #region Properties

        public LuckyDrawBrickType type
        {
            get
            {
                return _cType;
            }
        }
        LDBrickState _state;
        public LDBrickState state
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
            }
        }

        FarseerPhysics.Dynamics.Body _body;
        public FarseerPhysics.Dynamics.Body body
        {
            get
            {
                return _body;
            }
        }

        /// <summary>
        /// Reads from the body. Writing moves both the transform and the body, so the two agree
        /// before the next UpdatePosition, and the transform keeps its z.
        /// </summary>
        public Vector2 Position2D
        {
            get
            {
                return _body.Position.ToV2();
            }
            set
            {
                if (_transform == null)
                {
                    _transform = transform;
                }

                Vector3 pos = new Vector3(value.x, value.y, _transform.position.z);
                _transform.position = pos;
                _body.Position = value.ToFV2();
            }
        }

        public float Degree
        {
            get
            {
                return _body.GetAngle();
            }
            set
            {
                if (_transform == null)
                {
                    _transform = transform;
                }

                Vector3 myRot = _transform.rotation.eulerAngles;
                myRot.z = _body.Rotation * Mathf.Rad2Deg;
                _transform.rotation = Quaternion.Euler(myRot);
                _body.SetAngle(value);
            }
        }

        public bool IsEnablePhysics
        {
            get
            {
                return _body.Enabled;
            }
            set
            {
                _body.Enabled = value;
            }
        }

        float _modelScale = 1f;

        /// <summary>
        /// Scales only the model child, not the brick root, so the physics body keeps its size.
        /// </summary>
        public float ModelScale
        {
            get
            {
                return _modelScale;
            }
            set
            {
                if (_modelTransform == null)
                {
                    _modelTransform = modelMeshFilter.transform;
                }

                Vector3 localScale = _modelTransform.localScale;
                localScale.x = value;
                localScale.y = value;
                localScale.z = value;
                _modelTransform.localScale = localScale;
                _modelScale = value;
            }
        }

        float _shineLevel;
        /// <summary>
        /// Lerps every vertex colour from black toward meshColor and re-applies the stored alpha.
        /// For example, 0.5 gives half of each meshColor channel, and _alpha 1 gives a = 255.
        /// Mesh.colors32 returns a copy, so the array must be written back. Needs _currentMesh from
        /// ChangeType.
        /// </summary>
        public float shineLevel
        {
            get
            {
                return _shineLevel;
            }
            set
            {
                _shineLevel = Mathf.Clamp01(value);
                Color32 color = Color32.Lerp(_blackColor, meshColor, _shineLevel);
                color.a = (byte)(_alpha * 255);
                
                var colors = _currentMesh.colors32;
                for (var i = 0; i < colors.Length; ++i)
                {
                    colors[i] = color;
                }
                _currentMesh.colors32 = colors;
            }
        }

        float _alpha = 1f;
        public float alpha
        {
            get
            {
                return _alpha;
            }
            set
            {
                // Only the alpha byte changes, so the shine colour is kept. A value of 0.5 becomes
                // (byte)127.5 = 127.
                value = Mathf.Clamp01(value);

                byte alpha = (byte)(value * 255);
                var colors = _currentMesh.colors32;
                for (var i = 0; i < colors.Length; ++i)
                {
                    colors[i].a = alpha;
                }
                _currentMesh.colors32 = colors;
                _alpha = value;
            }
        }

        #endregion

        #region Init

        /// <summary>
        /// Must run before anything touches the body. Setting UserData to this lets OnCollision
        /// recognise bricks on either side of a contact. No mesh is chosen here, so ChangeType has
        /// to follow.
        /// </summary>
        public void Init(LuckyDrawBrickController controller, List<Mesh> list, FarseerPhysics.Dynamics.Body body)
        {
            _controller = controller;
            brickMeshList = list;
            _body = body;
            _body.UserData = this;

            _transform = transform;
            _modelTransform = modelMeshFilter.transform;

            _cType = LuckyDrawBrickType.Gray;
            _body.OnCollision += OnCollision;
        }

        public void OnReleaseToPool()
        {
            _isCalledPlayOnGroundSfx = false;
        }

        /// <summary>
        /// Returns true in every branch, which lets Farseer keep the contact; the handler only
        /// decides whether to play the landing sound. A contact with a body that has no UserData
        /// returns at once.
        /// </summary>
        bool OnCollision(FarseerPhysics.Dynamics.Fixture a, FarseerPhysics.Dynamics.Fixture b, FarseerPhysics.Dynamics.Contacts.Contact c)
        {
            object o1 = a.Body.UserData;
            object o2 = b.Body.UserData;

            if (o1 == null || o2 == null)
            {
                return true;
            }

            //砖块掉落的声音
            if ((o1 is LDBrick && o2 is LDBrick))
            {
                // A brick-on-brick contact plays the sound only if the first fixture's brick is
                // falling faster than 2 units/s. Fall's -2.5 passes this check; a resting brick at
                // 0 does not.
                if (((LDBrick)o1).body.LinearVelocity.Y < -2f)
                {
                    _PlayOnGroundSfx();
                }
            }

            // A brick touching any other body that carries non-brick UserData always asks for the
            // sound.
            if (o1 is LDBrick && !(o2 is LDBrick) ||
                o2 is LDBrick && !(o1 is LDBrick))
            {
                _PlayOnGroundSfx();
            }

            return true;
        }

        void _PlayOnGroundSfx()
        {
            if (_isCalledPlayOnGroundSfx)
            {
                return;
            }

            _isCalledPlayOnGroundSfx = true;
            _controller.PlayBrickOnGroundSFX();
        }

        #endregion

        #region Functions

        /// <summary>
        /// The body drives the view: a missing or disabled body leaves the transform where it is.
        /// The transform keeps its current z, so depth offsets such as the 0.05 used while fading
        /// survive.
        /// </summary>
        public void UpdatePosition()
        {
            if (_body == null)
            {
                return;
            }

            if (!_body.Enabled)
            {
                return;
            }

            Vector3 pos = _transform.position;
            pos.x = _body.Position.X;
            pos.y = _body.Position.Y;

            if (_collisionCount < 1)
            {
                _body.SetAngle(0);
            }

            _rotationTemp = _transform.eulerAngles;
            _rotationTemp.z = _body.GetAngle();

            _transform.position = pos;
            _transform.eulerAngles = _rotationTemp;
        }

        /// <summary>
        /// The type's integer value indexes the mesh list, and values from 10 up are ignored
        /// entirely. The colour index is that value minus one, with 7 used outside 0..7. So value 5
        /// picks colour 4, and value 0 or 9 picks colour 7.
        /// </summary>
        public void ChangeType(LuckyDrawBrickType type)
        {
            int i = (int)type;
            if (i >= 10)
            {
                return;
            }

            _cType = type;

            modelMeshFilter.mesh = brickMeshList[i];
            _currentMesh = brickMeshList[i];

            i--;
            if (i < 0 || i > 7)
            {
                i = 7;
            }

            meshColor = PublicColor.luckyDrawBrickShineColor[i];
        }

        /// <summary>
        /// The touch highlight overrides any running wave or GoShine, which would otherwise keep
        /// overwriting shineLevel.
        /// </summary>
        public void OnTouchOverStart()
        {
            shineLevel = 1f;
            if (_waveShineCoroutine != null)
            {
                StopCoroutine(_waveShineCoroutine);
                _waveShineCoroutine = null;
            }
        }

        public void OnTouchOverEnd()
        {
            shineLevel = 0f;
        }

        /// <summary>
        /// Selection is accepted only in WaitTouch and only while no brick holds the static block
        /// flag. The flag is set at once, so another touch during the two-frame delay cannot also
        /// select.
        /// </summary>
        public void OnTouchUp()
        {
            shineLevel = 0f;

            if (state == LDBrickState.WaitTouch && !_IS_BLOCKED_TOUCH)
            {
                StartCoroutine(OnSelectedDelay());
                _IS_BLOCKED_TOUCH = true;
            }

            if (_waveShineCoroutine != null)
            {
                StopCoroutine(_waveShineCoroutine);
                _waveShineCoroutine = null;
            }
        }

        /// <summary>
        /// Each yield of a non-null value waits one frame, so the controller hears about the
        /// selection two frames after the touch.
        /// </summary>
        IEnumerator OnSelectedDelay()
        {
            yield return 1;
            yield return 1;
            _controller.SelectedBrickIndex(this);
        }

        /// <summary>
        /// Immediate removal: freezes the brick, returns it to the pool and then runs the callback,
        /// all within this call.
        /// </summary>
        public void Remove(Action callback)
        {
            state = LDBrickState.Freeze;
            _controller.ReturnBrick(this);
            if (callback != null)
            {
                callback();
            }
        }

        #region ScaleSmallerToFadeOut

        public void ScaleSmallerToFadeOut(Action callback)
        {
            StartCoroutine(ScaleSmallerToFadeOutCo(callback));
        }

        /// <summary>
        /// Shrinks the model from 1 to 0 with ease-out over 0.26 s. The shine reaches full within
        /// the first half: at progress 0.25 its input is 0.25 / 0.5 = 0.5, and from progress 0.5
        /// onward it stays 1.
        /// </summary>
        IEnumerator ScaleSmallerToFadeOutCo(Action callback)
        {
            state = LDBrickState.ScaleAndFadeOut;

            Vector3 pos = _transform.localPosition;
            pos.z = 0.05f;
            _transform.localPosition = pos;

            float progress = 0f;
            float duration = 0.26f;
            while (progress < 1f)
            {
                ModelScale = GameMaths.EaseOutSine(1f, 0f, progress);
                shineLevel = GameMaths.EaseOutSine(0f, 1f, (progress > 0.5f ? 1f : progress / 0.5f));

                yield return 1;

                progress += Time.deltaTime / duration;
            }

            ModelScale = 0f;
            shineLevel = 1f;

            if (callback != null)
            {
                callback();
            }

            // One frame after the callback, the visuals are reset so the pooled brick comes back
            // at scale 1, unlit and at z 0.
            yield return 1;

            pos.z = 0f;
            _transform.localPosition = pos;
            ModelScale = 1f;
            shineLevel = 0f;

            state = LDBrickState.Freeze;
            _controller.ReturnBrick(this);
        }

        #endregion
        #region Effects

        /// <summary>
        /// Holds at most one effect; further calls do nothing until ReleaseEffect. The effect is
        /// parented to the brick with a zeroed local transform, so it follows the body.
        /// </summary>
        public void AttendEffect()
        {
            if (_effect != null)
            {
                return;
            }

            // The effect is acquired by the current type and ReleaseEffect hands it back by type,
            // so release it before ChangeType alters the type.
            _effect = _controller.luckyDrawManager.resources.AcquireEffect(type);

            if (_effect == null)
            {
                return;
            }

            Transform nTransform = _effect.transform;
            nTransform.parent = _transform;
            nTransform.localPosition = Vector3.zero;
            nTransform.localEulerAngles = Vector3.zero;
            nTransform.localScale = Vector3.one;
        }
        public void AttendEffect(GameObject e)
        {
            if (_effect != null)
            {
                return;
            }

            _effect = e;

            Transform nTransform = _effect.transform;
            nTransform.parent = _transform;
            nTransform.localPosition = Vector3.zero;
            nTransform.localEulerAngles = Vector3.zero;
            nTransform.localScale = Vector3.one;
        }

        public void PlayEffect()
        {
            if (_effect == null)
            {
                return;
            }
            _effect.SetActive(true);
        }

        public void StopEffect()
        {
            if (_effect == null)
            {
                return;
            }
            _effect.SetActive(false);
        }

        public void ReleaseEffect()
        {
            if (_effect == null)
            {
                return;
            }

            _controller.luckyDrawManager.resources.ReleaseEffect(type, _effect);
            _effect = null;
        }

        /// <summary>
        /// Only forgets the reference. The object is not handed back to the resources and stays
        /// parented under this brick.
        /// </summary>
        public void ReleaseEffect(GameObject e)
        {
            if (_effect == null)
            {
                return;
            }

            _effect = null;
        }

        #endregion

        #region Color Effects

        public void PlayWaveShine()
        {
            if (_waveShineCoroutine != null)
            {
                return;
            }

            _waveShineCoroutine = StartCoroutine(PlayWaveShineCo());
        }

        /// <summary>
        /// Rises from 0 to 1 over 0.02 s, holds for shortWait0002, then falls back over 0.02 s. At
        /// 60 fps one frame adds about 0.83 to progress, so each ramp shows 0 and then 0.83 before
        /// snapping to its end value.
        /// </summary>
        IEnumerator PlayWaveShineCo()
        {
            float progress = 0f;
            float duration = 0.02f;

            shineLevel = 0f;

            while (progress < 1f)
            {
                shineLevel = GameMaths.Linear(0f, 1f, progress);
                yield return 1;
                progress += Time.deltaTime / duration;
            }

            shineLevel = 1f;

            yield return CoroutineReturnHelper.shortWait0002;

            progress = 0f;

            while (progress < 1f)
            {
                shineLevel = GameMaths.Linear(1f, 0f, progress);
                yield return 1;
                progress += Time.deltaTime / duration;
            }

            shineLevel = 0f;
            // Clearing the handle lets the next PlayWaveShine or GoShine start.
            _waveShineCoroutine = null;
        }

        public void GoShine(float target, float duration)
        {
            if (_waveShineCoroutine != null)
            {
                return;
            }

            _waveShineCoroutine = StartCoroutine(GoShineCo(target, duration));
        }

        /// <summary>
        /// Starts from the current shine, so a GoShine begun partway through a fade continues from
        /// that level.
        /// </summary>
        IEnumerator GoShineCo(float target, float duration)
        {
            float progress = 0f;
            var startShine = shineLevel;

            while (progress < 1f)
            {
                shineLevel = GameMaths.Linear(startShine, target, progress);
                yield return 1;
                progress += Time.deltaTime / duration;
            }

            shineLevel = target;
            _waveShineCoroutine = null;
        }
        #endregion

        #region ScaleAndFadeOut

        public void ScaleAndFadeOut(Action callback)
        {
            StartCoroutine(ScaleAndFadeOutCo(callback));
        }

        /// <summary>
        /// Uses the controller's alpha material while the alpha fades and restores the no-alpha
        /// material before pooling. Over 0.2 s the model grows from 1 to 1.4 with ease-out, the
        /// alpha drops from 1 to 0 with ease-in, and the shine rises from 0 to 1.
        /// </summary>
        IEnumerator ScaleAndFadeOutCo(Action callback)
        {
            state = LDBrickState.ScaleAndFadeOut;

            modelMeshRenderer.sharedMaterial = _controller.brickAlphaMat;

            Vector3 pos = _transform.localPosition;
            pos.z = 0.05f;
            _transform.localPosition = pos;

            float progress = 0f;
            float duration = 0.2f;
            while (progress < 1f)
            {
                ModelScale = GameMaths.EaseOutSine(1f, 1.4f, progress);
                alpha = GameMaths.EaseInSine(1f, 0f, progress);
                shineLevel = GameMaths.EaseOutSine(0f, 1f, progress);

                yield return 1;

                progress += Time.deltaTime / duration;
            }

            ModelScale = 1.4f;
            alpha = 0f;
            shineLevel = 1f;

            if (callback != null)
            {
                callback();
            }

            yield return 1;

            pos.z = 0f;
            _transform.localPosition = pos;

            ModelScale = 1f;
            alpha = 1f;
            shineLevel = 0f;

            modelMeshRenderer.sharedMaterial = _controller.brickNoAlphaMat;

            state = LDBrickState.Freeze;
            _controller.ReturnBrick(this);
        }

        /// <summary>
        /// Replaces the velocity with a downward 2.5, which is past OnCollision's -2 threshold for
        /// the brick-on-brick sound.
        /// </summary>
        public void Fall()
        {
            body.LinearVelocity = new FVector2(0f, -2.5f);
        }

        #endregion

        #endregion
    }
}
