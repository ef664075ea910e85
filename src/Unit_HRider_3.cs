/*
 * A charging rider. When a charge starts, MoveEvent records the start position, and
 * CheckChagingState turns the x distance travelled since then into a level of 0, 1 or 2 using
 * skill thresholds m_fValue1 and m_fValue2. A level's animation trigger fires only when the level
 * changes. AttackDamage ends the charge and picks the damage from the level and a piercing roll;
 * level 2 scales damage by m_fValue3 percent.
 */
using UnityEngine;

//기병3차
public class Unit_HRider_3 : ShotDistanceUnit
{
	private bool m_bChagingState;
	private int m_iChargeLevel;
		
	private Vector3 m_vChaginStartPosition=Vector3.zero;
	
	protected override void MoveEvent()
	{
		if(m_bChagingState==false)
		{
			m_bChagingState=true;
			// The start point uses localPosition, the same space CheckChagingState measures in.
			m_vChaginStartPosition=transform.localPosition;
			m_iChargeLevel=0;
		}
		
		//이펙트 처리 변경될 때만 이벤트 호출
		if(CheckChagingState()==1&&CheckChagingState()!=m_iChargeLevel)
		{
			m_iChargeLevel=1;
			m_AnimatorScripts.MecanimOnTrigger(BaseUnit.MecanimState.LANCECHAGE_1);
		}
		else if(CheckChagingState()==2&&CheckChagingState()!=m_iChargeLevel)
		{
			m_iChargeLevel=2;									   
			m_AnimatorScripts.MecanimOnTrigger(BaseUnit.MecanimState.LANCECHAGE_2);
		}
		
		
		base.MoveEvent();
	}
	
					
	protected override void AttackDamage(BaseUnit Target)
	{
		// No damage is applied at all while m_bAttackDamageState is set.
		if(m_bAttackDamageState==false)
		{
			// The piercing path passes false as SetHp's third argument. The plain path passes
			// true, except for a level-1 charge, which passes false. Example: level 2 with
			// m_fValue3 150 deals GetDamage*1.5.
			if(AO_AttackPiecing!=null&&gFunction.PercentCalc(AO_AttackPiecing.m_fPercent)) 
			{
				if(m_bChagingState)
				{
					// The level is still read after this reset because the start position is
					// unchanged, and the next MoveEvent begins a new charge from the current spot.
					m_bChagingState=false;
					
					switch(CheckChagingState())
					{
						case 0:
						case 1:
							Target.SetHp(GetDamage,this,false,false);
							break;
						case 2:
							Target.SetHp(GetDamage*AO_SkillState.m_fValue3*0.01f,this,true,false);
							
							break;
					}
					
				} // 관통 + 충전 X
				else
				{	Target.SetHp(GetDamage,this,false,false);	}
				
			}
			else // 그냥 평타
			{
				if(m_bChagingState)
				{
					m_bChagingState=false;
					
					switch(CheckChagingState())
					{
						case 0:
							Target.SetHp(GetDamage,this,true,false);
							break;
						case 1:
							Target.SetHp(GetDamage,this,false,false);
							break;
						case 2:
							Target.SetHp(GetDamage*AO_SkillState.m_fValue3*0.01f,this,true,false);
							
							break;
					}
					
				}
				else
				{	Target.SetHp(GetDamage,this,true,false);	}
								
			}
		}
	}
	private int CheckChagingState()
	{
		int inum=0;
		float MoveDistance=gFunction.Vector3ForXpositionDistance(transform.localPosition,m_vChaginStartPosition);
		
		// Both thresholds are strict. Example: with m_fValue1 50 and m_fValue2 120, moving 80
		// gives 1, moving 130 gives 2, and moving exactly 50 gives 0.
		if(MoveDistance>AO_SkillState.m_fValue1)
		{
			if(MoveDistance>AO_SkillState.m_fValue2)
			{
				return 2;
			}
			return 1;
		}
		
		return inum;
	}
	
}
