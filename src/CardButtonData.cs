// What a CardButton shows: a card (or an empty/remove slot) and its state in the current list.
public class CardButtonData
{
	// Handbook state of the card's monster.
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
	// Part of the browsable inventory list (the card view pages through these).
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
