/*
 * Base for unit skill effects. Init records the casting unit. SetSkill stores the start, end and
 * target, resets the transform and calls the subclass's Move. Subclasses implement Move and
 * SetDamage, may reparent onto the target or caster, and can hide themselves with DelayEndOut.
 */
using System.Collections;
using UnityEngine;

public abstract class UnitSkillBase : MonoBehaviour
{
    protected BaseUnit m_TargetUnit;
    protected BaseUnit m_ParentUnit;
    protected Vector3 m_vStartPosition = new Vector3();
    protected Vector3 m_vEndPosition = new Vector3();

    public virtual void Init(BaseUnit m_Unit)
    {
        m_ParentUnit = m_Unit;
    }

    public virtual void SetSkill(Vector3 StartPosition, Vector3 EndPosition, BaseUnit Target)
    {
        m_vStartPosition = StartPosition;
        m_vEndPosition = EndPosition;
        m_TargetUnit = Target;
        transform.localScale = Vector3.one;
        transform.localPosition = Vector3.zero;
        // Move runs after the reset, so it can override position and scale; subclass overrides
        // that call base first can override them again afterwards.
        Move();
    }

    protected void LocationTargetChild(float m_fHigh, float m_fSize)
    {
        transform.parent = m_TargetUnit.transform;
        transform.localPosition = new Vector3(0, m_fHigh, -1f);
        transform.localScale = Vector3.one * m_fSize;
    }

    protected void LocationParentChild(float m_fHigh, float m_fSize)
    {
        transform.parent = m_ParentUnit.transform;
        transform.localPosition = new Vector3(0, m_fHigh, -1f);
        transform.localScale = Vector3.one * m_fSize;
    }

    protected abstract void Move();

    protected abstract void SetDamage();

    protected IEnumerator DelayEndOut(float m_fDelayTime)
    {
        yield return new WaitForSeconds(m_fDelayTime);
        gameObject.SetActive(false);
    }
}
