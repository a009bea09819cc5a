/*
 * Shows rarity by activating the first rare star objects and hiding the rest.
 */
using UnityEngine;

public class MonsterProfileStars : MonoBehaviour
{
	public GameObject[] stars;
	
	public void SetRare(int rare)
	{
		for (int i = 0; i < rare && i < stars.Length; i++)
			stars[i].SetActive(true);
		for (int i = rare; i < stars.Length; i++)
			stars[i].SetActive(false);
	}
}
