/*
 * Moves a curse projectile in a straight line from start to end at a speed set by the caster's
 * distance stat, facing its direction of travel. It hides itself on arrival or on reaching the
 * target.
 */
using System.Collections;
using UnityEngine;

public class Unit_Skill_Curse : UnitSkillBase
{
    protected float m_fStartTime;

    public override void SetSkill(Vector3 StartPosition, Vector3 EndPosition, BaseUnit Target)
    {
        base.SetSkill(StartPosition, EndPosition, Target);
        if (StartPosition.x < EndPosition.x)
        {
            // Mirrors the sprite on x when it travels to the right.
            transform.localScale = new Vector3(-1f, 1f, 1f);
        }
        else
        {
            transform.localScale = Vector3.one;
        }
        transform.position = StartPosition;
        m_fStartTime = Time.time;
        gameObject.SetActive(true);
        StartCoroutine(MoveCorutine());
    }

    protected override void Move()
    {
    }

    private IEnumerator MoveCorutine()
    {
        float m_fValue = gFunction.Vector3ForVector2Distance(m_vStartPosition, m_vEndPosition);
        float m_fDistance = m_ParentUnit.GetDistance / 640f;
        // The rate is the caster distance over 640, divided by the path length. For example,
        // distance 320 gives 0.5 units a second; over a 2-unit path the rate is 0.25, so the lerp
        // finishes after 4 s.
        float m_fVV = (float)m_fDistance / (float)m_fValue;
        while (true)
        {
            yield return gConstant.FrameMinmumDelayTimeWait;
            transform.position = Vector3.Lerp(m_vStartPosition, m_vEndPosition, (Time.time - m_fStartTime) * m_fVV);
            // The hit check compares against the target's current position, or ends once the
            // projectile has reached the end of its path.
            if (gFunction.Vector3ForVector2Distance(transform.position, m_TargetUnit.transform.position) < 0.01f
                || (Time.time - m_fStartTime) * m_fVV >= 1f)
            {
                SetDamage();
                break;
            }
        }
    }

    protected override void SetDamage()
    {
        gameObject.SetActive(false);
    }
}
