/*
 * During play, when CheckHpPercentCalc passes and the cooldown has run out, the boss gathers
 * living ally-camp units, filters them through CheckTargetTower and starts its skill animation.
 * The attack event then damages every gathered unit, sending bosses to BossAttack and the rest to
 * SetHp. UseSkill fills the shared list, and the event reads it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Mon_Boss_OrgBoss : StageTargetUnit
{
    protected float m_fSkillUseLastTime = 0;

    protected int m_iSkillStartHpPercent = 30;

    protected float m_fSkillDelayTime = 10;

    /// <summary>
    /// The list is protected, so subclasses can reach the targets chosen by UseSkill.
    /// </summary>
    protected List<BaseUnit> TargetUnitList = new List<BaseUnit>();

    protected override void Awake()
    {
        base.Awake();
        // The cooldown takes the attack delay in place of the default 10.
        m_fSkillDelayTime = GetAttackDelay;
    }

    public override void UpdateCorutine()
    {
        m_iSkillStartHpPercent = GetAttackHpPercent();
        if (GameDataManager.Instance.m_cGameManager.GetStageState != GameManager.StageState.PLAY)
            return;

        if (CheckHpPercentCalc(m_iSkillStartHpPercent))
        {
            if (gFunction.CollTimeCalc(m_fSkillDelayTime, m_fSkillUseLastTime))
                UseSkill();
        }
    }

    public void UseSkill()
    {
        TargetUnitList.Clear();
        TargetUnitList.AddRange(GameDataManager.Instance.m_cDefenceControl.GetAliveUnitList(DefenceGameControl.BaseCamp.Ally));
        CheckTargetTower(ref TargetUnitList);
        if (TargetUnitList.Count > 0)
        {
            // The cooldown restarts only when at least one target is left after filtering.
            m_fSkillUseLastTime = Time.time;
            m_AnimatorScripts.MecanimOnTrigger(MecanimState.SKILL);
        }
    }
    public override void AttackActionEvent()
    {
        if (TargetUnitList.Count > 0)
        {
            for (int i = 0; i < TargetUnitList.Count; i++)
            {
                // 보스몬 일 경우 보스 데미지로
                if (TargetUnitList[i].m_bBossState)
                {
                    BossAttack(TargetUnitList[i], TargetUnitList.Count);
                }
                else
                    TargetUnitList[i].SetHp(GetDamage, this);
            }
        }
    }
}
