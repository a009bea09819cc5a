/*
 * Represents one node in a collapsible Live2D question tree. Each node sizes itself from its
 * label, may own a "SubQ" container of child nodes, and positions itself by walking its follow
 * chain: each predecessor's height is subtracted, including its sub-list while open. The first
 * click on a node sets root.callingAPI and runs CallAPI to ask the Live2D manager, then builds the
 * sub-list and relays out its siblings. Later clicks either toggle the sub-list or show a stored
 * answer. root.CurrentQ and root.CurrentM track the selected question and main entry, and
 * CloseOthers deselects the previous ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Action = System.Action;

public class L2DQnAQ : MonoBehaviour
{
	public UIWidget widget;
	public UILabel label;
	public UILabel num;
	public L2DQnAQ parentQ;
	public L2DQnAQ follow;
	public Transform subQ = null;
	public UISprite selection;
	public int selfHeight = 0;
	public int subHeight = 0;
	public int border = 0;
	public float posY = 0;
	public int qIndex = 0;
	public bool isMain = false;
	public bool isOpen = false;
	/// <summary>
	/// This holds the Time.time value before which clicks are ignored; opening or closing sets it
	/// 0.25 seconds ahead.
	/// </summary>
	public float diableClick;
	public int subCount = 0;
	// for ask question
	public bool hadAsk = false;
	public string qKey = string.Empty;
	[HideInInspector]
	public int isStatus = 0;
	[HideInInspector]
	public int isParent = 0;
	// for answer
	public bool isAns = false;
	public string ansText = string.Empty;
	public string ansFB = string.Empty;
	public Texture2D ansImage;

	void Start()
	{
		this.widget = GetComponent<UIWidget>();
		this.selfHeight = this.widget.height;
	}

	// Update is called once per frame
	void Update()
	{
	}

	/// <summary>
	/// Collapses the node without fading; Selection(false) is broadcast only while the sub-list is
	/// active, then the sub-list is hidden.
	/// </summary>
	public void LeaveQA()
	{
		this.isOpen = false;
		if (subQ)
		{
			if (this.subQ.gameObject.activeInHierarchy) {
				this.subQ.BroadcastMessage("Selection", false, SendMessageOptions.DontRequireReceiver);
			}
			ExtendTransform.SetActive(subQ, false);
		}
	}

	[ContextMenu("UpdateSelf")]
	public void UpdateSelf()
	{
		this.UpdateContent();
		transform.localPosition = GetPosition();
		this.posY = transform.localPosition.y;
	}

	[ContextMenu("UpdateContent")]
	public void UpdateContent()
	{
		this.label.ProcessText();
		// For example, a printed height of 37.2 with border 10 gives a selfHeight of 48.
		this.selfHeight = Mathf.CeilToInt(this.label.printedSize.y)+this.border;
		this.widget.height = this.selfHeight;
	}

	[ContextMenu("UpdateSubQ")]
	public void UpdateSubQ()
	{
		this.subQ = ExtendTransform.PathChild(transform, "SubQ");
		// Without a "SubQ" child the node has no sub-list, so its sub-height, open state and count
		// are reset.
		if (this.subQ == null)
		{
			this.subHeight = 0;
			this.isOpen = false;
			this.subCount = 0;
			return;
		}
		this.UpdateContent();
		// The container sits directly under this node's own label, so the content height must be
		// updated first.
		this.subQ.localPosition = new Vector3(0f, -this.selfHeight, 0f);
		this.subHeight = 0;
		var children = this.subQ.GetComponentsInChildren<L2DQnAQ>(true);
		this.subCount = children.Length;
		L2DQnAQ child = null;
		for (var i = 0; i < this.subCount; ++i)
		{
			child = children[i];
			child.isMain = false;
			child.qIndex = i;
			// Each child follows the previous one, and the first follows this node. Their heights
			// are summed into subHeight, which GetHeight adds while the node is open.
			child.follow = (i == 0) ? this : children[i-1];
			child.border = this.border;
			child.UpdateSelf();
			child.transform.localPosition = child.GetPosition();
			child.posY = child.transform.localPosition.y;
			child.widget.alpha = 1f;
			this.subHeight += child.GetHeight();
		}
	}

	public void SetBorder(int border)
	{
		this.border = border;
		// The order matters: the content height is needed by UpdateSubQ to place the sub-list, and
		// UpdateSelf then repositions the node.
		this.UpdateContent();
		this.UpdateSubQ();
		this.UpdateSelf();
	}

	int GetHeight()
	{
		if (this.isOpen)
		{
			return this.selfHeight + this.subHeight;
		}
		return this.selfHeight;
	}

	Vector3 GetPosition()
	{
		// At the head of a chain, a main node keeps its current local position and a sub-question
		// starts at zero inside its container.
		if (this.follow == null || this.qIndex == 0)
		{
			if (this.isMain)
			{
				return transform.localPosition;
			}
			return Vector3.zero;
		}
		var pos = this.follow.GetPosition();
		// For example, if follow is at y -40 with height 30 while closed, this node goes to -70;
		// if follow is open with a subHeight of 90, it goes to -160.
		var deltaY = pos.y - this.follow.GetHeight();
		return new Vector3(pos.x, deltaY, 0f);
	}

	public void SubQOpen()
	{
		diableClick = Time.time + 0.25f;
		if (this.isMain && this.subQ != null)
		{
			this.label.SendMessage("SubQOpen", SendMessageOptions.DontRequireReceiver);
			this.num.SendMessage("SubQOpen", SendMessageOptions.DontRequireReceiver);
		}
		if (this.subQ != null)
		{
			ExtendTransform.SetActive(this.subQ, true);
			this.subQ.BroadcastMessage("Fade", true, SendMessageOptions.DontRequireReceiver);
		}
		// isOpen is set before UpdateSelf is broadcast to the siblings, so GetHeight already
		// includes the sub-list when they reposition.
		this.isOpen = true;
		this.transform.parent.BroadcastMessage("UpdateSelf", SendMessageOptions.DontRequireReceiver);
	}

	public void SubQClose()
	{
		var tt = subCount*0.1f + 0.2f;
		diableClick = Time.time + 0.25f;
		if (this.subQ != null) {
			// Child title labels are reset to white before the children fade out.
			var titles = this.subQ.GetComponentsInChildren<L2DQnATitle>(true);
			foreach (var title in titles) {
				if (title.label != null) {
					title.label.color = Color.white;
				}
			}
			this.subQ.BroadcastMessage("Fade", false, SendMessageOptions.DontRequireReceiver);
		}
		this.isOpen = false;
		ParentClose();
	}

	void ParentClose()
	{
		// The siblings are relaid out first, using the closed height, and then the sub-list is
		// deselected and hidden.
		this.transform.parent.BroadcastMessage("UpdateSelf", SendMessageOptions.DontRequireReceiver);
		this.label.SendMessage("SubQClose", SendMessageOptions.DontRequireReceiver);
		if (this.subQ != null)
		{
			this.subQ.BroadcastMessage("Selection", false, SendMessageOptions.DontRequireReceiver);
			ExtendTransform.SetActive(this.subQ, false);
		}
	}

	void Fade(bool isIn)
	{
		if (isIn) {
			this.widget.alpha = 1.0f;
		} else {
			this.widget.alpha = 0.0f;
		}
	}

	public void OnClick()
	{
		var root = transform.GetComponentInParent<L2DQnARoot>();
		if (root.callingAPI)
		{
			return;
		}
		if (Time.time.CompareTo(this.diableClick) < 0) {
			return;
		}
		var L2D = Live2DManager.GetInstance();
		// The open state is captured before CloseOthers or SubQClose can change it.
		var stc = this.isOpen;
		if (this.hadAsk)
		{
			if (this.isAns)
			{
				// Clicking the answer that is already the current question or main entry does
				// nothing.
				if ((root.CurrentQ != null && root.CurrentQ.GetInstanceID() == this.GetInstanceID()) ||
				    (root.CurrentM != null && root.CurrentM.GetInstanceID() == this.GetInstanceID()))
				{
					// clicked in the same queestion
				}
				else
				{
					this.CloseOthers();
					this.Selection(true);

					root.CurrentQ = this;
					if (!this.isMain)
					{
						// A sub-answer makes its parent the current main entry. A main node counts
						// as one only when it has a sub-list.
						root.CurrentM = this.parentQ;
					}
					else if (this.subQ != null)
					{
						root.CurrentM = this;
					}
					else
					{
						root.CurrentM = null;
					}
					this.SetAnswerText();
					root.SetAnswerImage(this.ansImage);
					L2D.ShowFBShare(this.ansFB);
					AudioManager.GetInstance().PlaySfx(SFXUI.Click);
				}
			}
			else
			{
				this.CloseOthers();
				root.CurrentM = this;
				root.CurrentQ = null;
				if (stc)
				{
					AudioManager.GetInstance().PlaySfx(SFXUI.Cancel);
					this.SubQClose();
					this.Selection(false);
				}
				else
				{
					AudioManager.GetInstance().PlaySfx(SFXUI.Click);
					this.SubQOpen();
					this.Selection(true);
				}
				this.SetAnswerText();
			}
		} else {
			if (!root.callingAPI)
			{
				this.CloseOthers();
				// callingAPI is set before the coroutine starts, so further clicks return early
				// until CallAPI clears it.
				root.callingAPI = true;
				this.SaftyCoroutine(CallAPI);
				this.Selection(true);
				// SubQOpen is sent to this object and its ancestors, so any ancestor node with a
				// sub-list opens too.
				this.SendMessageUpwards("SubQOpen", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	void CloseOthers()
	{
		var root = transform.GetComponentInParent<L2DQnARoot>();
		if (root.CurrentQ != null && root.CurrentQ != this)
		{
			root.CurrentQ.Selection(false);
		}
		if (root.CurrentM != null && root.CurrentM != this)
		{
			// The previous main entry stays expanded when it is this node's parent, so clicking a
			// sub-question keeps its list open.
			var shouldNoneClose = (root.CurrentM == this.parentQ);
			root.CurrentM.Selection(false, !shouldNoneClose);
			if (!shouldNoneClose)
			{
				root.CurrentM.SubQClose();
			}
		}
	}

	IEnumerator CallAPI()
	{
		// hadAsk is set first, so later clicks take the stored-answer path instead of asking
		// again.
		this.hadAsk = true;
		var root = transform.GetComponentInParent<L2DQnARoot>();
		var live2d = Live2DManager.GetInstance();
		if (live2d != null)
		{
			root.CurrentQ = this;
			Func<IEnumerator> fn = () => {
				return live2d._CoQAAskQuestion(qKey, isStatus, isParent);
			};
			// The coroutine waits for the Live2D question request to finish before building the
			// sub-list from whatever "SubQ" now holds.
			yield return this.SaftyCoroutine(fn);
		}

		this.UpdateSubQ();
		this.transform.parent.BroadcastMessage("UpdateSelf", SendMessageOptions.DontRequireReceiver);

		if (this.isMain)
		{
			root.CurrentM = this;
			root.CurrentQ = null;
			if (this.subQ != null)
			{
				this.SetAnswerText();
			}
		}
		else
		{
			root.CurrentQ = this;
		}
		// The flag is cleared even when no Live2D manager exists.
		root.callingAPI = false;
	}

	void SetAnswerText()
	{
		var live2d = Live2DManager.GetInstance();
		if (string.IsNullOrEmpty(ansText))
		{
			// An empty answer shows a random welcome line from emptyQA instead.
			live2d.topTextScript.RandomWelcomeText(live2d.topTextScript.emptyQA);
		}
		else
		{
			live2d.qaScript.SetAnswerText(ansText, true);
		}
	}

	public void Selection(bool show)
	{
		// By default only a main node with a sub-list gets the label and number title effect.
		this.Selection(show, this.isMain && this.subQ != null);
	}

	public void Selection(bool show, bool highlight)
	{
		// Without a selection sprite, nothing changes, including the title effect.
		if (this.selection != null)
		{
			if (highlight) {
				this.label.SendMessage("TitleEffect", show, SendMessageOptions.DontRequireReceiver);
				this.num.SendMessage("TitleEffect", show, SendMessageOptions.DontRequireReceiver);
			}
			this.selection.gameObject.SetActive(show);
		}
	}
}
