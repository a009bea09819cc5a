/*
 * Wraps Go tweens behind hashtable argument sets. TableSet5 builds a move table and TableSet7 a
 * scale table. Do reads the table back into a tween config and starts the tween on the object's
 * transform. Do needs the time, ease type and ignore-time-scale entries, plus position for a move
 * or scale for a scale.
 */
using System.Collections;
using UnityEngine;

public static class MHTween
{
	public static Hashtable TableSet5(Vector3 position, float time, bool ignoreTimeScale, GoEaseType easeType, SimpleCallback onComplete = null)
	{
		Hashtable table = new Hashtable();
		table["position"] = position;
		table["time"] = time;
		table["ignoretimescale"] = ignoreTimeScale;
		table["easetype"] = easeType;
		table["oncomplete"] = onComplete;
		return table;
	}

	public static Hashtable TableSet7(Vector3 scale, float time, GoEaseType easeType)
	{
		Hashtable table = new Hashtable();
		table["scale"] = scale;
		table["time"] = time;
		table["ignoretimescale"] = false;
		table["easetype"] = easeType;
		return table;
	}

	public static GoTween Do(GameObject go, TweenAction action, Hashtable table, SimpleCallback onUpdate = null, SimpleCallback onComplete = null)
	{
		GoTweenConfig config = new GoTweenConfig().setEaseType((GoEaseType)table["easetype"]);
		if (action == TweenAction.MoveTo)
			config.localPosition((Vector3)table["position"]);
		else
			config.scale((Vector3)table["scale"]);
		if ((bool)table["ignoretimescale"])
			config.setUpdateType(GoUpdateType.TimeScaleIndependentUpdate);
		SimpleCallback tableComplete = table["oncomplete"] as SimpleCallback;
		// Runs the table's callback before the one passed in, and both only when the tween
		// completes.
		config.onComplete(tween => {
			if (tableComplete != null)
				tableComplete.SendCallback();
			if (onComplete != null)
				onComplete.SendCallback();
		});
		GoTween goTween = Go.to(go.transform, (float)table["time"], config);
		if (onUpdate != null)
			go.AddComponent<MHTweenObject>().Follow(goTween, onUpdate);
		return goTween;
	}
}
