/*
 * Places a poison cloud at the start position and ticks damage once per dwell interval on enemies
 * in range. Each tick deals a tenth of the caster's damage and may poison. Two coroutines run side
 * by side: one hides the cloud after the delay time, the other ticks damage. The poison tick value
 * is computed once per cast in Move.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Mon_Skill_PoisonCloud : UnitSkillBase
{
    protected float m_iPoisonDamage;
    protected float m_fDelayTime = 3f;
    protected float m_fDewellTime = 1f;
    protected float m_fPoisonDelayTime = 5f;
    protected float m_fPoisonDwellTime = 1f;
    protected int m_iConditionPercent = 20;
    protected float m_fDistance = 100f;


    protected override void Move()
    {
        transform.localPosition = m_vStartPosition;
        m_iPoisonDamage = BaseUnit.GetConditionRealDamage(gConstant.ConditionState.Poison,
                m_ParentUnit.GetDamage);
        gameObject.SetActive(true);
        StartCoroutine(SkillDelay());
        StartCoroutine(DwellDamage());
    }

    private IEnumerator DwellDamage()
    {
        // The loop has no exit of its own; it ends when SkillDelay deactivates the object, since
        // Unity stops a GameObject's coroutines when it is deactivated.
        while (true)
        {
            yield return new WaitForSeconds(m_fDewellTime);
            SetDamage();
        }
    }

    private IEnumerator SkillDelay()
    {
        yield return new WaitForSeconds(m_fDelayTime);
        gameObject.SetActive(false);
    }

    protected override void SetDamage()
    {
        string tEnemyName = m_ParentUnit.GetEnemyTag();
        List<BaseUnit> Targets =
            GameDataManager.Instance.m_cDefenceControl.GetDistanceInUnit(
                transform.localPosition, tEnemyName, m_fDistance);
        for (int i = 0; i < Targets.Count; i++)
        {
            if (gFunction.PercentCalc(m_iConditionPercent))
            {
                gClass.ConditionState tConditonState =
                    BaseUnit.CreateConditionState(gConstant.ConditionState.Poison, m_fPoisonDelayTime,
                        "Skill_PoisonCloud_Poison",
                        m_iConditionPercent, m_fPoisonDwellTime, m_iPoisonDamage, 1);
                Targets[i].SetConditionState(tConditonState);
            }
            // The direct hit is 10 percent of caster damage, for example 50 gives 5 per tick,
            // applied whether or not the poison roll succeeded.
            Targets[i].SetHp(m_ParentUnit.GetDamage * 0.1f, m_ParentUnit, true, false);
        }
    }
}
