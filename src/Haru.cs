/*
 * Live2D character whose head angle and eyeballs follow the touch handler, with a slow breathing
 * cycle and physics loaded from a resource path. No motions are started by this class.
 */
using live2d;
using live2d.framework;
using UnityEngine;

public class Haru : L2DCharacter {

	public Haru(L2DMonoBehaviour go, string physicPath) : base(go, true) {
		_eyeBlink.setInterval(2000);
		SetPhysics(physicPath);
		this["PARAM_ANGLE_X"] = new L2DParam("PARAM_ANGLE_X", 0f, -30f, 30f);
		this["PARAM_ANGLE_Y"] = new L2DParam("PARAM_ANGLE_Y", 0f, -30f, 30f);
		this["PARAM_EYE_BALL_X"] = new L2DParam("PARAM_EYE_BALL_X", 0f, -1f, 1f);
		this["PARAM_EYE_BALL_Y"] = new L2DParam("PARAM_EYE_BALL_Y", 0f, -1f, 1f);
		this["PARAM_BREATH"] = new L2DParam("PARAM_BREATH", 0f, 0f, 1f);
	}

	protected override void UpdateParam() {
		// Touch X and Y are scaled by 30 to span the ±30 angle range registered in the
		// constructor.
		this["PARAM_ANGLE_X"].updateValue(_touch.X * 30);
		this["PARAM_ANGLE_Y"].updateValue(_touch.Y * 30);
		this["PARAM_EYE_BALL_X"].updateValue(_touch.X);
		this["PARAM_EYE_BALL_Y"].updateValue(_touch.Y);

		// Milliseconds to seconds; dividing the angle by 3 gives a 3-second breath, so the value
		// is 1 at t=0, falls to 0 at 1.5 s and returns to 1 at 3 s.
		float t = UtSystem.getUserTimeMSec() / 1000f;
		float rad = 2 * Mathf.PI * t;
		this["PARAM_BREATH"].updateValue(0.5f + 0.5f * Mathf.Cos(rad / 3f));
	}

	protected override void UpdateMotion() {
	}
}
