/*
 * When its attack event fires and a target exists, it launches its skill object at the target's
 * local position.
 */
using UnityEngine;

public class Mon_GoblinBM : SkillDistanceUnit
{
    public override void AttackActionEvent()
    {
        if (m_TargetUnit != null)
        {
            Vector3 EndPos = m_TargetUnit.transform.localPosition;
            m_UsedSkillObject.SetSkill(EndPos, EndPos, m_TargetUnit);
        }
    }
}
