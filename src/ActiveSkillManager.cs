/*
 * Turns a teammate's card active-skill entry into a concrete skill object, casts it, and keeps the
 * cast skills so they can be stopped, saved and rebuilt. CreateSkill reads the entry's category
 * and parameter rows and picks a skill class and constructor overload from them. CastSkill and
 * CanCastSkill both go through CreateSkill, each building a fresh object. Only skills whose Cast
 * returns true enter the current list. StopAllTimeBasedSkill walks that list, and SaveParameter
 * and LoadParameter write it out to and rebuild it from the Restore store.
 */
using AntiCheatTools;
using ProtectedTypes = AntiCheatTools.ProtectedTypes;

public class ActiveSkillManager : BaseSkillManager<ActiveSkillManager>
{
	public ActiveSkillManager() : base() {}
//----------------------private----------------------------------

	private BaseActiveSkill CreateSkill(TeammateData owner, int idx)
	{
		// Builds one skill object for entry idx of the owner's card. skill.category picks the
		// class, the number of parameter rows picks the overload, and the shared fields are filled
		// in after the switch. It neither casts the skill nor adds it to the current list.
		BaseActiveSkill newSkill = null;
		CardActiveSkill skill = owner.Card.activeSkillList[idx];
		// Each parameter row is an array of protected floats. Most cases read only element 0 of a
		// row, while rows handed to GetBlockTypeList, GetAttributeTypeList or GetRacialTypeList
		// are passed whole.
		ProtectedTypes.floatProtected[][] param = owner.Card.GetParams(idx);
		// Overloads are tried from the longest down, so a row count between two listed lengths
		// takes the shorter constructor and ignores the extra rows, leaving the constructor
		// defaults for the rest. The last branch of each case still indexes fixed rows, so a card
		// with fewer rows throws an IndexOutOfRangeException.
		switch(skill.category)
        {
			// With seven rows, row 6 is the consume amount, where -1 spends every block of the
			// row-5 type. With five rows, the skill heals by row 4's ratio but consumes nothing,
			// because consumeBrickType defaults to None.
			case 1://攻击全体
				{
					if(param.Length >= 7)
					{
						newSkill = new AS_AttackAll((SkillMagnitudeType)(int)param[0][0], param[1][0], (AttributeType)(int)param[2][0], (AttackType)(int)param[3][0], param[4][0], (BlockType)(int)param[5][0], (int)param[6][0]);
					}
					else if(param.Length >= 6)
					{
						newSkill = new AS_AttackAll((SkillMagnitudeType)(int)param[0][0], param[1][0], (AttributeType)(int)param[2][0], (AttackType)(int)param[3][0], param[4][0], (BlockType)(int)param[5][0]);
					}
					else if(param.Length >= 5)
					{
						newSkill = new AS_AttackAll((SkillMagnitudeType)(int)param[0][0], param[1][0], (AttributeType)(int)param[2][0], (AttackType)(int)param[3][0], param[4][0]);
					}
					else if(param.Length >= 4)
					{
						newSkill = new AS_AttackAll((SkillMagnitudeType)(int)param[0][0], param[1][0], (AttributeType)(int)param[2][0], (AttackType)(int)param[3][0]);
					}
					else if(param.Length >= 3)
					{
						newSkill = new AS_AttackAll((SkillMagnitudeType)(int)param[0][0], param[1][0], (AttributeType)(int)param[2][0]);
					}
					else
					{
						// This branch reads rows 0 and 1, so at least two rows are required;
						// attribute and attack type default to None and Normal.
						newSkill = new AS_AttackAll((SkillMagnitudeType)(int)param[0][0], param[1][0]);
					}
					break;
				}
			// Shorter cards drop arguments from the end, so rows 5 and then 4 are the first to
			// fall back to AS_AttackOne's defaults.
			case 2://攻击单体
				{
//				param[0][0]: 0:倍率 1:固定数值
//				param[1][0]: 傷害數值
//				param[2][0]: 屬性
//				param[3][0]: 攻擊類型
//				param[4][0]: 暈眩機率
//				param[5][0]: 強制打倒機率
					if(param.Length >= 6)
					{
						newSkill = new AS_AttackOne((SkillMagnitudeType)(int)param[0][0], param[1][0], (AttributeType)(int)param[2][0], (AttackType)(int)param[3][0], param[4][0], param[5][0]);
					}
					else if(param.Length >= 5)
					{
						newSkill = new AS_AttackOne((SkillMagnitudeType)(int)param[0][0], param[1][0], (AttributeType)(int)param[2][0], (AttackType)(int)param[3][0], param[4][0]);
					}
					else if(param.Length >= 4)
					{
						newSkill = new AS_AttackOne((SkillMagnitudeType)(int)param[0][0], param[1][0], (AttributeType)(int)param[2][0], (AttackType)(int)param[3][0]);
					}
					else if(param.Length >= 3)
					{
						newSkill = new AS_AttackOne((SkillMagnitudeType)(int)param[0][0], param[1][0], (AttributeType)(int)param[2][0]);
					}
					else
					{
						newSkill = new AS_AttackOne((SkillMagnitudeType)(int)param[0][0], param[1][0]);
					}
					break;
				}
			// Rows 0 and 1 are the base and maximum ratios that AS_AttackAllBoostByHp blends by
			// the team's current Hp.
			case 3://攻擊全體(傷害依照血量比例)
				{
					if(param.Length >= 4)
					{
						newSkill = new AS_AttackAllBoostByHp(param[0][0], param[1][0], (AttributeType)(int)param[2][0], (AttackType)(int)param[3][0]);
					}
					else if(param.Length >= 3)
					{
						newSkill = new AS_AttackAllBoostByHp(param[0][0], param[1][0], (AttributeType)(int)param[2][0]);
					}
					else
					{
						newSkill = new AS_AttackAllBoostByHp(param[0][0], param[1][0]);
					}
					break;
				}
			// Rows 1 and 4 are cast to int and row 2 to BuffTime. A four-row card passes the block
			// type without the fifth argument.
			case 4://增加防禦力
				{
					if(param.Length >= 5)
					{
						newSkill = new AS_DefenseUp(param[0][0], (int)param[1][0], (BuffTime)(int)param[2][0], (BlockType)(int)param[3][0], (int)param[4][0]);
					}
					else if(param.Length >= 4)
					{
						newSkill = new AS_DefenseUp(param[0][0], (int)param[1][0], (BuffTime)(int)param[2][0], (BlockType)(int)param[3][0]);
					}
					else
					{
						newSkill = new AS_DefenseUp(param[0][0], (int)param[1][0], (BuffTime)(int)param[2][0]);
					}
					break;
				}
			// Accepts two to five rows, and row 0 is read as a SkillMagnitudeType, as in the
			// attack cases.
			case 5://直接恢复
				{
					if(param.Length >= 5)
					{
						newSkill = new AS_Heal((SkillMagnitudeType)(int)param[0][0], param[1][0], (int)param[2][0], (BlockType)(int)param[3][0], (int)param[4][0]);
					}
					else if(param.Length >= 4)
					{
						newSkill = new AS_Heal((SkillMagnitudeType)(int)param[0][0], param[1][0], (int)param[2][0], (BlockType)(int)param[3][0]);
					}
					else if(param.Length >= 3)
					{
						newSkill = new AS_Heal((SkillMagnitudeType)(int)param[0][0], param[1][0], (int)param[2][0]);
					}
					else
					{
						newSkill = new AS_Heal((SkillMagnitudeType)(int)param[0][0], param[1][0]);
					}
					break;
				}
			case 6://自動恢復
				{
					if(param.Length >= 5)
					{
						newSkill = new AS_AutoHeal(param[0][0], (int)param[1][0], (BuffTime)(int)param[2][0], (BlockType)(int)param[3][0], (int)param[4][0]);
					}
					else if(param.Length >= 4)
					{
						newSkill = new AS_AutoHeal(param[0][0], (int)param[1][0], (BuffTime)(int)param[2][0], (BlockType)(int)param[3][0]);
					}
					else
					{
						newSkill = new AS_AutoHeal(param[0][0], (int)param[1][0], (BuffTime)(int)param[2][0]);
					}
					break;
				}
			// Rows 0 and 6 are whole block-type lists. A card with two to five rows takes the
			// two-argument overload, so rows 2 to 4 are ignored.
			case 7://特殊方塊轉換(方塊種類)
				{
					if(param.Length >= 8)
					{
						newSkill = new AS_BrickChangeByType(GetBlockTypeList(param[0]), (BlockType)(int)param[1][0], (int)param[2][0], (int)param[3][0], param[4][0], (int)param[5][0], GetBlockTypeList(param[6]), (int)param[7][0]);
					}
					else if(param.Length >= 7)
					{
						newSkill = new AS_BrickChangeByType(GetBlockTypeList(param[0]), (BlockType)(int)param[1][0], (int)param[2][0], (int)param[3][0], param[4][0], (int)param[5][0], GetBlockTypeList(param[6]));
					}
					else if(param.Length >= 6)
					{
						newSkill = new AS_BrickChangeByType(GetBlockTypeList(param[0]), (BlockType)(int)param[1][0], (int)param[2][0], (int)param[3][0], param[4][0], (int)param[5][0]);
					}
					else
					{
						newSkill = new AS_BrickChangeByType(GetBlockTypeList(param[0]), (BlockType)(int)param[1][0]);
					}
					break;
				}
			// Four to seven rows take the four-argument overload, so rows 4 onward count only when
			// all eight exist; fewer than four rows use the three-argument form.
			case 8://特殊方塊轉換(方塊數量)
				{
					if(param.Length >= 8)
					{
						newSkill = new AS_BrickChangeByAmount((BlockType)(int)param[0][0], (int)param[1][0], (int)param[2][0], (int)param[3][0], (int)param[4][0], (int)param[5][0], param[6][0], (int)param[7][0]); 
					}
					else if(param.Length >= 4)
					{
						newSkill = new AS_BrickChangeByAmount((BlockType)(int)param[0][0], (int)param[1][0], (int)param[2][0], (int)param[3][0]); 
					}
					else
					{
						newSkill = new AS_BrickChangeByAmount((BlockType)(int)param[0][0], (int)param[1][0], (int)param[2][0]);
					}
					break;
				}
			// Same row layout and length rule as category 8, built as AS_BrickChangeByGroup.
			case 9://特殊方塊轉換(方塊主屬性)
				{
					if(param.Length >= 8)
					{
						newSkill = new AS_BrickChangeByGroup((BlockType)(int)param[0][0], (int)param[1][0], (int)param[2][0], (int)param[3][0], (int)param[4][0], (int)param[5][0], param[6][0], (int)param[7][0]); 
					}
					else if(param.Length >= 4)
					{
						newSkill = new AS_BrickChangeByGroup((BlockType)(int)param[0][0], (int)param[1][0], (int)param[2][0], (int)param[3][0]); 
					}
					else
					{
						newSkill = new AS_BrickChangeByGroup((BlockType)(int)param[0][0], (int)param[1][0], (int)param[2][0]);
					}
					break;
				}
			// Only row 0 is read unless there are at least five rows.
			case 10://全部特殊方塊轉換
				{
					if(param.Length >= 5)
					{
						newSkill = new AS_BrickChangeAll(GetBlockTypeList(param[0]), (int)param[1][0], (int)param[2][0], param[3][0], (int)param[4][0]);
					}
					else
					{
						newSkill = new AS_BrickChangeAll(GetBlockTypeList(param[0]));
					}
					break;
				}
			// With fewer than four rows, only row 0 is read and the second argument is the literal
			// 0.
			case 11://時間停止大招
				{
					if(param.Length >= 4)
					{
						newSkill = new AS_TimeStop((int)param[0][0], (int)param[1][0], param[2][0], (int)param[3][0]);
					}
					else
					{
						newSkill = new AS_TimeStop((int)param[0][0], 0);
					}
					break;
				}
			// Same fallback as category 11: row 0 plus a literal 0.
			case 12://無消除大招
				{
					if(param.Length >= 4)
					{
						newSkill = new AS_ElimiateStop((int)param[0][0], (int)param[1][0], param[2][0], (int)param[3][0]);
					}
					else
					{
						newSkill = new AS_ElimiateStop((int)param[0][0], 0);
					}
					break;
				}
			// No length check here: rows 0 to 3 are always read, so the card needs at least four
			// rows.
			case 13://下落倍率強化
				{
					newSkill = new AS_DropRate((BlockType)(int)param[0][0], param[1][0], (int)param[2][0], (BuffTime)(int)param[3][0]);
					break;
				}
			// Rows 0 and 1 are converted as attribute and racial type lists rather than single
			// values, and rows 5 and 6 are optional.
			case 14://攻擊加強(回合)
				{
					if(param.Length >= 7)
					{
						newSkill = new AS_AttackEnhance(GetAttributeTypeList(param[0]), GetRacialTypeList(param[1]), param[2][0], (int)param[3][0], (BuffTime)(int)param[4][0], (BlockType)(int)param[5][0], (int)param[6][0]);
					}
					else if(param.Length >= 6)
					{
						newSkill = new AS_AttackEnhance(GetAttributeTypeList(param[0]), GetRacialTypeList(param[1]), param[2][0], (int)param[3][0], (BuffTime)(int)param[4][0], (BlockType)(int)param[5][0]);
					}
					else
					{
						newSkill = new AS_AttackEnhance(GetAttributeTypeList(param[0]), GetRacialTypeList(param[1]), param[2][0], (int)param[3][0], (BuffTime)(int)param[4][0]);
					}
					break;
				}
			// Reads rows 0 to 4 unconditionally, so five rows are required.
			case 15://依照人數增減倍率
				{
					newSkill = new AS_BoostByRaceAmount(GetRacialTypeList(param[0]), param[1][0], param[2][0], (int)param[3][0], (BuffTime)(int)param[4][0]);
					break;
				}
			// Reads rows 0 to 3 unconditionally, and rows 0 and 1 are passed as whole lists.
			case 16://解方塊分享人
				{
					newSkill = new AS_ShareBrick(GetBlockTypeList(param[0]), GetAttributeTypeList(param[1]), param[2][0], (int)param[3][0]);
					break;
				}
			// Only the six-row form passes rows 2 to 5; otherwise just rows 0 and 1 are used.
			case 17://連續攻擊(回合)
				{
					if(param.Length >= 6)
					{
						newSkill = new AS_MultitudeAttack((int)param[0][0], (BuffTime)(int)param[1][0], (int)param[2][0], (int)param[3][0], param[4][0], (int)param[5][0]);
					}
					else
					{
						newSkill = new AS_MultitudeAttack((int)param[0][0], (BuffTime)(int)param[1][0]);
					}
					break;
				}
			// Five to eight rows take the five-argument overload, so rows 5 to 7 are used only
			// when all nine exist.
			case 18://防禦破壞(回合)
				{
					if(param.Length >= 9)
					{
						newSkill = new AS_GuardBreak(param[0][0], (int)param[1][0], (BuffTime)(int)param[2][0], (BlockType)(int)param[3][0], (int)param[4][0], (int)param[5][0], (int)param[6][0], param[7][0], (int)param[8][0]);
					}
					else if(param.Length >= 5)
					{
						newSkill = new AS_GuardBreak(param[0][0], (int)param[1][0], (BuffTime)(int)param[2][0], (BlockType)(int)param[3][0], (int)param[4][0]);
					}
					else if(param.Length >= 4)
					{
						newSkill = new AS_GuardBreak(param[0][0], (int)param[1][0], (BuffTime)(int)param[2][0], (BlockType)(int)param[3][0]);
					}
					else
					{
						newSkill = new AS_GuardBreak(param[0][0], (int)param[1][0], (BuffTime)(int)param[2][0]);
					}
					break;
				}
			// Three rows are required, read without a length check.
			case 19://恢復力上升(回合)
				{
					newSkill = new AS_RecoveryEnhance(param[0][0], (int)param[1][0], (BuffTime)(int)param[2][0]);
					break;
				}
			// The fallback reads row 0 only and passes 0 as the second argument.
			case 20://敵人行動順延
				{
					if(param.Length >= 5)
					{
						newSkill = new AS_Delay((int)param[0][0], (int)param[1][0], (int)param[2][0], param[3][0], (int)param[4][0]);
					}
					else
					{
						newSkill = new AS_Delay((int)param[0][0], 0);
					}
				}
			// This break sits outside the braced block, unlike most cases, but ends category 20
			// the same way.
			break;
			// The fallback passes rows 0 and 1 and a literal 0 as the third argument.
			case 21://縮短其他卡片CD
				{
					if(param.Length >= 4)
					{
						newSkill = new AS_ReduceCd((int)param[0][0], (int)param[1][0], param[2][0], (int)param[3][0]);
					}
					else
					{
						newSkill = new AS_ReduceCd((int)param[0][0], (int)param[1][0], 0);
					}
					break;
				}
			// Rows 4 to 6 are passed only when all seven exist, so a six-row card still takes the
			// four-argument overload.
			case 22://2格同屬性方塊盤面補充
				{
					if(param.Length >= 7)
					{
						newSkill = new AS_DoubleBrick(GetBlockTypeList(param[0]), (int)param[1][0], (BuffTime)(int)param[2][0], (int)param[3][0], (int)param[4][0], param[5][0], (int)param[6][0]);
					}
					else
					{
						newSkill = new AS_DoubleBrick(GetBlockTypeList(param[0]), (int)param[1][0], (BuffTime)(int)param[2][0], (int)param[3][0]);
					}
					break;
				}
			// Four to seven rows take the four-argument overload, and rows 4 to 7 count only when
			// all eight exist.
			case 23://消除時盤面補充
				{
					if(param.Length >= 8)
					{
						newSkill = new AS_ComboInsert((BlockType)(int)param[0][0], (int)param[1][0], (int)param[2][0], (BuffTime)(int)param[3][0], (int)param[4][0], (int)param[5][0], param[6][0], (int)param[7][0]);
					}
					else
					{
						newSkill = new AS_ComboInsert((BlockType)(int)param[0][0], (int)param[1][0], (int)param[2][0], (BuffTime)(int)param[3][0]);
					}
					break;
				}
			// Rows are drop ratio, merge ratio, time and buff type, then duration, boost type,
			// boost ratio and magnitude type for AS_SelfBoost. With fewer than eight rows those
			// last four keep their defaults of 0, 0, 0 and -1.
			case 24://加速技
			{
				if(param.Length >= 8)
				{
					newSkill = new AS_Acceleration(param[0][0], param[1][0], param[2][0], (BuffTime)(int)param[3][0], (int)param[4][0], (int)param[5][0], param[6][0], (int)param[7][0]);
				}
				else
				{
					newSkill = new AS_Acceleration(param[0][0], param[1][0], param[2][0], (BuffTime)(int)param[3][0]);
				}
				break;
			}
			// Four rows are required, and rows 1 and 2 are passed as floats.
			case 25://盤面方塊補充(消除顆數補充顆數相同)
				{
					newSkill = new AS_EliminateInsert((BlockType)(int)param[0][0], param[1][0], param[2][0], (BuffTime)(int)param[3][0]);
					break;
				}
			// Nine rows add a final int argument on top of the eight-row form, and four to seven
			// rows take the four-argument overload.
			case 26://COMBO時盤面補充
				{
					if(param.Length >= 9)
					{
						newSkill = new AS_ComboChainInsert((BlockType)(int)param[0][0], (int)param[1][0], param[2][0], (BuffTime)(int)param[3][0], (int)param[4][0],  (int)param[5][0], param[6][0], (int)param[7][0], (int)param[8][0]);
					}
					else if(param.Length >= 8)
					{
						newSkill = new AS_ComboChainInsert((BlockType)(int)param[0][0], (int)param[1][0], param[2][0], (BuffTime)(int)param[3][0], (int)param[4][0],  (int)param[5][0], param[6][0], (int)param[7][0]);
					}
					else
					{
						newSkill = new AS_ComboChainInsert((BlockType)(int)param[0][0], (int)param[1][0], param[2][0], (BuffTime)(int)param[3][0]);
					}
					break;
				}
			// Four rows are required, read without a length check.
			case 27://COMBO上升
				{
					newSkill = new AS_ComboIncrease(param[0][0], (int)param[1][0], (int)param[2][0], (BuffTime)(int)param[3][0]);
					break;
				}
			// Rows 3 to 5 are passed only in the six-row form.
			case 28://連鎖時間延長(回合)
				{
					if(param.Length >= 6)
					{
						newSkill = new AS_ComboChainDurationIncrease(param[0][0], param[1][0], (BuffTime)(int)param[2][0], (int)param[3][0], param[4][0], (int)param[5][0]);
					}
					else
					{
						newSkill = new AS_ComboChainDurationIncrease(param[0][0], param[1][0], (BuffTime)(int)param[2][0]);
					}
					break;
				}
			// Rows 3 to 6 are passed only when all seven exist.
			case 29://加速技無要求盤面型
			{
				if(param.Length >= 7)
				{
					newSkill = new AS_DropAcceleration(param[0][0], param[1][0], (BuffTime)(int)param[2][0], (int)param[3][0], (int)param[4][0], param[5][0], (int)param[6][0]);
				}
				else
				{
					newSkill = new AS_DropAcceleration(param[0][0], param[1][0], (BuffTime)(int)param[2][0]);
				}
				break;
			}
			// Three rows are required, with no length check.
			case 30://降落慢速發動速合型
			newSkill = new AS_MergeAcceleration(param[0][0], param[1][0], (BuffTime)(int)param[2][0]);
			break;
			// Row 0 is a block-type list, and row 3 is optional.
			case 31://雙倍方塊強化
				if(param.Length >= 4)
				{
					newSkill = new AS_DoubleUpgrade(GetBlockTypeList(param[0]), (int)param[1][0], (BuffTime)(int)param[2][0], (int)param[3][0]);
				}
				else
				{
					newSkill = new AS_DoubleUpgrade(GetBlockTypeList(param[0]), (int)param[1][0], (BuffTime)(int)param[2][0]);
				}
				break;
			// Row 3, when present, is a whole block-type list rather than a single value.
			case 32://咲夜SP技
				if(param.Length >= 5)
				{
					newSkill = new AS_SelfAttackEnhance(param[0][0], (int)param[1][0], (BuffTime)(int)param[2][0], GetBlockTypeList(param[3]), (int)param[4][0]);
				}
				else if(param.Length >= 4)
				{
					newSkill = new AS_SelfAttackEnhance(param[0][0], (int)param[1][0], (BuffTime)(int)param[2][0], GetBlockTypeList(param[3]));
				}
				else
				{
					newSkill = new AS_SelfAttackEnhance(param[0][0], (int)param[1][0], (BuffTime)(int)param[2][0]);
				}
				break;
			// Same layout as category 32, built as AS_SelfResurrection.
			case 33://藍佐奈SP技
				if(param.Length >= 5)
				{
					newSkill = new AS_SelfResurrection(param[0][0], (int)param[1][0], (BuffTime)(int)param[2][0], GetBlockTypeList(param[3]), (int)param[4][0]);
				}
				else if(param.Length >= 4)
				{
					newSkill = new AS_SelfResurrection(param[0][0], (int)param[1][0], (BuffTime)(int)param[2][0], GetBlockTypeList(param[3]));
				}
				else
				{
					newSkill = new AS_SelfResurrection(param[0][0], (int)param[1][0], (BuffTime)(int)param[2][0]);
				}
				break;
			// At least six rows are needed, and rows 0 and 6 are block-type lists.
			case 34://泽乃祢(AutoHeal+方塊數量比例配置)
				if(param.Length >= 8)
				{
					newSkill = new AS_AutoHealByBrickAmount(GetBlockTypeList(param[0]), param[1][0], param[2][0], param[3][0], (int)param[4][0], (BuffTime)(int)param[5][0], GetBlockTypeList(param[6]), (int)param[7][0]);
				}
				else if(param.Length >= 7)
				{
					newSkill = new AS_AutoHealByBrickAmount(GetBlockTypeList(param[0]), param[1][0], param[2][0], param[3][0], (int)param[4][0], (BuffTime)(int)param[5][0], GetBlockTypeList(param[6]));
				}
				else
				{
					newSkill = new AS_AutoHealByBrickAmount(GetBlockTypeList(param[0]), param[1][0], param[2][0], param[3][0], (int)param[4][0], (BuffTime)(int)param[5][0]);
				}
				break;
			// The fallback for two to five rows fills in 0, 0, 0 and -1 instead of reading rows 2
			// to 5.
			case 35://彗音毘古(消耗方块型)
				if(param.Length >= 7)
				{
					newSkill = new AS_BrickChangeByConsume((BlockType)(int)param[0][0], (BlockType)(int)param[1][0], (int)param[2][0], (int)param[3][0], param[4][0], (int)param[5][0], (int)param[6][0]);
				}
				else if(param.Length >= 6)
				{
					newSkill = new AS_BrickChangeByConsume((BlockType)(int)param[0][0], (BlockType)(int)param[1][0], (int)param[2][0], (int)param[3][0], param[4][0], (int)param[5][0]);
				}
				else
				{
					newSkill = new AS_BrickChangeByConsume((BlockType)(int)param[0][0], (BlockType)(int)param[1][0], 0, 0, 0, -1);
				}
				break;
			// Any category without a case gets AS_NoSkill, so newSkill is never null when the
			// fields below are set.
			default:
				newSkill = new AS_NoSkill();
				break;
		}
		// These fields are assigned after construction, so no skill constructor can read its
		// owner, manager or ids. id comes from the owner's ActiveSkillId for this index.
		newSkill.activeSkillType = skill.typeId;
		newSkill.iconId = skill.iconId;
		newSkill.id = owner.ActiveSkillId(idx);
		newSkill.activeSkillIdx = idx;
		newSkill.owner = owner;
		newSkill.manager = this;
		return newSkill;
	}
	public void CastSkill(TeammateData teammate, int idx, System.Action<TeammateData, int> onComplete)
	{
		// A fresh skill object is built on every cast, and onComplete is attached before Cast is
		// called.
		BaseActiveSkill newSkill = CreateSkill(teammate, idx);
		newSkill.onComplete = onComplete;
		// Only a successful Cast adds the skill to the current list and records its type with
		// AttackController under the teammate's team index; a failed cast leaves nothing here.
		if(newSkill.Cast() == true)
		{
			AddSkill(newSkill);
			BaseSingleton<AttackController>.GetInstance().AddActiveSkillData(teammate.TeamIndex, newSkill.activeSkillType);
		}
	}
	public bool CanCastSkill(TeammateData teammate, int idx)
	{
		// Builds a throwaway skill only to ask CanCast; it is never cast or added to the list. For
		// AS_AttackAll with a consume amount of -1, this asks _ContainsBlocks for just one block.
		BaseActiveSkill newSkill = CreateSkill(teammate, idx);
		bool ret = newSkill.CanCast();
		return ret;
	}
	public void StopAllTimeBasedSkill()
	{
		// Calls StopTimer on every skill in the current list. The cast assumes the list holds
		// BaseActiveSkill objects, which is what CastSkill and LoadParameter add.
		for(int i = 0; i < _currentSkillList.Count; ++i)
		{
			BaseActiveSkill skill = (BaseActiveSkill)_currentSkillList[i];
			skill.StopTimer();
		}
	}
	public void SaveParameter(string key)
	{
		// The count is written first, under the key plus a fixed suffix, and each skill then saves
		// under key[i]. LoadParameter reads the count back and rebuilds the skills in the same
		// index order.
		Restore.GetInstance().AddData("Parse5", key + "ka#", _currentSkillList.Count, false);
		for(int i = 0; i < _currentSkillList.Count; ++i)
		{
			BaseActiveSkill skill = (BaseActiveSkill)_currentSkillList[i];
			skill.SaveParameter(key + "[" + i + "]");
		}
	}
	public void LoadParameter(string key)
	{
		// Clearing first drops any skills left from before, so the loop's entries start at index
		// 0.
		_currentSkillList.Clear();
		int count = Restore.GetInstance().LoadData<int>("Parse5", key + "ka#");
		for(int i = 0; i < count; ++i)
		{
			// Each entry is rebuilt from a teammate id and a skill index stored under key[i] with
			// two fixed suffixes. CreateSkill then makes a new object exactly as a cast would.
			int teammateId = Restore.GetInstance().LoadData<int>("Parse5", key + "[" + i + "]ia#");
			TeammateData teammate = BaseSingleton<TeamController>.GetInstance().GetTeammate(teammateId);
			int skillIdx = Restore.GetInstance().LoadData<int>("Parse5", key + "[" + i + "]qj#");
			BaseActiveSkill skill = CreateSkill(teammate, skillIdx);
			AddSkill(skill);
			// The skill is read back by index i and given its saved state. Unlike CastSkill, no
			// Cast runs, no onComplete is set and nothing is recorded with AttackController.
			BaseActiveSkill newSkill = (BaseActiveSkill)_currentSkillList[i];
			newSkill.LoadParameter(key + "[" + i + "]");
		}
	}
}
