/*
 * On each attack event, damages every enemy within 50 units of the current target's local position
 * with this unit's damage; nothing happens without a target.
 */
using System.Collections.Generic;
using UnityEngine;

public class Unit_Skill_Shingijun : ShotDistanceUnit
{
    public override void AttackActionEvent()
    {
        if (m_TargetUnit != null)
        {
            string m_strTag = GetEnemyTag();
            List<BaseUnit> DistanceTarget = GameDataManager.Instance.m_cDefenceControl.GetDistanceInUnit(
            m_TargetUnit.transform.localPosition, m_strTag, 50.0f);
            for (int i = 0; i < DistanceTarget.Count; i++)
            {
                DistanceTarget[i].SetHp(GetDamage, this, true, false);
            }
        }
    }
}
