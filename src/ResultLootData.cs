/*
 * Holds coin and experience totals, gained items and new card ids.
 */
using System.Collections.Generic;

public class ResultLootData
{
	public int coin;
	public int exp;
	public List<UserItem> itemIDList = new List<UserItem>();
	public List<int> newCardIdList = new List<int>();
}
