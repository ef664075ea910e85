/*
 * Direct skill projectile that, on SetDamage, fires its effect animator's ACTION trigger, then
 * makes the owner attack the target.
 */
using UnityEngine;

public class Unit_Skill_FireMagician_1 : ProjectlleDirect 
{
	public EffectAnimationControl	anim;
	protected override void SetDamage() {
		anim.SetAnimatorTrigger (EffectAnimationControl.TriggerType.ACTION);
		m_ParentUnit.TargetAttack( m_TargetUnit );
	}
}
