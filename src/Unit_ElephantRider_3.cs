/*
 * A long-range unit with a knockback skill on a 10-second cooldown. Both MoveEvent and AttackDelay
 * check the cooldown first. When it is ready, they search within three quarters of the normal
 * range; a target there triggers SkillAttackEvent, and otherwise the normal move or re-attack path
 * runs. The skill stamps its use time, fires the SKILL trigger, switches to ATTACK and knocks the
 * target back with a 30% chance.
 */
using UnityEngine;
using System.Collections;

//코끼리기사 3차
public class Unit_ElephantRider_3:LongDistanceUnit
{
	private float m_fSkillUsedTime;
	private float m_fSkillDelayTime=10.0f;
	
	private int m_iKnuckBackPercent=30;

	protected override void MoveEvent()
	{
		//1.SearchTarget
		if(CheckActionState())
		{
			//Skill체크
			if(gFunction.CollTimeCalc(m_fSkillDelayTime,m_fSkillUsedTime))
			{
				//SkillTarget체크
				BaseUnit SkillTargetUnit=SearchTargetUnit(GetDistance/4.0f*3.0f);
				
				if(SkillTargetUnit==null)
				{
					base.MoveEvent();
				}
				else
				{
					SkillAttackEvent(SkillTargetUnit);
				}
			}
			else //일반공격
			{
				base.MoveEvent();
			}
		}
	}
	
	protected virtual void SkillAttackEvent(BaseUnit m_TargetUnit)
	{
		if(m_TargetUnit!=null)
		{
			// The cooldown is stamped only when the skill actually fires, so a failed search
			// leaves it ready for the next check.
			m_fSkillUsedTime=Time.time;
			m_AnimatorScripts.MecanimOnTrigger(BaseUnit.MecanimState.SKILL);
		
			Action=ActionState.ATTACK;
		
			if(gFunction.PercentCalc(m_iKnuckBackPercent))
			{
				//넉백
				m_TargetUnit.SetArcMove();
			}
		}
	}
	
	protected override IEnumerator AttackDelay()
	{
		if(m_bAttackDelayState)
		{
			yield return new WaitForSeconds(GetAttackDelay);
			
			if(CheckActionState()&&m_bLobby==false)
			{
				if(gFunction.CollTimeCalc(m_fSkillDelayTime,m_fSkillUsedTime))
				{
					BaseUnit SkillTargetUnit=SearchTargetUnit(GetDistance/4.0f*3.0f);
					
					if(SkillTargetUnit==null)
					{
						ReAttack();
					}
					else
					{
						SkillAttackEvent(SkillTargetUnit);
					}
				}
				else
				{
					ReAttack();
				}
				
				// The flag is cleared only if the unit still passes CheckActionState and is not in
				// the lobby; otherwise it stays set.
				m_bAttackDelayState=false;
			}
		}
	}
}
