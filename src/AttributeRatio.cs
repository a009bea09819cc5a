using AntiCheatTools.ProtectedTypes;

// The share of an attribute a brick charges (GameUtils' brick table); duration counts the rounds of a shared brick, -1 for ever.
public class AttributeRatio
{
	public AttributeType attributeType;
	public floatProtected ratio;
	public int duration;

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
