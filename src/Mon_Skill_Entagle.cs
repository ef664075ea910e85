/*
 * Attaches an entangle effect to the target, deals the caster's damage once, and on a successful
 * roll at the set chance applies a timed Slow condition.
 */
using UnityEngine;

public class Mon_Skill_Entagle : UnitSkillBase
{
    public EffectAnimationControl m_Animator;
    /// <summary>
    /// Used both as the chance for the roll and as a value passed into the Slow condition.
    /// </summary>
    protected int m_iConditonPercent = 100;
    protected float m_fSlowDelayTime = 5f;

    public override void SetSkill(Vector3 StartPosition, Vector3 EndPosition, BaseUnit Target)
    {
        base.SetSkill(StartPosition, EndPosition, Target);
        // Reparents the effect under the target after base setup so it follows the target, at
        // local y -1.5 and scaled 10 times.
        LocationTargetChild(-1.5f, 10f);
        gameObject.SetActive(true);
        m_Animator.SetAnimatorTrigger(EffectAnimationControl.TriggerType.START);
        SetDamage();
    }

    protected override void Move()
    {
    }

    protected override void SetDamage()
    {
        m_TargetUnit.SetHp(m_ParentUnit.GetDamage, m_ParentUnit, true, false);
        if (gFunction.PercentCalc(m_iConditonPercent))
        {
            gClass.ConditionState tConditonState =
                BaseUnit.CreateConditionState(gConstant.ConditionState.Slow, m_fSlowDelayTime, "Troll_Magicion_Entangle",
                    m_iConditonPercent, 0f, 0f, 1);
            m_TargetUnit.SetConditionState(tConditonState);
        }
    }
}
