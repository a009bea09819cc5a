/*
 * Offers a button that opens a skill dialog for a card. Setup shows the button only when the card
 * has active skills; OnClick runs the stored callback and creates the dialog at most once; Hide
 * closes both.
 */
using System;
using UnityEngine;

public class QACardView : MonoBehaviour
{
	private static QACardView _instance;

	public GameObject button;
	public QADialogCardViewSkill dialogPrefab;
	public int sortingOrder = 40;

	private Action _onOpen;
	private QADialogCardViewSkill _dialog;

	public static QACardView GetInstance()
	{
		return _instance;
	}

	void Awake()
	{
		// The first instance to wake keeps the static slot and later ones do not replace it;
		// OnDestroy clears the slot only while it still points here.
		if (_instance == null)
		{
			_instance = this;
		}
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	public void Setup(Card card, Action onOpen)
	{
		_onOpen = onOpen;
		button.SetActive(card.activeSkillList != null && card.activeSkillList.Count > 0);
	}

	public void Hide()
	{
		button.SetActive(false);
		_onOpen = null;
		if (_dialog != null)
		{
			_dialog.Close();
			_dialog = null;
		}
	}

	public void OnClick()
	{
		if (_onOpen != null)
		{
			_onOpen();
		}
		// A second click while the dialog exists runs the callback again but adds no new dialog.
		if (_dialog == null)
		{
			_dialog = GameTools.AddChild(gameObject, dialogPrefab.gameObject).GetComponent<QADialogCardViewSkill>();
			_dialog.Setup(sortingOrder);
		}
	}
}
