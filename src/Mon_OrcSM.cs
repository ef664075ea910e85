/*
 * On its attack event it fires the skill object at the target, but only when both the target and
 * the skill object are set.
 */
using UnityEngine;

// 스킬 사용 몬
public class Mon_OrcSM : SkillDistanceUnit
{
    public override void AttackActionEvent()
    {
        if (m_TargetUnit != null && m_UsedSkillObject != null)
        {
            // The target's local position is passed as both the start and the end point.
            Vector3 EndPos = m_TargetUnit.transform.localPosition;
            m_UsedSkillObject.SetSkill(EndPos, EndPos, m_TargetUnit);
        }
    }
}
