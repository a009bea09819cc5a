/*
 * Holds attribute and race lists together with one integer buff value.
 */
using System.Collections.Generic;

public class AttackBuff
{
	public List<AttributeType> attribute;

	public List<RacialType> race;

	public int buff;
}
