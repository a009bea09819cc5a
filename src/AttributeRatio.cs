/*
 * Pairs an attribute with a protected ratio and a round count; the copy constructor builds a new
 * instance from another's three fields.
 */
using AntiCheatTools.ProtectedTypes;

public class AttributeRatio
{
	public AttributeType attributeType;
	public floatProtected ratio;
	public int duration; // rounds, -1 for ever

	public AttributeRatio(AttributeType attributeType, float ratio, int duration = -1)
	{
		this.attributeType = attributeType;
		this.ratio = ratio;
		this.duration = duration;
	}

	public AttributeRatio(AttributeRatio other) : this(other.attributeType, other.ratio, other.duration)
	{
	}
}
