/*
 * Shows a crash effect at the end position when base setup calls Move; its damage step does
 * nothing.
 */
using UnityEngine;

public class Mon_Skill_Crash : UnitSkillBase
{
    public EffectAnimationControl m_Animator;

    protected override void Move()
    {
        transform.localPosition = m_vEndPosition;
        m_Animator.SetAnimatorTrigger(EffectAnimationControl.TriggerType.START);
        gameObject.SetActive(true);
        SetDamage();
    }

    protected override void SetDamage()
    {
    }
}
