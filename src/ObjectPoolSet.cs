// Pool index of ObjectPoolHelper.GetObject (1 is the card button pool).
public enum ObjectPoolSet
{
	CardButton = 1,
}
