/*
 * In MoveEvent, picks its target with SearchHealTargetUnit within GetDistance, attacking it when
 * one is found and walking otherwise. AttackDelay then ends each attack after the delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Unit_GreenHeler_1 : ShotDistanceUnit
{
  
    protected override void MoveEvent()
    {
        if (GameDataManager.Instance.m_cDefenceControl != null)
        {
            BaseUnit AttackTarget = SearchHealTargetUnit(GetDistance);

            if (AttackTarget == null)
            {
                Move();
            }
            else
            {
                AttackEvent(AttackTarget);
            }
        }
    }

    protected override IEnumerator AttackDelay()
    {
        base.AttackDelay();

        // The flag must already be set when the coroutine starts; otherwise it ends at once
        // without waiting.
        if (m_bAttackDelayState)
        {
            yield return new WaitForSeconds(GetAttackDelay);

            // After the wait the target is dropped and the action returns to MOVE, so MoveEvent
            // searches again on the next update; the flag is cleared either way.
            if (CheckActionState() && (!m_bLobby))
            {
                m_TargetUnit = null;
                m_AnimatorScripts.MecanimTargetState(false);

                if (m_bBossState)
                {
                    m_AnimatorScripts.MecanimOnTrigger(BaseUnit.MecanimState.BOSSATTACKEND);
                }
                else
                {
                    m_AnimatorScripts.MecanimOnTrigger(BaseUnit.MecanimState.ALIVE);
                }
                Action = BaseUnit.ActionState.MOVE;
            }
            m_bAttackDelayState = false;
        }
    }
}
