/*
 * Holds a floor info row's widgets: tick, cross, icon and description.
 */
using UnityEngine;

public class FloorInfoListItem : MonoBehaviour
{
	public UIWidget widget;

	public UISprite tick;

	public UILabel tickLabel;

	public UISprite cross;

	public UILabel crossLabel;

	public UISprite icon;

	public UILabel desc;
}
