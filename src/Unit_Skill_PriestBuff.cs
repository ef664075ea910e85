/*
 * Shows a buff effect attached to the caster, offset 10 upward and scaled 10 times, and hides it
 * after two seconds; it applies no stat change itself.
 */
using System.Collections;
using UnityEngine;

public class Unit_Skill_PriestBuff : UnitSkillBase
{
    public override void SetSkill(Vector3 StartPosition, Vector3 EndPosition, BaseUnit Target)
    {
        base.SetSkill(StartPosition, EndPosition, Target);
        LocationParentChild(10f, 10f);
        gameObject.SetActive(true);
        StartCoroutine(DelayEnd());
    }

    protected override void Move()
    {
    }

    protected override void SetDamage()
    {
    }

    private IEnumerator DelayEnd()
    {
        yield return new WaitForSeconds(2.0f);
        gameObject.SetActive(false);
    }
}
