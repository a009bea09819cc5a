/*
 * Lays out children in one of four ways, hiding the base grid's arrangement field with its own
 * enum. Horizontal and Vertical pack children end to end using each one's widget bounds, while the
 * other two arrangements fill rows of cellWidth by cellHeight, with each row centred on x = 0.
 * _Place keeps each child's z and either sets the position or tweens to it over 0.2 s.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIGridWithAuto : UIGrid
{
	public new enum Arrangement
	{
		Horizontal, Vertical, HorizontalCustom, TwoPerLine,
	}

	public new Arrangement arrangement = Arrangement.HorizontalCustom;
	public bool animateSmoothly;

	public override void Reposition()
	{
		List<Transform> list = GetChildList();
		if (arrangement == Arrangement.Horizontal || arrangement == Arrangement.Vertical)
		{
			float offset = 0f;
			for (int i = 0; i < list.Count; i++)
			{
				Bounds b = NGUIMath.CalculateRelativeWidgetBounds(list[i], false);
				bool isVertical = arrangement == Arrangement.Vertical;
				_Place(list[i], isVertical ? new Vector3(0f, -offset, 0f) : new Vector3(offset, 0f, 0f));
				offset += isVertical ? b.size.y : b.size.x;
			}
			return;
		}
		int perLine = arrangement == Arrangement.TwoPerLine ? 2 : Mathf.Max(1, maxPerLine);
		for (int i = 0; i < list.Count; i++)
		{
			int line = i / perLine;
			int inLine = Mathf.Min(perLine, list.Count - line * perLine);
			// With 5 children, two per line and a cellWidth of 100, children 0 and 1 get x = -50
			// and 50, and child 4 sits alone at x = 0.
			float x = (i % perLine - (inLine - 1) * 0.5f) * cellWidth;
			_Place(list[i], new Vector3(x, -line * cellHeight, 0f));
		}
	}

	void _Place(Transform t, Vector3 pos)
	{
		pos.z = t.localPosition.z;
		if (animateSmoothly)
		{
			TweenPosition.Begin(t.gameObject, 0.2f, pos);
		}
		else
		{
			t.localPosition = pos;
		}
	}
}
