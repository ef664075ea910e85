/*
 * With a 10% chance per call, swaps this unit for an inactive Unit_Werewolf_3 from the
 * controller's unit list. The wolf gets stats built from this unit and takes its camp, position
 * and equip mark, then comes alive and is counted. This unit runs its death event, and true
 * reports that the swap happened.
 */
using UnityEngine;

public class Unit_WerewolfH_3 : ShotDistanceUnit
{
    public override bool ChangeWolf()
    {
        if (gFunction.PercentCalc(10))
        {
            BaseUnit ChangeWolf = GameDataManager.Instance.m_cDefenceControl.GetAllUnit.Find(m => m.GetAliveState == false && m.name == "Unit_Werewolf_3");

            if (ChangeWolf == null)
            {
                // If no inactive wolf of that name exists, no swap happens even though the roll
                // succeeded.
                return false;
            }

            ChangeWolf.SetStatus(DefenceGameControl.CreatePlusUnitInfo(this, "Unit_Werewolf_3", "wolf"));
            ChangeWolf.transform.parent = GameDataManager.Instance.m_cDefenceControl.GetUnitRoot;
            GameDataManager.Instance.m_cDefenceControl.InitPosition(ChangeWolf, gFunction.ConvertTagToBasegame(GetAllyTag()), GetAllyTag());

            ChangeWolf.transform.localPosition = transform.localPosition;
            ChangeWolf.m_iEquipMark = m_iEquipMark;
            ChangeWolf.SetAlive(true);
            SetDeathEvent();
            GameDataManager.Instance.m_cDefenceControl.CountingUnitCount(true, ChangeWolf.m_iEquipMark, ChangeWolf);
            return true;
        }
        else
        {
            return false;
        }
    }
}
