/*
 * Shifts a UI element sideways with device tilt. Each frame it eases the RectTransform halfway
 * back toward the position recorded in Start. Then, when the accelerometer's x reading passes
 * ±0.35, ±0.5 or ±0.7, it eases halfway toward that start position offset by 20, 40 or 60 units on
 * the tilted side.
 */
using UnityEngine;

public class GravityManager : MonoBehaviour
{
    public float testV;

    private Vector3 _oriPos;
    private RectTransform _rectTrans;

    /// <summary>
    /// Offsets for the three tilt bands; positive tilt adds them, negative tilt subtracts them.
    /// </summary>
    private Vector3 v1 = new Vector3(20, 0, 0);
    private Vector3 v2 = new Vector3(40, 0, 0);
    private Vector3 v3 = new Vector3(60, 0, 0);

	// Use this for initialization
	void Start ()
    {
        _rectTrans = GetComponent<RectTransform>();
        _oriPos  = _rectTrans.localPosition;
	}
	
	// Update is called once per frame
	void Update () {

        // With both lerps at 0.5, a held tilt above 0.7 settles at 40, not 60. From 0 the frame
        // gives 0 then 30, and the fixed point of p = p/4 + 30 is 40.
        _rectTrans.localPosition= Vector3.Lerp(_rectTrans.localPosition, _oriPos, 0.5f);

        // Readings from -0.35 to 0.35 match no band, so only the return lerp runs and the element
        // drifts back to its start.
        if ( Input.acceleration.x > 0.3)
        {
            if (Input.acceleration.x > 0.7)
            {
                _rectTrans.localPosition = Vector3.Lerp(_rectTrans.localPosition, _oriPos+v3, 0.5f);
            }
            else if (Input.acceleration.x > 0.5)
            {
                _rectTrans.localPosition = Vector3.Lerp(_rectTrans.localPosition, _oriPos+v2, 0.5f);
            }
            else if (Input.acceleration.x > 0.35)
            {
                _rectTrans.localPosition = Vector3.Lerp(_rectTrans.localPosition, _oriPos+v1, 0.5f);
            }
        }
        else if ( Input.acceleration.x < 0.3)
        {
            if (Input.acceleration.x < -0.7)
            {
                _rectTrans.localPosition = Vector3.Lerp(_rectTrans.localPosition, _oriPos-v3, 0.5f);
            }
            else if (Input.acceleration.x < -0.5)
            {
                _rectTrans.localPosition = Vector3.Lerp(_rectTrans.localPosition, _oriPos-v2, 0.5f);
            }
            else if (Input.acceleration.x < -0.35)
            {
                _rectTrans.localPosition = Vector3.Lerp(_rectTrans.localPosition, _oriPos-v1, 0.5f);
            }
        }
    }
}
