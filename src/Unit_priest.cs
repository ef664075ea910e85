/*
 * A priest that moves until SearchAllyBuffTargetUnit finds an ally to buff, then treats that ally
 * as its attack target. After the attack delay, AttackDelay clears the target, drops the
 * animator's target flag, fires the boss-end or alive trigger and returns to MOVE.
 */
using UnityEngine;
using System.Collections;

//승려
public class Unit_priest : ShotDistanceUnit
{
	protected override void MoveEvent()
	{
		//2.Move or Attack
		if(CheckActionState())
		{
			//버프타겟체크 
			BaseUnit BuffTarget=SearchAllyBuffTargetUnit(gClass.Unit_Buff_Code.UNIT_PRIEST);
          
			if(BuffTarget==null)
			{
				Move();
			}
			else
			{
				//버프받는 친구 발견
				AttackEvent(BuffTarget);
			}
		}
	}

	protected override IEnumerator AttackDelay()
	{
		base.AttackDelay();
		if(m_bAttackDelayState)
		{
			yield return new WaitForSeconds(GetAttackDelay);
		
			if(CheckActionState()&&m_bLobby==false)
			{

				// The target is cleared so the next MoveEvent searches again rather than reusing
				// the same ally.
				m_TargetUnit=null;
				
				m_AnimatorScripts.MecanimTargetState(false);

				if(m_bBossState)
				{
					//ReAttack보스몬스터는 공격끝나면 걷는 속도랑 구분을 지어주면 좋을듯합니다
					m_AnimatorScripts.MecanimOnTrigger(BaseUnit.MecanimState.BOSSATTACKEND);
				}
				else
				{
					m_AnimatorScripts.MecanimOnTrigger(BaseUnit.MecanimState.ALIVE);
				}

				Action=ActionState.MOVE;
			}
			
			// The flag is cleared after the wait even when the action check fails, so a new delay
			// can start later.
			m_bAttackDelayState=false;
		}
	}
}
