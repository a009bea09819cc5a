/*
 * Rank box flagged as the player's own that forwards clicks to onClick subscribers.
 */
using System;

public class SelfDataBox : UserRankBox
{
	public event Action onClick;

	public override void Setup(UserRankData _userRankData)
	{
		base.Setup(_userRankData);
		this.isSelfData = true;
	}

	public override void OnClick()
	{
		if (this.onClick != null)
		{
			this.onClick();
		}
	}
}
