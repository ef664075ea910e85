/*
 * When the unit dies, each entry in CreateUnitSlot is passed to the defence control's
 * CountingUnitCount with false, and then the base death handling runs. Condition states sent to
 * this unit have no effect.
 */
using UnityEngine;

public class Unit_Asura : ShotDistanceUnit
{
    public override void SetAlive(bool state)
    {
        if (state == false)
        {
            // If the slot count is anything other than 3, every slot is written to the Unity
            // console first.
            if (CreateUnitSlot.Count != 3)
            {
                for (int i = 0; i < CreateUnitSlot.Count; i++)
                {
                    Debug.Log(CreateUnitSlot[i]);
                }
            }

            if (CreateUnitSlot.Count > 0)
            {
                for (int i = 0; i < CreateUnitSlot.Count; i++)
                {
                    GameDataManager.Instance.m_cDefenceControl.CountingUnitCount(false, CreateUnitSlot[i], this);
                }
            }
        }

        base.SetAlive(state);
    }

    public override void SetConditionState(gClass.ConditionState Condition) { }
}
