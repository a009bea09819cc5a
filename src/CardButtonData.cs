/// <summary>
/// Carries what one card button shows and does: the card, the button kind, the collection state,
/// display flags and a callback. The parameterless constructor leaves type at Monster, because
/// Monster is the enum's zero value.
/// </summary>
public class CardButtonData
{
	public enum Collection
	{
		Unknown, Found, Appeared, Collected,
	}

	public Card card;
	public CardButtonType type;
	public Collection collection;
	public bool isContainsTeam;
	public bool isNewCard;
	public bool isUsing;
	public bool isList;
	public SimpleCallback callback;

	public CardButtonData()
	{
	}

	public CardButtonData(CardButtonType type)
	{
		this.type = type;
	}

	public CardButtonData(Card card, bool isList = false)
	{
		this.card = card;
		this.type = CardButtonType.Monster;
		this.isList = isList;
	}
}
