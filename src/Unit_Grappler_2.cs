/*
 * After the base damage, the current target is arc-moved to its position minus
 * GetNucBackDistance(true).
 */
using UnityEngine;

public class Unit_Grappler_2 : ShotDistanceUnit
{
    protected override void AttackDamage(BaseUnit Target)
    {
        if (m_TargetUnit != null)
        {
            base.AttackDamage(Target);
            m_TargetUnit.SetArcMove(m_TargetUnit.transform.position - GetNucBackDistance(true));
        }

    }
}
