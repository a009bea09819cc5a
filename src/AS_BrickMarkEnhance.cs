/*
 * Active skill that marks every tower block whose type is in _type and registers a MarkEnhance
 * buff. The buff gets the attribute list, the factor and a duration counted in rounds. CanCast
 * needs at least one Water, Fire, Wind or Thunder block, whatever _type holds.
 */
using System.Collections.Generic;
using AntiCheatTools;
using ProtectedTypes = AntiCheatTools.ProtectedTypes;
using FSTower;

/// <summary>
/// {타입} 마크 획득하기
/// 일정 턴 간 {타입} 마크 효과를 N% 증폭한다.
/// </summary>
public class AS_BrickMarkEnhance : BaseActiveSkill
{
	private List<BlockType> _type;
	private List<AttributeType> _attribute;
	private ProtectedTypes.floatProtected _factor;
	private ProtectedTypes.intProtected _duration;

	public AS_BrickMarkEnhance(List<BlockType> type, List<AttributeType> element, float factor, int duration)
	{
		this._type = type;
		this._attribute = element;
		this._factor = (ProtectedTypes.floatProtected)factor;
		this._duration = (ProtectedTypes.intProtected)duration;
	}

	public override bool CanCast()
	{
		// Each check asks for one block; any one of the four types being present allows the cast.
		if (this._ContainsBlocks(BlockType.Water, 1) || this._ContainsBlocks(BlockType.Fire, 1) || this._ContainsBlocks(BlockType.Wind, 1) || this._ContainsBlocks(BlockType.Thunder, 1))
		{
			return true;
		}
		return false;
	}

	protected override void OnSuccess()
	{
		for (int i = 0; i < BaseSingleton<FSTowerController>.GetInstance().towerBlocks.Count; i++)
		{
			// Marks are only set here: blocks already marked stay marked, and other blocks are
			// left unchanged.
			if (this._type.Contains(BaseSingleton<FSTowerController>.GetInstance().towerBlocks[i].property.type))
			{
				BaseSingleton<FSTowerController>.GetInstance().towerBlocks[i].isMarked = true;
			}
		}
		List<object> list = new List<object>();
		// A null attribute list leaves the extra list empty.
		if (this._attribute != null)
		{
			for (int i = 0; i < this._attribute.Count; i++)
			{
				list.Add(this._attribute[i]);
			}
		}
		// BuffTime.Round is fixed here, so the duration always counts rounds.
		BaseSingleton<PlayerBuffManager>.GetInstance().AddActiveSkillBuff(-1, this.iconId, BuffState.MarkEnhance, BuffType.MarkEnhance, (float)this._factor, (int)this._duration, BuffTime.Round, this.description, list, false);
		base.OnSuccess();
	}
}
