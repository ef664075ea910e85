/*
 * On attack, spreads conditions to enemies near the struck target. Up to m_fValue1 of the units
 * found within 50 of it each get an m_fPercent roll. Each success applies one condition chosen at
 * random from AttackSetConditionList.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 연금술사
/// </summary>
public class Unit_Alchemist_2 : ShotDistanceUnit
{

    protected override void SetAttackConditionState(BaseUnit Target)
    {
        if (AO_AlchemistCondition != null)
        {
            List<BaseUnit> TargetList = GameDataManager.Instance.m_cDefenceControl.GetDistanceInUnit(Target.transform.localPosition, GetEnemyTag(), 50);

            // Convert.ToInt32 rounds halves to even, so 2.5 allows 2 units; the cap below then
            // trims this to the number found, e.g. 3 allowed and 2 found gives 2.
            int iStaticCount = System.Convert.ToInt32(AO_AlchemistCondition.m_fValue1);

            if (iStaticCount > (TargetList.Count))
            {
                iStaticCount = TargetList.Count;
            }

            for (int i = 0; i < iStaticCount; i++)
            {
                if (gFunction.PercentCalc(AO_AlchemistCondition.m_fPercent))
                {
                    int idx = Random.Range(0, AttackSetConditionList.Count);
                    TargetList[i].SetConditionState(AttackSetConditionList[idx]);
                }
            }
        }
    }
}
