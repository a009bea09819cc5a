/*
 * Keeps objects that persist across scene loads in a list, so CallBeforeResetApp can clear
 * resource caches, destroy them all, then destroy this holder.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class LogForDontDestroy : MonoBehaviour {
    private static LogForDontDestroy _instance;

    private List<Object> _killObjBeforeReset;

    public static LogForDontDestroy GetInstance() {
        return LogForDontDestroy._instance;
    }

    void Awake() {
        // GetInstance returns null until this runs.
        _instance = this;

        Object.DontDestroyOnLoad(this.gameObject);

        _killObjBeforeReset = new List<Object>();
    }

    public void DontDestroyOnLoad(Object obj) {
        _killObjBeforeReset.Add(obj);
        Object.DontDestroyOnLoad(obj);
    }

    public void DontDestroyOnLoadRemove(Object obj) {
        // Only stops tracking the object; it still persists across loads.
        _killObjBeforeReset.Remove(obj);
        System.GC.Collect();
    }

    public void CallBeforeResetApp() {
        ResourcesManager.GetInstance().ClearAllDic();

        for (int i = 0; i < _killObjBeforeReset.Count; i++) {
            Destroy(_killObjBeforeReset[i]);
        }

        // Destroyed last, after its list has been used.
        Destroy(this.gameObject);
    }
}
