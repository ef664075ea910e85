/*
 * Heals the target for a third of the caster's damage value, for example 30 heals 10, with the
 * effect placed 5 above the target and hidden after two seconds; a null target only logs.
 */
using UnityEngine;

public class Unit_Skill_PaladinHeal : UnitSkillBase
{
    protected float m_fEffectOutTime = 2f;

    public override void SetSkill(Vector3 StartPosition, Vector3 EndPosition, BaseUnit Target)
    {
        if (Target != null)
        {
            base.SetSkill(StartPosition, EndPosition, Target);
            LocationTargetChild(5f, 1f);
            gameObject.SetActive(true);
            SetDamage();
            StartCoroutine(DelayEndOut(m_fEffectOutTime));
        }
        else
        {
            Debug.Log("Null 3 ");
        }
    }

    protected override void Move()
    {
    }

    protected override void SetDamage()
    {
        float m_fDamage = m_ParentUnit.GetDamage/3f;
        GameDataManager.Instance.m_cDefenceControl.Heal(m_TargetUnit, m_fDamage, DefenceGameControl.HealType.FIX);
    }
}
