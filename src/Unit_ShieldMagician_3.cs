/*
 * On attack, applies the base buff logic to itself. Then, for each skill buff, it collects allies
 * within 150 units other than the attack target and buffs up to m_fValue2 of them, showing a buff
 * effect on each ally that accepts it.
 */
using UnityEngine;
using System.Collections.Generic;

public class Unit_ShieldMagician_3:ShotDistanceUnit
{
	protected override void SetAttackBuffState(BaseUnit Target)
	{
		// The base call receives this unit, not Target, so the caster is the base buff's subject.
		base.SetAttackBuffState(this);
		
		if(Target!=null)
		{
			for(int i=0;i<SkillSetBuffList.Count;i++) 
			{
				//쉴드마법사 공격 버프 방어력 (위치 이동때문에 스킬쪽 버프 1회만 적용->기존 버프코드를 삭제후 넣어주기때문)
				List<BaseUnit> TargetList=GameDataManager.Instance.m_cDefenceControl.GetDistanceInUnit(transform.localPosition,
				                                                                                             GetAllyTag(), 150f).FindAll((m) => m!=Target);

				// The count is capped to the allies found. Example: m_fValue2 of 3 with 2 allies
				// in range buffs 2. Which allies are chosen follows the list order from
				// GetDistanceInUnit.
				int TargetMaxCount =System.Convert.ToInt32(SkillSetBuffList[i].m_fValue2);

				if(TargetList.Count<TargetMaxCount)
				{
					TargetMaxCount=TargetList.Count;
				}
				for(int j=0;j<TargetMaxCount;j++)
				{
					// The effect is spawned only when SetBuffState returns true.
					if(TargetList[j].SetBuffState(SkillSetBuffList[i]))
					{
						GameDataManager.Instance.m_cUnitEffectControl.SetBuffEffect(gFunction.GetUnitBuffEffectEnum(GetUnitCode),
						                                                            SkillSetBuffList[i].m_fDelayTime,
						                                                            TargetList[j]);
					}
					
				}
			}
		}
	}
	
}
