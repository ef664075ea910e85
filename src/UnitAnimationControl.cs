/*
 * Connects an Animator on a child object to the BaseUnit on its parent. Animation events call
 * SetAttackDelayEvent and AttackActionEvent, which reach the unit only while CheckActionState
 * holds. UnitDeathEvent acts only once that check fails. In the other direction the unit drives
 * the animator through MecanimOnTrigger and MecanimTargetState, which set named trigger and bool
 * parameters. Awake requires this component to sit on a direct child of the unit.
 */
using UnityEngine;
using System.Collections;

public class UnitAnimationControl: MonoBehaviour 
{
	protected BaseUnit UnitScripts;
	
	protected Animator m_Animator;
	
     // Use this for initialization
     void Awake()
	{
		// transform.parent must exist and carry a BaseUnit; the event handlers below use
		// UnitScripts without a null check.
		UnitScripts=transform.parent.GetComponent<BaseUnit>();
		m_Animator=GetComponent<Animator>();
	}
	
	

	public void SetAttackDelayEvent()
	{                            
		if(UnitScripts.CheckActionState())
		{
			UnitScripts.SettingAttackDelay();
		}
	
	}
	//  AttackSpeed=>AttackDelay(Left()) ==> Animation Event Invoke ==> AttackEventDelay(Left())
	public void AttackActionEvent()
	{                         
		if(UnitScripts.CheckActionState())
		{
			UnitScripts.AttackActionEvent();
		}
	}

	public void UnitDeathEvent()
	{
		if(UnitScripts!=null&&UnitScripts.CheckActionState()==false)
		{
			// Deactivation is deferred to a coroutine, so the unit stays alive for at least one
			// short wait after the death animation event.
			StartCoroutine(AliveOff());
		}
	}
	
	private IEnumerator AliveOff()
	{
		//일정 지연 시간 == 죽는 순간에 생성된 스판관련 오브젝트들(이펙트-화살) 모두삭제 할수 있게끔 
		yield return gConstant.FrameMinmumDelayTimeWait;
    
		// Only units tagged "Enemy" are reported to the game manager, and the report is made
		// before the unit is deactivated.
		if(UnitScripts.gameObject.CompareTag("Enemy"))
		{
			GameDataManager.Instance.m_cGameManager.EnemyUnitDeath();
		}
		
		UnitScripts.SetAlive(false);
	}
	
	public void MecanimOnTrigger(BaseUnit.MecanimState State)
	{
		// Triggers are set only while both the animator object and the unit object are active;
		// otherwise the request is dropped. A state with no case here also has no effect.
		if(m_Animator!=null&&m_Animator.gameObject.activeSelf
		   &&UnitScripts.gameObject.activeSelf)
		{
			switch(State)
			{
				case BaseUnit.MecanimState.ALIVE:
					m_Animator.SetTrigger("UnitAliveState");
					break;
				case BaseUnit.MecanimState.DEATH:
					m_Animator.SetTrigger("UnitDeathState");
					break;	
				case BaseUnit.MecanimState.MESS:
					m_Animator.SetTrigger("UnitMessState");
					break;	
				case BaseUnit.MecanimState.REATTACK:
					m_Animator.SetTrigger("UnitReAttackState");
					break;	
				case BaseUnit.MecanimState.CATCH:
					m_Animator.SetTrigger("catch");
					break;
				case BaseUnit.MecanimState.SKILL:
					m_Animator.SetTrigger("UnitSkillState");
					break;
				case BaseUnit.MecanimState.BOSSATTACKEND:
					m_Animator.SetTrigger("BossAttackEnd");
					break;
				case BaseUnit.MecanimState.BOSSMOVE:
					m_Animator.SetTrigger("BossMoveState");
					break;
				case BaseUnit.MecanimState.LANCECHAGE_1:
					m_Animator.SetTrigger("UnitCharge1");
					break;
				case BaseUnit.MecanimState.LANCECHAGE_2:
					m_Animator.SetTrigger("UnitCharge2");
					break;
			}
		}
	}
	
	public void MecanimTargetIn()
	{
		// Unlike MecanimTargetState, this sets the bool without checking m_Animator for null.
		m_Animator.SetBool("UnitTargetState",true);
	}
	
	public void MecanimTargetState(bool State,bool Lobby=false)
	{
		if(m_Animator!=null)
		{
			m_Animator.SetBool("UnitTargetState",State);
		}
	}

}
