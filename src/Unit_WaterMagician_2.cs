using UnityEngine;

//물마법사 2차 전직
public class Unit_WaterMagician_2:LongDistanceUnit //물마법사의 파생 클래스
{
	Unit_Skill_WaterMagician_2  anim;
	
	protected override void Awake()
	{
		base.Awake();
		// anim stays null if the projectile object is not a Unit_Skill_WaterMagician_2.
		anim=m_UsedProjectleObject as Unit_Skill_WaterMagician_2;
	}
	
	
	public override void AttackActionEvent()
	{
		if(m_TargetUnit!=null)
		{
			//시작점 원형에 넣어줍니다
			anim.anim.SetAnimatorTrigger(EffectAnimationControl.TriggerType.START);
			
			base.AttackActionEvent();
		}
	}
	
}
