/*
 * Toggles the pieces of an attack effect: HideAllParts switches off the three sub parts and every
 * main part, and the Show methods switch them back on one sub part at a time or all main parts
 * together. Only HideAllParts hides anything.
 */
using UnityEngine;

public class MultitudeAttackEffectScript : MonoBehaviour
{
	public void HideAllParts()
	{
		this.goSubPart1.SetActive(false);
		this.goSubPart2.SetActive(false);
		this.goSubPart3.SetActive(false);
		for (int i = 0; i < this.goMainParts.Length; i++)
		{
			this.goMainParts[i].SetActive(false);
		}
	}

	public void ShowMainParts()
	{
		for (int i = 0; i < this.goMainParts.Length; i++)
		{
			this.goMainParts[i].SetActive(true);
		}
	}

	public void ShowSubPart1()
	{
		this.goSubPart1.SetActive(true);
	}

	public void ShowSubPart2()
	{
		this.goSubPart2.SetActive(true);
	}

	public void ShowSubPart3()
	{
		this.goSubPart3.SetActive(true);
	}

	public GameObject[] goMainParts;

	public GameObject goSubPart1;

	public GameObject goSubPart2;

	public GameObject goSubPart3;
}
