/*
 * While this component is enabled, it moves angelObj under this object's first child, raises its
 * render queue and raises the panel and mesh sorting orders. On disable it puts the parent, render
 * queue and sorting orders back. OnEnable saves the original parent and render queue only when
 * _oldParent is null, so enabling twice without a disable keeps the first saved values. OnDisable
 * restores only when a parent was saved, then clears it. EnterL2d and ExitL2d switch only the mesh
 * sorting order, leaving parent and panel alone.
 */
using UnityEngine;

public class AngelHolder : MonoBehaviour
{
    public GameObject angelObj;
    public UIPanel l2dPanel;
    /// <summary>
    /// Non-null only between a capturing OnEnable and the matching OnDisable, so it also acts as
    /// the flag telling OnDisable whether there is anything to restore.
    /// </summary>
    private Transform _oldParent;

    private const int _meshSortingOrderEn = 2;
    private const int _meshSortingOrderDis = 0; 

    /// <summary>
    /// Stays 0 when angelObj has no RenderQueueSetter, and that 0 is then written back to
    /// RenderQUpdate in OnDisable.
    /// </summary>
    private int _lastRenderQueue;
    
    private MeshRenderer _renderer;

	private void Start () {
	    
	}

    void OnEnable()
    {        
        // Fetched on every enable, outside the capture branch, so EnterL2d and ExitL2d have a
        // renderer even when the parent was already saved.
        _renderer = angelObj.GetComponent<MeshRenderer>();

        if (_oldParent == null)
        {
            _oldParent = angelObj.transform.parent;
            var renderQSetter = angelObj.GetComponent<RenderQueueSetter>();
            if (renderQSetter != null)
            {
                _lastRenderQueue = renderQSetter.renderQueue;
                renderQSetter.enabled = false;
                renderQSetter.renderQueue = 2787;
                renderQSetter.enabled = true;
            }
             
            RenderQUpdate ru = angelObj.GetComponent<RenderQUpdate>();
            if (ru != null)
            {
                ru.rq = 2787;
            }
        }
        
        // 強制將自己所屬的l2dPanel index設定到最前面
        if (l2dPanel != null)
        {
            l2dPanel.sortingOrder = 1;
        }

        if (_renderer != null)
        {
            _renderer.sortingOrder = _meshSortingOrderEn;
        }

        // GetChild(0) needs at least one child on this object. The local position is zeroed after
        // reparenting so the angel sits at that child's origin.
        angelObj.transform.parent = gameObject.transform.GetChild(0);
        angelObj.transform.localPosition = new Vector3(0, 0, 0);
    }

    void OnDisable()
    {
        if (_oldParent != null)
        {
            angelObj.transform.parent = _oldParent;
            var renderQSetter = angelObj.GetComponent<RenderQueueSetter>();
            if (renderQSetter != null)
            {
                renderQSetter.enabled = false;
                renderQSetter.renderQueue = _lastRenderQueue;
                renderQSetter.enabled = true;
                
            }
            angelObj.transform.localPosition = new Vector3(0, 0, 0);

            RenderQUpdate ru = angelObj.GetComponent<RenderQUpdate>();
            if (ru != null)
            {
                ru.rq = _lastRenderQueue;
            }

            if (l2dPanel != null)
            {
                l2dPanel.sortingOrder = 0;
            }
            
            if (_renderer != null)
            {
                _renderer.sortingOrder = _meshSortingOrderDis;
            }
            // Clearing this lets the next OnEnable save a fresh parent and render queue instead of
            // skipping the capture.
            _oldParent = null;
        }    
    }

    /// <summary>
    /// called by l2dviewer for hidding the angel when l2d needed.
    /// </summary>
    public void EnterL2d()
    {
        if (_renderer != null)
        {
            _renderer.sortingOrder = _meshSortingOrderDis;
        }
    }
    
    /// <summary>
    /// called by l2dviewer for showing the angel when exit l2d.
    /// </summary>
    public void ExitL2d()
    {
        if (_renderer != null)
        {
            _renderer.sortingOrder = _meshSortingOrderEn;
        }
    }
}
