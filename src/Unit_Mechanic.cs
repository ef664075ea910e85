/*
 * Gives a mechanic unit a single reusable summon: on wake it builds a hidden copy of OriSummonUnit
 * with stats taken from the mechanic. Each move tick it picks a nearby enemy or the boss tower and
 * walks on when neither is found. When a target exists and the cooldown has passed, the attack
 * revives the summon beside the mechanic. The summon dies with the mechanic.
 */
using UnityEngine;
using System.Collections;

public class Unit_Mechanic : ShotDistanceUnit
{
    public GameObject OriSummonUnit;
    protected BaseUnit UsedSummonUnit;
    float m_fLastSummonTIme = 0;
    float m_fResummonTime = 10f;
    
    protected override void Awake()
    {
        base.Awake();

        // The summon is only created when a defence control exists, because it is parented under
        // that control's projectile root.
        if(GameDataManager.Instance.m_cDefenceControl != null)
        {
            GameObject Obj = Instantiate(OriSummonUnit.gameObject) as GameObject;
            UsedSummonUnit = Obj.GetComponent<BaseUnit>();
            UsedSummonUnit.transform.parent = GameDataManager.Instance.m_cDefenceControl.GetProjectleRoot;
            UsedSummonUnit.SetStatus(CreateShingijun());
            // Kept hidden until the first attack revives it, so the same object is reused for
            // every summon.
            UsedSummonUnit.SetAlive(false);
        }
    }

    protected override void MoveEvent()
    {
        if(CheckActionState() == true)
        {
            BaseUnit _BestTarget = SearchTargetUnit(GetDistance);
            if(_BestTarget == null)
            {
                _BestTarget = CheckBossTowerDistance();
                if(_BestTarget == null)
                {
                    Move();
                }
                else
                {
                    // The time starts at 0, so the first summon needs Time.time above 10; a summon
                    // at 12 allows the next only after 22.
                    if(Time.time - m_fLastSummonTIme > m_fResummonTime)
                    {
                        AttackEvent(_BestTarget);
                    }    
                }   
            }
            else
            {
                if(Time.time - m_fLastSummonTIme > m_fResummonTime)
                {
                    AttackEvent(_BestTarget);
                }    

            }

            //BestTarget 탐색 후 인접타겟이 있으면 공격, 없으면 타워까지만 이동.
        }
    }

    public override void SetDeathEvent()
    {
        base.SetDeathEvent();
        UsedSummonUnit.SetDeathEvent();
    }

    public override void AttackActionEvent()
    {
        if(m_TargetUnit != null && UsedSummonUnit != null)
        {
            m_fLastSummonTIme = Time.time;
            GameDataManager.Instance.m_cDefenceControl.InitPosition(UsedSummonUnit, DefenceGameControl.BaseCamp.Ally, tag);
            // Set after InitPosition, so the summon appears at the mechanic's local position.
            UsedSummonUnit.transform.localPosition = transform.localPosition;
            UsedSummonUnit.SetAlive(true);

        }
    }

    gStruct.UnitInfo CreateShingijun()
    {
        gStruct.UnitInfo _Data = new gStruct.UnitInfo();
        _Data.m_iID = 999;
        _Data.m_sUnitCode = "Mecanic_Shin";
        _Data.m_sAttackSpeed = "50";
        _Data.m_sDistance= "20";
        _Data.m_sCreateCost = "0";
        _Data.EquipMark = "Special";
        // The summon copies the mechanic's hit points, damage and defence, and its speed of "0"
        // keeps it in place.
        _Data.m_sVitalPower = m_sMaxHp.ToString();
        _Data.m_sSpeed = "0";
        _Data.m_sAttackPower = m_sDamage.ToString();
        _Data.m_sDefencePower = m_sDefence.ToString(); 

        return _Data;
    }





    protected override IEnumerator AttackDelay()
    {
        if (m_bAttackDelayState == true)
        {
            yield return new WaitForSeconds(GetAttackDelay);

            // The flag stays set if the unit can no longer act after the wait.
            if (CheckActionState() == true)
            {
                // Outside the lobby the target is dropped and the unit goes back to moving.
                if (m_bLobby == false)
                {
                    m_TargetUnit = null;
                    m_AnimatorScripts.MecanimTargetState(false, false);
                    if (m_bBossState == false)
                        m_AnimatorScripts.MecanimOnTrigger(MecanimState.ALIVE);
                    else
                        m_AnimatorScripts.MecanimOnTrigger(MecanimState.BOSSATTACKEND);


                    Action = ActionState.MOVE;
                }
                m_bAttackDelayState = false;
            }
        }
    }
}
