/*
 * Item effect object that keeps only the START animator trigger; Move and SetDamage are empty
 * overrides.
 */
using UnityEngine;

public class ItemEffectControl : UnitSkillBase {

    public EffectAnimationControl m_Animator;

    public void StartEffect() {
        m_Animator.SetAnimatorTrigger(EffectAnimationControl.TriggerType.START);
    }

    protected override void Move() {

    }

    protected override void SetDamage() {
    }
}
