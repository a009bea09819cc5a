/*
 * Event data holding an attribute type and an integer damage value.
 */
using System;

public class EnemyHitEventArgs : System.EventArgs
{
	public AttributeType attribute { get; set; }

	public int damage { get; set; }
}
