/*
 * Holds shared, preallocated coroutine yield instructions, so coroutines can yield these objects
 * instead of constructing a new wait each time. All fields are static and are created once, when
 * the class is first initialised. A WaitForSeconds only carries its duration, so one instance can
 * be yielded again and again by any coroutine.
 */
using UnityEngine;

public class CoroutineReturnHelper
{
    /// <summary>
    /// The wait length is the constructor argument, in seconds scaled by Time.timeScale:
    /// shortWait0650 waits 6.5 s, shortWait0125 waits 1.25 s and shortWait00115 waits 0.115 s.
    /// </summary>
    public static WaitForSeconds shortWait0650 = new WaitForSeconds(6.5f);
    public static WaitForSeconds shortWait0600 = new WaitForSeconds(6f);
    public static WaitForSeconds shortWait0550 = new WaitForSeconds(5.5f);
    public static WaitForSeconds shortWait0500 = new WaitForSeconds(5f);
    public static WaitForSeconds shortWait0400 = new WaitForSeconds(4f);
    public static WaitForSeconds shortWait0300 = new WaitForSeconds(3.5f);
    public static WaitForSeconds shortWait0350 = new WaitForSeconds(3f);
    public static WaitForSeconds shortWait0265 = new WaitForSeconds(2.65f);
    public static WaitForSeconds shortWait0250 = new WaitForSeconds(2.5f);
    public static WaitForSeconds shortWait0220 = new WaitForSeconds(2.2f);
    public static WaitForSeconds shortWait0200 = new WaitForSeconds(2f);
    public static WaitForSeconds shortWait0190 = new WaitForSeconds(1.9f);
    public static WaitForSeconds shortWait0180 = new WaitForSeconds(1.8f);
    public static WaitForSeconds shortWait0170 = new WaitForSeconds(1.7f);
    public static WaitForSeconds shortWait0160 = new WaitForSeconds(1.6f);
    public static WaitForSeconds shortWait0150 = new WaitForSeconds(1.5f);
    public static WaitForSeconds shortWait0130 = new WaitForSeconds(1.3f);
    public static WaitForSeconds shortWait0125 = new WaitForSeconds(1.25f);
    public static WaitForSeconds shortWait0120 = new WaitForSeconds(1.2f);
    public static WaitForSeconds shortWait0110 = new WaitForSeconds(1.1f);
    public static WaitForSeconds shortWait0108 = new WaitForSeconds(1.08f);
    /// <summary>
    /// Several coroutines may yield this same instance at once; each one measures its own wait from
    /// the moment it yields.
    /// </summary>
    public static WaitForSeconds shortWait0100 = new WaitForSeconds(1f);
    public static WaitForSeconds shortWait0090 = new WaitForSeconds(0.9f);
    public static WaitForSeconds shortWait0085 = new WaitForSeconds(0.85f);
    public static WaitForSeconds shortWait0080 = new WaitForSeconds(0.8f);
    public static WaitForSeconds shortWait0075 = new WaitForSeconds(0.75f);
    public static WaitForSeconds shortWait0070 = new WaitForSeconds(0.7f);
    public static WaitForSeconds shortWait0065 = new WaitForSeconds(0.65f);
    public static WaitForSeconds shortWait0060 = new WaitForSeconds(0.6f);
    public static WaitForSeconds shortWait0050 = new WaitForSeconds(0.5f);
    public static WaitForSeconds shortWait0045 = new WaitForSeconds(0.45f);
    public static WaitForSeconds shortWait0040 = new WaitForSeconds(0.4f);
    public static WaitForSeconds shortWait0035 = new WaitForSeconds(0.35f);
    public static WaitForSeconds shortWait0030 = new WaitForSeconds(0.3f);
    public static WaitForSeconds shortWait0025 = new WaitForSeconds(0.25f);
    public static WaitForSeconds shortWait0023 = new WaitForSeconds(0.23f);
    public static WaitForSeconds shortWait0020 = new WaitForSeconds(0.2f);
    public static WaitForSeconds shortWait0015 = new WaitForSeconds(0.15f);
    public static WaitForSeconds shortWait0012 = new WaitForSeconds(0.12f);
    public static WaitForSeconds shortWait00115 = new WaitForSeconds(0.115f);
    /// <summary>
    /// A coroutine resumes at most once per frame, so waits shorter than a frame end on the next
    /// frame that starts after the time has passed.
    /// </summary>
    public static WaitForSeconds shortWait0010 = new WaitForSeconds(0.1f);
    public static WaitForSeconds shortWait0008 = new WaitForSeconds(0.08f);
    public static WaitForSeconds shortWait0007 = new WaitForSeconds(0.07f);
    public static WaitForSeconds shortWait0006 = new WaitForSeconds(0.06f);
    public static WaitForSeconds shortWait0005 = new WaitForSeconds(0.05f);
    public static WaitForSeconds shortWait0004 = new WaitForSeconds(0.04f);
    public static WaitForSeconds shortWait0003 = new WaitForSeconds(0.03f);
    public static WaitForSeconds shortWait0002 = new WaitForSeconds(0.02f);
    public static WaitForSeconds shortWait0001 = new WaitForSeconds(0.01f);

    /// <summary>
    /// Resumes the coroutine after the next physics step, for code that must run in step with
    /// FixedUpdate.
    /// </summary>
    public static WaitForFixedUpdate shortWaitFU = new WaitForFixedUpdate();
    /// <summary>
    /// Resumes after the current frame has finished rendering, before the next frame begins.
    /// </summary>
    public static WaitForEndOfFrame shortWaitEF = new WaitForEndOfFrame();

    /// <summary>
    /// AnimationTime.LoadingDialogFadeInTime is read once, during static initialisation, so a later
    /// change to that value does not alter this cached wait.
    /// </summary>
    public static WaitForSeconds shortWaitLDFI = new WaitForSeconds(AnimationTime.LoadingDialogFadeInTime);

    /// <summary>
    /// The enemy skill subtitle duration is likewise captured once, when this class initialises.
    /// </summary>
    public static WaitForSeconds shortWaitESSD = new WaitForSeconds(AnimationTime.EnemySkillSubtitleDuration);
}
