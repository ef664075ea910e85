/*
 * Heals an ally found by SearchHealTargetUnit within m_fSkillDistance once the
 * AO_SkillState.m_fValue1-second cooldown has passed, and otherwise uses the inherited move or
 * attack. MoveEvent and the AttackDelay coroutine both test the cooldown through
 * gFunction.CollTimeCalc against m_fSkillUsedTime and then look for a heal target.
 * SkillAttackEvent restarts the cooldown and applies the heal.
 */
using UnityEngine;
using System.Collections;

public class Unit_Paladin : ShotDistanceUnit
{
    protected float m_fSkillUsedTime;
    /// <summary>
    /// Range passed to SearchHealTargetUnit.
    /// </summary>
    protected float m_fSkillDistance = 100f;

    protected override void MoveEvent()
    {
        if (CheckActionState())
        {
            if (gFunction.CollTimeCalc(AO_SkillState.m_fValue1, m_fSkillUsedTime))
            {
                BaseUnit SkillTargetUnit = SearchHealTargetUnit(m_fSkillDistance);

                if (SkillTargetUnit == null)
                    base.MoveEvent();
                else
                    SkillAttackEvent(SkillTargetUnit);
            }
            else
                base.MoveEvent();
        }
    }

    /// <summary>
    /// The heal is a fixed amount of GetDamage times m_fValue2 times 0.01; for example, damage 200
    /// and m_fValue2 30 give 200 * 30 * 0.01 = 60. The PALADIN_HEAL effect is then shown on the
    /// target with the value 2.
    /// </summary>
    protected virtual void SkillAttackEvent(BaseUnit m_Target)
    {
        if (m_Target != null)
        {
            m_fSkillUsedTime = Time.time;

            m_AnimatorScripts.MecanimOnTrigger(MecanimState.SKILL);
            Action = ActionState.ATTACK;

            // NOTE: 기본 데미지의 AO_SkillState.m_fValue2%만큼의 힐량을 형성하여 Heal. 
            GameDataManager.Instance.m_cDefenceControl.Heal(m_Target, GetDamage * AO_SkillState.m_fValue2 * 0.01f, DefenceGameControl.HealType.FIX);
            GameDataManager.Instance.m_cUnitEffectControl.SetBuffEffect(UnitEffectControl.BuffEffectType.PALADIN_HEAL, 2, m_Target);
        }
    }

    protected override System.Collections.IEnumerator AttackDelay()
    {
        if (m_bAttackDelayState == true)
        {
            yield return new WaitForSeconds(GetAttackDelay);

            if (CheckActionState() == true)
            {
                if (m_bLobby == false && gFunction.CollTimeCalc(AO_SkillState.m_fValue1, m_fSkillUsedTime) == true)
                {
                    BaseUnit SkillTargetUnit = SearchHealTargetUnit(m_fSkillDistance);

                    if (SkillTargetUnit == null)
                        ReAttack();
                    else
                        SkillAttackEvent(SkillTargetUnit);
                }
                else
                    ReAttack();

                // The flag stays set only when CheckActionState fails; in the lobby the unit just
                // re-attacks.
                m_bAttackDelayState = false;
            }
        }
    }
}
