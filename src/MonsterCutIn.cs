/*
 * Drives a Spine monster model during a cut-in. InitCutScene must run first: it reads the sibling
 * MonsterPrefabData into the fields every later call uses, resets the skeleton's local transform
 * and applies the prefab's scale. Idle and attack playback pick a Spine animation by enum name,
 * and the attack coroutine returns to idle once its clip ends. FadeOut tweens an "_Alpha" float on
 * per-renderer materials and can fire one callback partway through and another when it finishes.
 */
using System.Collections;
using System.Collections.Generic;
using Spine;
using UnityEngine;
using UnityEngine.UI;

public class MonsterCutIn : MonoBehaviour
{
    private SimpleCallback _attackEventCallback;
    private MonsterPrefabData _prefabData;

    public Transform hitPoint;

    public Transform lockPoint;

    public Transform hpUIPoint;

    public List<GameObject> subHPUIList;

    public List<GameObject> subHitPointList;

    public List<GameObject> subLockPointList;

    private SkeletonAnimation _animator;

    public float cutInScaling = 1f;

    private List<Renderer> _rendererList;

    private List<Material> _materialList;

    private List<Material> _sharedMaterialList;

    private ParticleResizeScript _particleResizeScript;

    /// <summary>
    /// Copies references out of MonsterPrefabData. The tweened list comes from Renderer.material,
    /// which in Unity gives each renderer its own material instance, so fading changes only this
    /// monster; the shared materials go to ApplyShader instead.
    /// </summary>
    private void _GetPrefabData()
    {
        _prefabData = GetComponent<MonsterPrefabData>();
        _rendererList = _prefabData.rendererList;
        _materialList = MHExtension.Select<Renderer, Material>(_rendererList, renderer => renderer.material);
        _sharedMaterialList = _prefabData.sharedMaterialList;
        _animator = _prefabData.skeletonAnimation;
        cutInScaling = _prefabData.cutInScaling;
        hitPoint = _prefabData.goHitPoint.transform;
        lockPoint = _prefabData.goLockPoint.transform;
        hpUIPoint = _prefabData.goHPUIPoint.transform;
        subHitPointList = _prefabData.subHitPointList;
        subLockPointList = _prefabData.subLockPointList;
        subHPUIList = _prefabData.subHPUIList;

        ApplyShader();
    }

    public void InitCutScene()
    {
        _GetPrefabData();
        ClearAnimationTransform();
        SetScale(cutInScaling);
    }

    /// <summary>
    /// Zeroes the skeleton object's local position and rotation and gives it unit scale, so the
    /// only scaling left is the uniform one SetScale puts on the root.
    /// </summary>
    private void ClearAnimationTransform()
    {
        var skeletonAnimation = _prefabData.skeletonAnimation;
        var tf = skeletonAnimation.gameObject.transform;
        tf.localPosition = Vector3.zero;
        tf.localEulerAngles = Vector3.zero;
        tf.localScale = Vector3.one;
    }

    public void SetScale(float scale)
    {
        gameObject.transform.localScale = Vector3.one * scale;
    }

    /// <summary>
    /// Compares every animation name in the skeleton data with the enum's ToString; if several
    /// match, the last one wins, and null means no such clip.
    /// </summary>
    private Spine.Animation GetAnimationClip(EnemyAnimation name)
    {
        Spine.Animation result = null;
        var animations = _animator.skeleton.Data.Animations;
        foreach (var a in animations)
            if (string.Equals(a.Name, name.ToString()))
                result = a;

        return result;
    }

    private void PlayAnimation(EnemyAnimation name)
    {
        _animator.AnimationName = name.ToString();
    }

    private void StopAllAnimationCoroutines()
    {
        StopCoroutine(_PlayIdle());
        StopCoroutine(_PlayAttack());
    }

    public void StartPlayIdle()
    {
        StopAllAnimationCoroutines();
        StartCoroutine(_PlayIdle());
    }

    /// <summary>
    /// Prefers idle; if it is missing and idle_B exists, plays the value from Rand.Range(1, 2) cast
    /// to EnemyAnimation; if both are missing, plays idle_A.
    /// </summary>
    private IEnumerator _PlayIdle()
    {
        var clip = GetAnimationClip(EnemyAnimation.idle);
        if (clip == null)
        {
            clip = GetAnimationClip(EnemyAnimation.idle_B);
            if (clip == null)
            {
                clip = GetAnimationClip(EnemyAnimation.idle_A);
                PlayAnimation(EnemyAnimation.idle_A);
            }
            else
            {
                var ea = (EnemyAnimation)Rand.Range(1, 2);
                clip = GetAnimationClip(ea);
                PlayAnimation(ea);
            }
        }
        else
        {
            PlayAnimation(EnemyAnimation.idle);
        }

        yield return 0;
    }

    public void StartPlayAttack(SimpleCallback callback = null)
    {
        StopAllAnimationCoroutines();
        StartCoroutine(_PlayAttack(callback));
    }

    /// <summary>
    /// With an attack clip, the callback is stored in _attackEventCallback rather than called here,
    /// and the coroutine waits the clip's Duration in seconds; without a clip the callback runs at
    /// once. Both paths end in idle.
    /// </summary>
    private IEnumerator _PlayAttack(SimpleCallback callback = null)
    {
        var clip = GetAnimationClip(EnemyAnimation.attack);
        if (clip != null)
        {
            _attackEventCallback = callback;
            PlayAnimation(EnemyAnimation.attack);
            yield return new WaitForSeconds(clip.Duration);
        }
        else
        {
            if (callback != null) callback.SendCallback();
        }

        StartPlayIdle();
    }

    public void FadeOut(SimpleCallback callback = null, float percent = 0f, SimpleCallback precentCallback = null)
    {
        StartCoroutine(_FadeOut(callback, percent, precentCallback));
    }

    /// <summary>
    /// Waits for the whole 1 to 0 tween, so the completion callback runs after alpha has been set
    /// to 0.
    /// </summary>
    private IEnumerator _FadeOut(SimpleCallback callback = null, float percent = 0f,
        SimpleCallback precentCallback = null)
    {
        yield return StartCoroutine(TweenAlpha(1, 0, AnimationTime.EnemyFadeOutDuration, percent, precentCallback));
        if (callback != null) callback.SendCallback();
    }

    /// <summary>
    /// Each frame alpha is from + (to - from) * eased fraction, using GameMaths.EaseOutSine of
    /// elapsed/duration. The mid-way callback fires once, on the first frame where elapsed/duration
    /// reaches callbackPercent. For example, with duration 0.5 and callbackPercent 0.5 it fires on
    /// the first frame at 0.25 s or later; with the default 0 it fires on the first frame.
    /// </summary>
    private IEnumerator TweenAlpha(float from, float to, float duration, float callbackPercent = 0f,
        SimpleCallback callback = null)
    {
        var percentPlayCallback = callbackPercent;
        var isPlayCallback = false;
        var time = 0f;
        var percent = 0f;
        while (time < duration)
        {
            percent = GameMaths.EaseOutSine(0, 1, time / duration);

            if (!isPlayCallback && time / duration >= percentPlayCallback)
            {
                if (callback != null) callback.SendCallback();
                isPlayCallback = true;
            }

            for (var i = 0; i < _materialList.Count; i++)
                _materialList[i].SetFloat("_Alpha", from + (to - from) * percent);

            time += Time.deltaTime;
            yield return 1;
        }

        // The loop exits before elapsed reaches duration, so this sets the exact end value; if
        // duration is 0 or less, only this runs.
        for (var i = 0; i < _materialList.Count; i++)
            _materialList[i].SetFloat("_Alpha", to);
    }

    private void ApplyShader()
    {
        foreach (var material in _sharedMaterialList)
            GameTools.ApplyShader(material);
    }
}
