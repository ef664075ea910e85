/*
 * Creates an ally copy of its attack target and then leaves play. AttackActionEvent reads the
 * target's code and distance, and Polymoph creates a unit of that code on the ally side at this
 * unit's position. ChangeDelay then deactivates this unit 0.1 seconds later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Unit_Polymoph : ShotDistanceUnit
{
    private float m_fEnemyDistance;

    public override void AttackActionEvent()
    {
        if (!m_bLobby)
        {
            if (m_TargetUnit != null)
            {
                string TargetCode = m_TargetUnit.GetUnitCode;
                m_fEnemyDistance = m_TargetUnit.m_sDistance;
                Polymoph(TargetCode);
            }
        }
    }

    private void Polymoph(string m_sPolyCode)
    {
        int percent = CalcSummonUnitStatusPercent();
        // Stats come from this unit's own code and level; only the distance is taken from the
        // target.
        gStruct.UnitInfo unit = gFunction.CalcEnemyLevel(GetUnitCode, m_iUnitLevel, false);
        unit.m_sDistance = m_fEnemyDistance.ToString();
        BaseUnit obj = GameDataManager.Instance.m_cDefenceControl.CreateUnit(m_sPolyCode, DefenceGameControl.BaseCamp.Ally, unit, "Ally");

        if (obj != null)
        {
            obj.transform.localPosition = transform.localPosition;
            StartCoroutine(ChangeDelay());
        }
    }


    IEnumerator ChangeDelay()
    {
        yield return new WaitForSeconds(0.1f);
        SetAlive(false);
    }

    private int CalcSummonUnitStatusPercent()
    {
        // Random.Range with ints excludes its maximum, so level 5 gives a value from 15 to 25.
        int ret = 10 + m_iUnitLevel + UnityEngine.Random.Range(0, 11);
        return ret;
    }
}
