/*
 * Runs the lucky-draw turntable. It plays the startup Animation and moves to WaitSelection once it
 * stops, spins the panel, and plays staggered light animations on the stones. Each frame Update
 * adds angular acceleration to the velocity and the velocity to the panel's local Y angle.
 * StartRotatePanel replaces any running MakeSpeedTo coroutine, which sets the acceleration that
 * pulls the velocity toward a target. PlayStoneLightAnimation samples one clip on each light after
 * a small random delay and shows the matching shock wave while its clip runs.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

namespace LuckyDraw
{
    public class LDTurnTable : MonoBehaviour
    {

        public AnimationClip turnTableAnimationClip, stoneLightAnimationClip;

        public GameObject self;
        public GameObject panel;
        public GameObject[] stones, stoneAnimationLights, stoneShockWaves;

        public GameObject bgParticle, bgLight;

        public LuckyDrawFriendPointTrail friendPointTrails;

        public MeshRenderer[] childsRenderer;

        public MeshFilter[] childsMeshes;

        public Material useMaterial;



        Transform _panelTransform;

        /// <summary>
        /// Writes wrap the angle into [0, 360): 725 steps to 365 and then 5, and -30 becomes 330.
        /// </summary>
        float _panelAngle
        {
            get
            {
                return _panelTransform.localEulerAngles.y;
            }
            set
            {
                for (; value >= 360; value -= 360) { }
                for (; value < 0; value += 360) { }
                Vector3 ea = _panelTransform.localEulerAngles;
                ea.y = value;
                _panelTransform.localEulerAngles = ea;
            }
        }

        float _panelAngularVelocity;
        float _panelAngularAcc;


        Coroutine _panelRotateCoroutine;


        TurnTableState _state;
        public TurnTableState state
        {
            get
            {
                return _state;
            }
            // Entering StartUpAnimation plays the default clip of the Animation component on self,
            // so that component must exist.
            set
            {
                if (_state == value) return;

                switch (value)
                {
                    case TurnTableState.StartUpAnimation:
                        self.GetComponent<Animation>().Play();
                        break;
                }
                _state = value;
            }
        }



        void Awake()
        {
            // Set directly, so no animation plays on Awake.
            _state = TurnTableState.Idle;
            _panelTransform = panel.transform;
            _panelRotateCoroutine = null;
        }

        void Update()
        {
            if (state == TurnTableState.StartUpAnimation)
            {
                if (!self.GetComponent<Animation>().isPlaying)
                {
                    state = TurnTableState.WaitSelection;
                }
            }
            // Velocity is updated first, so the angle step uses the new velocity, in degrees per
            // second.
            _panelAngularVelocity += _panelAngularAcc * Time.deltaTime;
            _panelAngle += _panelAngularVelocity * Time.deltaTime;
        }

        public void StartRotatePanel(float speed, float duration)
        {
            // Stops the previous coroutine so two of them never fight over the acceleration.
            if (_panelRotateCoroutine != null)
            {
                StopCoroutine(_panelRotateCoroutine);
                _panelRotateCoroutine = null;
            }
            _panelRotateCoroutine = StartCoroutine(MakeSpeedTo(speed, duration));
        }

        IEnumerator MakeSpeedTo(float target, float duration)
        {


            while (target != _panelAngularVelocity)
            {
                // Acceleration is recomputed each frame from the remaining gap, so the gap shrinks
                // by a fraction each frame rather than closing linearly. For example, going from 0
                // to 100 over a duration of 1 with steps of 0.02: the first acceleration is 100,
                // the velocity becomes 2, and the next acceleration is 98.
                _panelAngularAcc = (target - _panelAngularVelocity) / (duration);
                yield return 1;
                // Because the gap only shrinks by a fraction each frame, this snap within 0.2 is
                // what ends the loop and clears the acceleration.
                if (Mathf.Abs(_panelAngularVelocity - target) < 0.2f)
                {
                    _panelAngularVelocity = target;
                    _panelAngularAcc = 0;
                }
            }
            _panelRotateCoroutine = null;
        }

        public void SetFromStartUpAnimation(float time)
        {
            turnTableAnimationClip.SampleAnimation(self, time);
        }

        public void ShowStone()
        {
            // With no stones there is nothing to show.
            if (stones.Length <= 0) return;
            for (int i = 0; i < stones.Length; i++)
            {
                stones[i].SetActive(true);
            }
        }

        public void PlayStoneLightAnimation()
        {
            if (stoneAnimationLights == null || stoneAnimationLights.Length <= 0) return;
            StartCoroutine(PlayStoneLightAnimationCo());
        }

        IEnumerator PlayStoneLightAnimationCo()
        {



            bool isFinish = false;

            float t = 0;
            // Each light gets its own start delay, equal to Rand.Value(Rand.NORMAL) times 0.06.
            float[] st = new float[stoneAnimationLights.Length];
            float d = stoneLightAnimationClip.length;
            for (int i = 0; i < st.Length; i++)
            {
                st[i] = Rand.Value(Rand.NORMAL) * 0.06f;
            }

            while (!isFinish)
            {
                isFinish = true;
                for (int i = 0; i < stoneAnimationLights.Length; i++)
                {
                    // The light's local time; for example, with a delay of 0.03 and t of 0.05, the
                    // clip is sampled at 0.02.
                    float ct = t - st[i];

                    if (ct > 0 && ct <= d)
                    {
                        stoneLightAnimationClip.SampleAnimation(stoneAnimationLights[i], ct);
                        // Uses the same index as stoneAnimationLights, so stoneShockWaves needs at
                        // least as many entries.
                        if (!stoneShockWaves[i].activeSelf)
                        {
                            stoneShockWaves[i].SetActive(true);
                        }
                    }

                    // The loop ends only when every light's local time has reached the clip length
                    // d.
                    if (ct < d) isFinish = false;
                }
                yield return 1;
                t += Time.deltaTime;
            }
            // All shock waves are hidden together once every light has finished.
            for (int i = 0; i < stoneShockWaves.Length; i++)
            {
                stoneShockWaves[i].SetActive(false);
            }

        }

    }
}
