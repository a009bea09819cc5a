/*
 * Holds one instance per component type: the first to awake is stored, and later duplicates have
 * their GameObject destroyed. Stage controllers build on this. In Awake they preload when
 * isPreLoad is set and add themselves to GameLoader's list if a loader exists. In Start they run
 * OnInit otherwise. A separate event-args type carries a block type and count.
 */
using System;
using UnityEngine;

public class BaseSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;
    public BaseSingleton()
    {
    }
	public static T GetInstance()
	{
		return _instance;
	}

	protected virtual void Awake()
	{
        if (_instance == null)
        {
            _instance = this as T;
        }
        else
        {
            Destroy(gameObject);
        }
    }

	protected virtual void Start()
	{
	}

	protected virtual void OnDestroy()
	{
		// Only the stored instance clears the slot, so destroying a duplicate leaves the original
		// reachable.
		if (_instance == this as T)
		{
			_instance = null;
		}
	}

	protected void ClearInstance()
	{
		_instance = null;
	}
}

public class BaseStageController<T> : BaseSingleton<T>, IStageController where T : MonoBehaviour
{
	public bool isPreLoad = false;
	private bool _isInited = false;
	public BaseStageController()
	{
	}

	public bool IsInited()
	{
		return _isInited;
	}

	protected override void Awake()
	{
		base.Awake ();

		if (isPreLoad) {
			this.OnPreLoad ();
		}
		if (GameLoader.GetInstance() != null) {
			GameLoader.GetInstance().stageControllers.Add(this);
		}
	}

	protected override void Start()
	{
		base.Start ();

		// When isPreLoad is set, OnInit is skipped here and nothing in this class sets _isInited,
		// so IsInited stays false.
		if (!isPreLoad) {
			this.OnInit ();
			_isInited = true;
		}
	}

	public virtual void OnPreLoad()
	{
	}

	public virtual void OnInit()
	{
	}

	public virtual void OnEnter()
	{
	}
}
public class AssignBlockEventArgs : EventArgs
{
	public AssignBlockEventArgs()
	{
	}

	public BlockType mainBlockType
	{
		get;
		set;
	}

	public int mainBlockCount
	{
		get;
		set;
	}
}
