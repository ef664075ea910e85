/*
 * A unit whose skill object is cloned once in Awake from a template, bound to this unit, placed
 * under the projectile root and hidden until needed. During PLAY, each update checks condition
 * effects for non-boss units and then either follows an arc move or, when not stopped and in MOVE,
 * runs MoveEvent. MoveEvent looks for a target in range, falls back to the boss tower, and moves
 * only when neither exists. A found target is stored, the action switches to ATTACK and the
 * animator's target flag is set. SettingAttackDelay runs the base logic first and then starts
 * AttackDelay.
 */
using UnityEngine;

//스킬원거리유닛(생성할때 만들어놓고,필요할 때만 보여주고)
public class SkillDistanceUnit : BaseUnit
{
	//오리지널에서 복제하면됨
	public UnitSkillBase m_OriSKillObject;
	
	protected UnitSkillBase m_UsedSkillObject;
	
	protected override void Awake()
	{
		base.Awake();
		
		//복제처리
		if(m_OriSKillObject!=null&&GameDataManager.Instance.m_cDefenceControl!=null)
		{
			// The clone is made only when both the template and the defence control exist;
			// otherwise m_UsedSkillObject stays null.
			GameObject m_TargetObj=Instantiate(m_OriSKillObject.gameObject) as GameObject;
			m_UsedSkillObject=m_TargetObj.GetComponent<UnitSkillBase>();
			m_UsedSkillObject.Init(this);
			
			m_UsedSkillObject.transform.parent=GameDataManager.Instance.m_cDefenceControl.GetProjectleRoot;

			m_UsedSkillObject.gameObject.SetActive(false);
		}
	}
	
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
		
		
		// The frame delay is updated on every call, whatever the stage state.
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
	}
	
	public override void SettingAttackDelay()
	{
		//Death 처리 base든 this든 밑에서 자신의 가상함수 호출						
		base.SettingAttackDelay();
		//AttackDelay Calc
		StartCoroutine(AttackDelay());//한번만 실행되고 종료됨
	}
}
