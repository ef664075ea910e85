/*
 * Heals the target for the caster's full damage value as a fixed amount and keeps the effect
 * attached at the target's origin for two seconds; a null target does nothing.
 */
using UnityEngine;

public class Unit_Skill_Heal : UnitSkillBase
{
    protected float m_fEffectOutTime = 2f;

    public override void SetSkill(Vector3 StartPosition, Vector3 EndPosition, BaseUnit Target)
    {
        if (Target != null)
        {
            base.SetSkill(StartPosition, EndPosition, Target);
            LocationTargetChild(0f, 1f);
            gameObject.SetActive(true);
            SetDamage();
            StartCoroutine(DelayEndOut(m_fEffectOutTime));
        }
    }

    protected override void Move()
    {
    }

    protected override void SetDamage()
    {
        GameDataManager.Instance.m_cDefenceControl.Heal(m_TargetUnit, m_ParentUnit.GetDamage,
            DefenceGameControl.HealType.FIX);
    }
}
