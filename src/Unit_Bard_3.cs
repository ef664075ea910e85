/*
 * Buffs an ally once a cooldown has passed, and otherwise falls back to the inherited move or
 * attack. MoveEvent and the AttackDelay coroutine both test the cooldown from the first buff's
 * m_fValue2 against m_fSkillUsedTime, then look for an ally target. SkillAtaackEvent restarts the
 * cooldown. SkillSetBuffList must hold at least one entry.
 */
using UnityEngine;
using System.Collections;

public class Unit_Bard_3 : LongDistanceUnit
{
	/// <summary>
	/// Time.time of the last skill use. It starts at 0, so the first cooldown counts from the start
	/// of play.
	/// </summary>
	protected float m_fSkillUsedTime;

	protected override void MoveEvent()
	{
		if (CheckActionState())
		{
			if (gFunction.CollTimeCalc(SkillSetBuffList[0].m_fValue2, m_fSkillUsedTime))
			{
				BaseUnit SkillTargetUnit = SearchAllyBuffTargetUnit(gClass.Unit_Buff_Code.UNIT_BARD);

				if (SkillTargetUnit == null)
					base.MoveEvent();
				else
					SkillAtaackEvent(SkillTargetUnit);
			}
			else
				base.MoveEvent();
		}
	}

	protected virtual void SkillAtaackEvent(BaseUnit m_Target)
	{
		if (m_Target != null)
		{
			m_fSkillUsedTime = Time.time;

			m_AnimatorScripts.MecanimOnTrigger(MecanimState.SKILL);
			Action = ActionState.ATTACK;

			for (int i = 0; i < SkillSetBuffList.Count; i++)
			{
				// The effect is shown only for buffs that SetBuffState accepted.
				if (m_Target.SetBuffState(SkillSetBuffList[i]))
					GameDataManager.Instance.m_cUnitEffectControl.SetBuffEffect(UnitEffectControl.BuffEffectType.BARDBF, SkillSetBuffList[i].m_fDelayTime, m_Target);
			}
		}
	}

	protected override System.Collections.IEnumerator AttackDelay()
	{
		if (m_bAttackDelayState == true)
		{
			yield return new WaitForSeconds(GetAttackDelay);

			if (CheckActionState() == true && m_bLobby == false)
			{
				if (gFunction.CollTimeCalc(SkillSetBuffList[0].m_fValue2, m_fSkillUsedTime) == true)
				{
                    BaseUnit SkillTargetUnit = SearchAllyBuffTargetUnit(gClass.Unit_Buff_Code.UNIT_BARD);

					if (SkillTargetUnit == null)
						ReAttack();
					else
						SkillAtaackEvent(SkillTargetUnit);
				}
				else
					ReAttack();

				// The flag is cleared only when the unit could act outside the lobby; otherwise it
				// stays set.
				m_bAttackDelayState = false;
			}
		}
	}
}
