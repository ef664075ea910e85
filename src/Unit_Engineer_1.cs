/*
 * Keeps a pool of three summoned walls for a ranged unit. SettingUnitOption creates the walls
 * inactive. AttackActionEvent counts attacks and, when the count is reached, revives a free wall
 * at the engineer's position. SetDeathEvent takes every wall down along with the engineer.
 */
using UnityEngine;
using System.Collections.Generic;

public class Unit_Engineer_1 : ShotDistanceUnit
{
    private int m_iCreateMaxCounter = 3;
    private int m_iSummonCounter = 5;
    private int m_iNowCounter;

    public GameObject OriSummonUnit;
    protected List<BaseUnit> UsedSummonUnit = new List<BaseUnit>();

    public override void SettingUnitOption()
    {
        base.SettingUnitOption();

        if(GameDataManager.Instance.m_cDefenceControl != null)
        {
            for (int i = 0; i < m_iCreateMaxCounter; i++)
            {
                GameObject OriObj = Instantiate(OriSummonUnit.gameObject) as GameObject;
                BaseUnit obj =  OriObj.GetComponent<BaseUnit>();
                obj.transform.parent = GameDataManager.Instance.m_cDefenceControl.GetProjectleRoot;
                obj.SetStatus(DefenceGameControl.CreatePlusUnitInfo(this, "Enginer_Wall_1", "Special"));
                obj.SetAlive(false);
                UsedSummonUnit.Add(obj);
            }
        }
    }

    public override void AttackActionEvent()
    {
        if (m_TargetUnit != null)
        {
            // Tracing from 0: attacks one to five raise the counter to 5, and the sixth summons a
            // wall and resets it to 0. If no wall is free, the counter stays at 5 and each later
            // attack retries.
            if (m_iSummonCounter <= m_iNowCounter)
            {
                BaseUnit AlreadyUnit = UsedSummonUnit.Find(m => m.GetAliveState == false);

                if (AlreadyUnit != null)
                {
                    m_iNowCounter = 0;
                    GameDataManager.Instance.m_cDefenceControl.InitPosition(AlreadyUnit, DefenceGameControl.BaseCamp.Ally, gameObject.tag);
                    // This is set after InitPosition, so the engineer's position is the one that
                    // stands.
                    AlreadyUnit.transform.localPosition = transform.localPosition;
                    AlreadyUnit.SetAlive(true);
                }

            }
            else
            {
                // The counter grows only while fewer than three walls are alive.
                if (UsedSummonUnit.FindAll(m => m.GetAliveState == true).Count != 3)
                {
                    m_iNowCounter++;
                }
            }
        }
    }

    public override void SetDeathEvent()
    {
        base.SetDeathEvent();

        for (int i = 0; i < UsedSummonUnit.Count; i++)
        {
            UsedSummonUnit[i].SetDeathEvent();
        }
    }
}
