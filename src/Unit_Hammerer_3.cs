/*
 * A single roll at the first condition's percent applies all of AttackSetConditionList to the
 * target or none of it. With A at 20% and B at 50%, B's percent is never read.
 */
using UnityEngine;

public class Unit_Hammerer_3 : ShotDistanceUnit
{

    protected override void SetAttackConditionState(BaseUnit Target)
    {
        if (Target != null)
        {
            if ((AttackSetConditionList != null) && (AttackSetConditionList.Count > 0) && gFunction.PercentCalc(AttackSetConditionList[0].m_fPercent))
            {
                for (int i = 0; i < AttackSetConditionList.Count; i++)
                {
                    Target.SetConditionState(AttackSetConditionList[i]);
                }
            }
        }
    }
}
