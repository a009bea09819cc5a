using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using System;

namespace AntiCheatTools.CheatDetection
{
    /// <summary>
    /// Singleton MonoBehaviour that raises static events for four kinds of cheat. All speed and
    /// assembly state is static, so it is shared with any duplicate component and outlives a
    /// destroyed instance.
    /// </summary>
    public class CheatDetector : MonoBehaviour
    {
        private static CheatDetector sInstance;

        public delegate void CheatDetectedHandler(object cheatedObject);
        public static event CheatDetectedHandler OnDetectMemoryModification;
        public static event CheatDetectedHandler OnDetectPreferencesForging;
        public static event CheatDetectedHandler OnDetectSpeedModifications;
        public static event CheatDetectedHandler OnDetectAssemblyInjections;

        /// <summary>
        /// Gates every Debug log in this class, including the warnings raised when an event has no
        /// listeners.
        /// </summary>
        public static bool sDebugging = true;

        // Speed Modifcation Detection
        private static long sEnviromentTicksStart = Environment.TickCount * TimeSpan.TicksPerMillisecond;
        /// <summary>
        /// Baselines for the speed check. Update compares how far the wall clock and
        /// Environment.TickCount have moved since these values were taken.
        /// </summary>
        private static long sTicksStart = DateTime.UtcNow.Ticks;
        private static int sToleranceCount = 0;
        private static int sResetCount = 0;
        private double time;
        private double timeR2;
        private double timeR3;

        // Assembly Injection Detection
        private static List<Assembly> sAssemblies = new List<Assembly>();

        [SerializeField]
        private bool mDetectMemoryModification = true;
        [SerializeField]
        private bool mDetectPreferencesForging = true;
        [SerializeField]
        private bool mDetectSpeedModifications = true;
        [SerializeField]
        private bool mDetectAssemblyInjections = true;
        [SerializeField]
        private int mMaxToleranceCount = 60;

        /// <summary>
        /// The first instance becomes the singleton. It also takes the assembly snapshot that later
        /// checks treat as the trusted baseline.
        /// </summary>
        private void Awake()
        {
            if (sInstance == null)
            {
                sInstance = this;

                DontDestroyOnLoad(gameObject);

                // Assembly Injection Detection
                sAssemblies = MHExtension.ToList(AppDomain.CurrentDomain.GetAssemblies());
            }
            else
            {
                if(sDebugging)
                {
                    Debug.LogError("CheatDetector: A instance of CheatDetector already exists on " + sInstance.gameObject + "! This copy on " + gameObject + " will be deleted!");
                }

                // Only this component is destroyed, not its GameObject, so other components on a
                // duplicate object survive.
                Destroy(this);
            }
        }

        private void OnEnable()
        {
            if (mDetectSpeedModifications)
            {
                // Rebaselines the clocks so time spent disabled is not measured as a speed change.
                ResetSpeedDetectionData();
            }

            if (mDetectAssemblyInjections)
            {
                // Scans before subscribing, so assemblies loaded between Awake and this call are
                // still reported.
                CheckCurrentAssemblies();
                AppDomain.CurrentDomain.AssemblyLoad += OnAssemblyLoaded;
            }
        }

        private void OnDisable()
        {
            if (mDetectAssemblyInjections)
            {
                AppDomain.CurrentDomain.AssemblyLoad -= OnAssemblyLoaded;
            }
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            if(pauseStatus == false)
            { 
                // Rebaselines on resume so time spent paused does not skew the clock ratio.
                ResetSpeedDetectionData();
            }
        }

        private void OnApplicationFocus(bool focusState)
        {
            if (focusState == false)
            {
                // Rebaselines when focus is lost.
                ResetSpeedDetectionData();
            }
        }

        private void Update()
        {
            if (mDetectSpeedModifications)
            {
                // This is the ratio of wall-clock ticks to TickCount ticks since the last reset.
                // For example, 2000 ms of wall clock over 1000 ms of TickCount gives 2.0.
                time = (double)(DateTime.UtcNow.Ticks - sTicksStart) / (Environment.TickCount * TimeSpan.TicksPerMillisecond - sEnviromentTicksStart);
                timeR2 = Math.Round(time, 2);
                timeR3 = Math.Round(time, 3);

                // A frame is out of band only when both roundings agree. For example, 0.98 is
                // flagged, but 1.004 rounds to 1.00 and 1.004 and is not.
                if ((timeR2 <= 0.99 && timeR3 < 0.999) || (timeR2 >= 1.01 && timeR3 > 1.001))
                {
                    // The counter goes up on each out-of-band frame and down on each in-band
                    // frame. The event fires only after it passes mMaxToleranceCount (60 by
                    // default) net frames, and then the counter starts again from zero.
                    if (++sToleranceCount > mMaxToleranceCount)
                    {
                        sToleranceCount = 0;
                        DetectSpeedModifications(timeR3);
                    }
                }
                else
                {
                    sToleranceCount = Mathf.Max(sToleranceCount - 1, 0);
                }

                sResetCount++;

                // Rebaselines every 1800 Update calls, which is about 30 seconds at 60 fps.
                if (sResetCount > 1800)
                {
                    ResetSpeedDetectionData();
                }
            }
        }

        /// <summary>
        /// If the instance of the CheatDetector is created and the state of the cheatdetector is set to true memory modification will be cheked.
        /// </summary>
        /// <value><c>true</c> if is detecting memory modifcation; otherwise, <c>false</c>.</value>
        public static bool IsDetectingMemoryModifcation
        {
            get
            {
                if (sInstance == null)
                    return false;

                // Returns false when no instance exists, whatever the serialized value is.
                return sInstance.mDetectMemoryModification;
            }
            set
            {
                if(sInstance != null)
                {
                    sInstance.mDetectMemoryModification = value;
                }
                else if(sDebugging)
                {
                    Debug.LogError("CheatDetector: You cannot change the detectionState if you have not created an instance of CheatDetector!");
                }
            }
        }

        /// <summary>
        /// Internal callback for notifying that a memory modification has been detected. Notifies all listeners of CheatDetector.OnDetectMemoryModification.
        /// </summary>
        /// <param name="obj">Object.</param>
        public static void DetectMemoryModification(object obj)
        {
            if(sDebugging)
            {
                Debug.Log("A memory modification has been detected @ " + obj);
            }
            
            if (OnDetectMemoryModification != null)
            {
                OnDetectMemoryModification(obj);
            }
            else if (sDebugging)
            {
                Debug.LogWarning("CheatDetector: You are detecting memory modification cheats, but you have not assigned any listeners for it! (Wanted?)");
            }
        }

        /// <summary>
        /// If the instance of the CheatDetector is created and the state of the cheatdetector is set to true preferences forging will be detected.
        /// </summary>
        /// <value><c>true</c> if is detecting preferences forging; otherwise, <c>false</c>.</value>
        public static bool IsDetectingPreferencesForging
        {
            get
            {
                if (sInstance == null)
                    return false;
                
                return sInstance.mDetectPreferencesForging;
            }
            set
            {
                if(sInstance != null)
                {
                    sInstance.mDetectPreferencesForging = value;
                }
                else if(sDebugging)
                {
                    Debug.LogError("CheatDetector: You cannot change the detectionState if you have not created an instance of CheatDetector!");
                }
            }
        }

        /// <summary>
        /// Internal callback for notifying that a preferences forging has been detected. Notifies all listeners of CheatDetector.OnDetectPreferencesForging.
        /// </summary>
        /// <param name="prefsKey">Preferences key</param>
        public static void DetectPreferencesForging(string prefsKey)
        {
            if(sDebugging)
            {
                Debug.Log("A preferences forging has been detected @ " + prefsKey);
            }
            
            if (OnDetectPreferencesForging != null)
            {
                OnDetectPreferencesForging(prefsKey);
            }
            else if (sDebugging)
            {
                Debug.LogWarning("CheatDetector: You are detecting preferences forging cheats, but you have not assigned any listeners for it! (Wanted?)");
            }
        }


        /// <summary>
        /// If the instance of the CheatDetector is created and the state of the cheatdetector is set to true speed time modifications of the game will be detected.
        /// </summary>
        /// <value><c>true</c> if is detecting speed modifications; otherwise, <c>false</c>.</value>
        public static bool IsDetectingSpeedModifications
        {
            get
            {
                if (sInstance == null)
                    return false;
                
                return sInstance.mDetectSpeedModifications;
            }
            set
            {
                if(sInstance != null)
                {
                    // The speed baseline is reset only on a false-to-true change, so detection
                    // never resumes against an old baseline.
                    if (sInstance.mDetectSpeedModifications != value)
                    {
                        sInstance.mDetectSpeedModifications = value;

                        if (value == true)
                        {
                            ResetSpeedDetectionData();
                        }
                    }
                }
                else if(sDebugging)
                {
                    Debug.LogError("CheatDetector: You cannot change the detectionState if you have not created an instance of CheatDetector!");
                }
            }
        }

        /// <summary>
        /// Internal callback for notifying that a speed modifications has been detected. Notifies all listeners of CheatDetector.OnDetectSpeedModifications.
        /// </summary>
        /// <param name="timeMultiplier">The time multiplier determined by the speed modification.</param>
        public static void DetectSpeedModifications(double timeMultiplier)
        {
            if(sDebugging)
            {
                Debug.Log("A speed modification has been detected @ " + timeMultiplier);
            }
            
            if (OnDetectSpeedModifications != null)
            {
                OnDetectSpeedModifications(timeMultiplier);
            }
            else if (sDebugging)
            {
                Debug.LogWarning("CheatDetector: You are detecting speed modification cheats, but you have not assigned any listeners for it! (Wanted?)");
            }
        }

        /// <summary>
        /// Clears the tolerance and reset counters along with both clock baselines.
        /// </summary>
        private static void ResetSpeedDetectionData()
        {
            sEnviromentTicksStart = Environment.TickCount*TimeSpan.TicksPerMillisecond;
            sTicksStart = DateTime.UtcNow.Ticks;
            sToleranceCount = 0;
            sResetCount = 0;
        }

        /// <summary>
        /// Returns the maximum tolerance count
        /// </summary>
        public static int GetToleranceCount
        {
            get
            {
                // Returns 0 when no instance exists.
                return (sInstance != null) ? sInstance.mMaxToleranceCount : 0;
            }
        }

        /// <summary>
        /// If the instance of the CheatDetector is created and the state of the cheatdetector is set to true assemblies that are not in the intial assembly list will be detected.
        /// </summary>
        /// <value><c>true</c> if is detecting injected assemblies; otherwise, <c>false</c>.</value>
        public static bool IsDetectingAssemblyInjections
        {
            get
            {
                if (sInstance == null)
                    return false;
                
                return sInstance.mDetectAssemblyInjections;
            }
            set
            {
                if(sInstance != null)
                {
                    // Acts only on a real change, mirroring the subscribe and unsubscribe done in
                    // OnEnable and OnDisable.
                    if (sInstance.mDetectAssemblyInjections != value)
                    {
                        sInstance.mDetectAssemblyInjections = value;
                        
                        if (value == true)
                        {
                            CheckCurrentAssemblies();
                            AppDomain.CurrentDomain.AssemblyLoad += OnAssemblyLoaded;
                        }
                        else
                        {
                            AppDomain.CurrentDomain.AssemblyLoad -= OnAssemblyLoaded;
                        }
                    }
                }
                else if(sDebugging)
                {
                    Debug.LogError("CheatDetector: You cannot change the detectionState if you have not created an instance of CheatDetector!");
                }
            }
        }

        /// <summary>
        /// Internal callback for notifying that a assembly injection has been detected. Notifies all listeners of CheatDetector.OnDetectAssemblyInjections.
        /// </summary>
        /// <param name="injectedAssembly">Injected assembly.</param>
        public static void DetectAssemblyInjections(Assembly injectedAssembly)
        {
            if(sDebugging)
            {
                Debug.Log("A assembly injection has been detected @ " + injectedAssembly);
            }
            
            if (OnDetectAssemblyInjections != null)
            {
                OnDetectAssemblyInjections(injectedAssembly);
            }
            else if (sDebugging)
            {
                Debug.LogWarning("CheatDetector: You are detecting assembly injection cheats, but you have not assigned any listeners for it! (Wanted?)");
            }
        }

        /// <summary>
        /// Reported assemblies are never added to sAssemblies, so every later call reports them
        /// again.
        /// </summary>
        private static void CheckCurrentAssemblies()
        {
            var currentAssemblies = AppDomain.CurrentDomain.GetAssemblies();
            
            foreach (var assembly in currentAssemblies)
            {
                if (!sAssemblies.Contains(assembly))
                {
                    DetectAssemblyInjections(assembly);
                }
            }
        }

        private static void OnAssemblyLoaded(object sender, AssemblyLoadEventArgs args)
        {
            // An assembly is reported only when it is missing from the baseline and the event's
            // sender is not the current AppDomain.
            if (!sAssemblies.Contains(args.LoadedAssembly))
            {
                if(sender != (object)AppDomain.CurrentDomain)
                {
                    DetectAssemblyInjections(args.LoadedAssembly);
                }
            }
        }
    }
}
