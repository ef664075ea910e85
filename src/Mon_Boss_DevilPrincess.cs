/*
 * A boss that, during PLAY, fires its skill once its HP check passes and its attack-delay cooldown
 * has run out. It gathers the living allies as targets and plays the skill animation.
 * AttackActionEvent then goes through that stored list, sending bosses to BossAttack with the
 * target count and damaging other units directly.
 */
using UnityEngine;
using System.Collections.Generic;

using static gConstant;
using gClass;

public class Mon_Boss_DevilPrincess : StageTargetUnit
{
    float m_fSkillUseLastTime = 0f;
    float m_fSkillDelayTIme = 20f;
    int m_iSkillUseHpPercent = 30;

    List<BaseUnit> TargetUnitList = new List<BaseUnit>();

    protected override void Awake()
    {
        base.Awake();

        // The default of 20 seconds is replaced with the unit's attack delay after base setup.
        m_fSkillDelayTIme = GetAttackDelay;
    }

    public override void UpdateCorutine()
    {
        // The threshold is refreshed on every call, so it always matches GetAttackHpPercent.
        m_iSkillUseHpPercent = GetAttackHpPercent();

        if (GameDataManager.Instance.m_cGameManager.GetStageState == GameManager.StageState.PLAY
            && CheckHpPercentCalc(m_iSkillUseHpPercent)
            && gFunction.CollTimeCalc(m_fSkillDelayTIme, m_fSkillUseLastTime))
        {
            UseSkill();
        }
    }

    void UseSkill()
    {
        TargetUnitList.Clear();

        TargetUnitList.AddRange(GameDataManager.Instance.m_cDefenceControl.GetAliveUnitList(DefenceGameControl.BaseCamp.Ally));
        CheckTargetTower(ref TargetUnitList);

        // Only a non-empty target list starts the cooldown and the animation.
        if (TargetUnitList.Count > 0)
        {
            m_fSkillUseLastTime = Time.time;
            m_AnimatorScripts.MecanimOnTrigger(BaseUnit.MecanimState.SKILL);
        }
    }

    public override void AttackActionEvent()
    {
        for (int i = 0; i < TargetUnitList.Count; i++)
        {
            if (TargetUnitList[i].m_bBossState == true)
            {
                BossAttack(TargetUnitList[i], TargetUnitList.Count);
            }
            else
            {
                // Non-boss targets take plain damage, with false passed as SetHp's third argument.
                TargetUnitList[i].SetHp(GetDamage, this, false);
            }
        }
    }
}
