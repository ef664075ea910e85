using UnityEngine;

//원거리 유닛 Root
public class ShotDistanceUnit : BaseUnit
{
  
	/// <summary>
	/// Runs each frame; conditions are checked only for non-boss units, and arc movement takes
	/// priority over normal movement.
	/// </summary>
	public override void UpdateCorutine()
	{
		//1.Flow
		if(GameDataManager.Instance.m_cGameManager.GetStageState==GameManager.StageState.PLAY)
		{
			if(m_bBossState==false)
			{
				CheckConditonEffectState();//매프레임 체크하므로 업데이트에서 호출(무조건)
			}

			if(m_bArcMoveState)
			{
				ArcMove();
			}
			else if(GetEnemyStopFlug()==false)
			{
				if(Action==ActionState.MOVE)
				{
					MoveEvent();
				}
			}
		}

		
		// The frame delay timer advances even when the stage is not in PLAY.
		SetFlameDelayTime();
	}
	
	protected virtual void MoveEvent()
	{
		//1.SearchTarget
		if(CheckActionState())
		{
			BaseUnit TargetUnit=SearchTargetUnit(GetDistance);
			
			if(TargetUnit==null)
			{
				// With no unit in range, the boss tower is the fallback target before moving on.
				TargetUnit=CheckBossTowerDistance();
				
				if(TargetUnit==null)
				{
					Move();
				}
				else
				{
					AttackEvent(TargetUnit);
				}
			}
			else
			{
				AttackEvent(TargetUnit);
			}
		}
	}
	
	protected virtual void AttackEvent(BaseUnit m_Target)
	{
		m_TargetUnit=m_Target;

		Action=ActionState.ATTACK;
		
		m_AnimatorScripts.MecanimTargetState(true);
	}

	//Attack Animation Event시 호출되어서 데이터와 이펙트 처리부분 
	public override void AttackActionEvent()
	{
		TargetAttack(m_TargetUnit);
	}
	
	public override void SettingAttackDelay()
	{
		// The delay coroutine is started by name so it can be looked up by that name.
		base.SettingAttackDelay();//Death 처리 base든 this든 밑에서 자신의 가상함수 호출						
		
		//AttackDelay Calc
		StartCoroutine("AttackDelay");//한번만 실행되고 종료됨
	}
}
