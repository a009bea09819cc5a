// NGUI replacement: UITable, lays its active children out by the size of their widgets, columns to a row.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
	public enum Direction { Down, Up }

	public int columns;
	public Direction direction = Direction.Down;
	public Vector2 padding = Vector2.zero;
	public bool hideInactive = true;
	public bool sorted;

	[NonSerialized] bool mReposition;

	public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		foreach (Transform t in transform)
			if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		if (sorted) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		return list;
	}

	// Each column is as wide as its widest child, each row as high as its highest; children sit top-left in their cell.
	public virtual void Reposition()
	{
		// Unlike NGUI's UITable, a reposition here neither calls an onReposition delegate nor
		// keeps the content within a panel, since this class has no such members.
		mReposition = false;
		List<Transform> children = GetChildList();
		int cols = columns > 0 ? columns : Mathf.Max(1, children.Count);
		Bounds[] bounds = new Bounds[children.Count];
		float[] colWidth = new float[cols];
		float[] rowHeight = new float[(children.Count + cols - 1) / cols];
		for (int i = 0; i < children.Count; ++i)
		{
			bounds[i] = NGUIMath.CalculateRelativeWidgetBounds(children[i], !hideInactive);
			Vector3 scale = children[i].localScale;
			colWidth[i % cols] = Mathf.Max(colWidth[i % cols], bounds[i].size.x * scale.x);
			rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], bounds[i].size.y * scale.y);
		}
		float yOffset = 0f;
		for (int row = 0; row < rowHeight.Length; ++row)
		{
			float xOffset = 0f;
			for (int col = 0; col < cols && row * cols + col < children.Count; ++col)
			{
				Transform t = children[row * cols + col];
				Bounds b = bounds[row * cols + col];
				Vector3 s = t.localScale;
				float x = xOffset + padding.x - b.min.x * s.x;
				float y = direction == Direction.Down ? -yOffset - padding.y - b.max.y * s.y : yOffset + padding.y - b.min.y * s.y;
				t.localPosition = new Vector3(x, y, t.localPosition.z);
				xOffset += colWidth[col] + padding.x * 2f;
			}
			yOffset += rowHeight[row] + padding.y * 2f;
		}
	}

	void Start() { Reposition(); }

	void Update()
	{
		if (mReposition) Reposition();
		enabled = false;
	}
}
