/*
 * Holds a mission row's widgets: tick, cross and their labels, and a title.
 */
using UnityEngine;

public class FloorInfoListMission : MonoBehaviour
{
	public UIWidget widget;

	public UISprite tick;

	public UILabel tickLabel;

	public UISprite cross;

	public UILabel crossLabel;

	public UILabel title;
}
