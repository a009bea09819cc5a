/*
 * Auto-scrolls an NGUI scroll view while its scroll bar is held at either end. Update turns the
 * press state and bar value into a direction. LateUpdate moves the view until it reaches a bound,
 * and refreshes the bar once after release.
 */
using UnityEngine;

public class InfiniteScrollBarSupport : MonoBehaviour
{
    [SerializeField]
    private UIScrollView scrollView;
    [SerializeField]
    private UIScrollBar scrollBar;


    private bool isPress;
    private bool isForward;
    private bool isBackward;
    private bool isTopLimited;
    private bool isBottomLimited;
    private bool isUpdatedScrollBar;
    private float scrollValue;



	void Start ()
    {
        
    }
	
	void Update ()
    {
        if (this.isPress)
        {
            // Only exact end values count: 1 scrolls forward, 0 scrolls backward, and anything in
            // between stops.
            if (scrollBar.value.CompareTo(1f) == 0f)
            {
                this.isForward = true;
                this.isBackward = false;
            }
            else if (scrollBar.value.CompareTo(0f) == 0f)
            {
                this.isForward = false;
                this.isBackward = true;
            }
            else
            {
                this.isForward = false;
                this.isBackward = false;
            }
        }
        else
        {
            this.isForward = false;
            this.isBackward = false;
        }
	}

    void LateUpdate ()
    {
        if (this.isForward)
        {
            this.isTopLimited = false;

            if (!this.isBottomLimited)
            {
                // Moves 2000 units per second; the clip offset is set to minus the y position so
                // content and clipping move together.
                this.scrollView.transform.localPosition += Vector3.up * 2000f * Time.deltaTime;
                this.scrollView.panel.clipOffset = new Vector2(0f, -this.scrollView.transform.localPosition.y);
            }

            // When RestrictWithinBounds returns true, the view was past its edge, so motion in
            // this direction stops until moving the other way clears the flag.
            if (scrollView.RestrictWithinBounds(false))
            {
                this.isBottomLimited = true;
            }
        }
        else if (this.isBackward)
        {
            this.isBottomLimited = false;
            
            if (!this.isTopLimited)
            {
                this.scrollView.transform.localPosition += Vector3.down * 2000f * Time.deltaTime;
                this.scrollView.panel.clipOffset = new Vector2(0f, -this.scrollView.transform.localPosition.y);
            }

            if (scrollView.RestrictWithinBounds(false))
            {
                this.isTopLimited = true;
            }
        }

        if(this.isUpdatedScrollBar)
        {
            this.isUpdatedScrollBar = false;
            this.scrollView.UpdateScrollbars();
        }
    }

    void OnPress(bool _isPress)
    {
        this.isPress = _isPress;

        if (!this.isPress)
        {
            // Releasing defers one scrollbar refresh to the next LateUpdate, after any final
            // movement.
            this.isUpdatedScrollBar = true;
        }
    }
}
