/*
 * Deals AO_SkillState.m_fValue2 to the enemies around a chosen target once the m_fValue1-second
 * cooldown has passed, and otherwise uses the inherited move or attack. MoveEvent and AttackDelay
 * both search for a target within m_fSkillDistance. SkillAttackEvent restarts the cooldown and
 * applies the hit.
 */
using UnityEngine;
using System.Collections;

public class Unit_DarkKnight : ShotDistanceUnit
{
	protected float m_fSkillUsedTime;
	/// <summary>
	/// Search range for the skill target; half of this value is used as the splash radius.
	/// </summary>
	protected float m_fSkillDistance = 150f;

	protected override void MoveEvent()
	{
		if (CheckActionState())
		{
			if (Time.time - m_fSkillUsedTime > AO_SkillState.m_fValue1)
			{
				BaseUnit SkillTargetUnit = SearchTargetUnit(m_fSkillDistance);

				if (SkillTargetUnit == null)
					base.MoveEvent();
				else
					SkillAttackEvent(SkillTargetUnit);
			}
			else
				base.MoveEvent();
		}
	}

	protected virtual void SkillAttackEvent(BaseUnit m_Target)
	{
		if (m_Target != null)
		{
			m_fSkillUsedTime = Time.time;

			m_AnimatorScripts.MecanimOnTrigger(MecanimState.SKILL);
			Action = ActionState.ATTACK;

			string enemyTag = GetEnemyTag();

			// With the default of 150, the splash radius is 75 around the target's local position.
			System.Collections.Generic.List<BaseUnit> rangeUnit = GameDataManager.Instance.m_cDefenceControl.GetDistanceInUnit(m_Target.transform.localPosition, enemyTag, m_fSkillDistance / 2);

			if (rangeUnit != null)
			{
				for (int i = 0; i < rangeUnit.Count; i++)
					rangeUnit[i].SetHp(AO_SkillState.m_fValue2, this, true, false);
			}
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
					BaseUnit SkillTargetUnit = SearchTargetUnit(m_fSkillDistance);

					if (SkillTargetUnit == null)
						ReAttack();
					else
						SkillAttackEvent(SkillTargetUnit);
				}
				else
					ReAttack();

				// The flag is left set when the unit could not act.
				m_bAttackDelayState = false;
			}
		}
	}
}
