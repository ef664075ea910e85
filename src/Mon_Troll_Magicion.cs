/*
 * A skill monster whose attack event launches its skill object at the target's local position, and
 * does so only when both the target and the skill object exist.
 */
using UnityEngine;

public class Mon_Troll_Magicion : SkillDistanceUnit
{
    public override void AttackActionEvent()
    {
        if (m_TargetUnit != null && m_UsedSkillObject != null)
        {
            Vector3 EndPos = m_TargetUnit.transform.localPosition;
            // The same position is passed as both the start and the end.
            m_UsedSkillObject.SetSkill(EndPos, EndPos, m_TargetUnit);
        }
    }
}
