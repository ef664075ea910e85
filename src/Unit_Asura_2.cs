/*
 * On death, each CreateUnitSlot entry goes to CountingUnitCount with false before base.SetAlive
 * runs. SetConditionState is left empty, so conditions do nothing here.
 */
using UnityEngine;

public class Unit_Asura_2 : ShotDistanceUnit
{
    public override void SetAlive(bool state)
    {
        if (state == false && CreateUnitSlot.Count > 0)
        {
            for (int i = 0; i < CreateUnitSlot.Count; i++)
            {
                GameDataManager.Instance.m_cDefenceControl.CountingUnitCount(false, CreateUnitSlot[i], this);
            }
        }

        base.SetAlive(state);
    }

    public override void SetConditionState(gClass.ConditionState Condition) { }
}
