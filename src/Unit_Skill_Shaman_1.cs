/*
 * Direct skill projectile driving an effect animator: the START trigger fires when it is launched,
 * and the ACTION trigger fires on hit, just before the owner attacks the target.
 */
using UnityEngine;

public class Unit_Skill_Shaman_1 : ProjectlleDirect 
{
	public EffectAnimationControl	anim;

	public override void SetProjectle (Transform m_tStartTarget, Vector3 m_vEndPosition, BaseUnit m_Target)
	{
		anim.SetAnimatorTrigger (EffectAnimationControl.TriggerType.START);
		base.SetProjectle (m_tStartTarget, m_vEndPosition, m_Target);
	}
	
	protected override void SetDamage() {
		anim.SetAnimatorTrigger (EffectAnimationControl.TriggerType.ACTION);
		m_ParentUnit.TargetAttack( m_TargetUnit );
	}
}
