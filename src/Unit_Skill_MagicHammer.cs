/*
 * Plays a hammer effect animation at the target's local position; the damage step is empty, so the
 * skill deals no damage itself.
 */
using UnityEngine;

public class Unit_Skill_MagicHammer : UnitSkillBase
{
    public EffectAnimationControl m_Animator;

    public override void SetSkill(Vector3 StartPosition, Vector3 EndPosition, BaseUnit Target)
    {
        base.SetSkill(StartPosition, EndPosition, Target);
        transform.localPosition = m_TargetUnit.transform.localPosition;
        gameObject.SetActive(true);
        m_Animator.SetAnimatorTrigger(EffectAnimationControl.TriggerType.START);
        SetDamage();
    }

    protected override void Move()
    {
    }

    protected override void SetDamage()
    {
    }
}
