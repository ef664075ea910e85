/*
 * Attacks every living enemy at once when AO_SkillState.m_fValue1 seconds have passed since
 * m_fSkillUsedTime, and otherwise uses the inherited move or attack. MoveEvent and the AttackDelay
 * coroutine make the same choice, and SkillAttackEvent restarts the cooldown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Unit_BattleMage_2 : ShotDistanceUnit
{
	protected float m_fSkillUsedTime;

	protected override void MoveEvent()
	{
		if (CheckActionState())
		{
			// For example, with m_fValue1 at 5 and the last use at 10s, the skill can fire after
			// 15s; with the field still at 0, it can fire after 5s.
			if (Time.time - m_fSkillUsedTime > AO_SkillState.m_fValue1)
			{
                List<BaseUnit> SkillTargetUnit = GameDataManager.Instance.m_cDefenceControl.GetAliveUnitList(gFunction.ConvertTagToBasegame(GetEnemyTag()));

				if (SkillTargetUnit.Count > 0)
					SkillAttackEvent(SkillTargetUnit);
				else
					base.MoveEvent();
			}
			else
				base.MoveEvent();
		}
	}

    protected virtual void SkillAttackEvent(List<BaseUnit> m_Target)
	{
		m_fSkillUsedTime = Time.time;

		m_AnimatorScripts.MecanimOnTrigger(MecanimState.SKILL);
		Action = ActionState.ATTACK;

		for (int i = 0; i < m_Target.Count; i++)
			TargetAttack(m_Target[i]);
	}

	protected override IEnumerator AttackDelay()
	{
		if (m_bAttackDelayState == true)
		{
			yield return new WaitForSeconds(GetAttackDelay);

			if (CheckActionState() == true)
			{
				if (m_bLobby == false && gFunction.CollTimeCalc(AO_SkillState.m_fValue1, m_fSkillUsedTime) == true)
				{
                    List<BaseUnit> SkillTargetUnit = GameDataManager.Instance.m_cDefenceControl.GetAliveUnitList(gFunction.ConvertTagToBasegame(GetEnemyTag()));

					if (SkillTargetUnit.Count > 0)
						SkillAttackEvent(SkillTargetUnit);
					else
						ReAttack();
				}
				else
					ReAttack();

				// The flag is cleared only when the unit could act; otherwise it stays set.
				m_bAttackDelayState = false;
			}
		}
	}
}
