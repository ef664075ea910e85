/*
 * During play, when CheckHpPercentCalc passes for the percent from GetAttackHpPercent and the
 * skill cooldown has run out, the boss gathers every living ally-camp unit, filters them through
 * CheckTargetTower and starts its skill animation. The animation's attack event then damages each
 * gathered unit and may knock back the non-bosses. UseSkill must fill TargetUnitList before that
 * event reads it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Mon_Boss_OrcLord : StageTargetUnit
{
    protected float m_fSkillUseLastTime = 0;

    protected int m_iSkillStartHpPercent = 30;

    protected float m_fSkillDelayTime = 10;

    protected int m_iNuckBackPercent = 10;

    private List<BaseUnit> TargetUnitList = new List<BaseUnit>();

    protected override void Awake()
    {
        base.Awake();
        // The cooldown takes the unit's attack delay in place of the default 10.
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
            // The cooldown restarts only if a target is left after filtering; with none, the next
            // update tries again.
            m_fSkillUseLastTime = Time.time;
            m_AnimatorScripts.MecanimOnTrigger(MecanimState.SKILL);
        }
    }
    public override void AttackActionEvent()
    {
        for (int i = 0; i < TargetUnitList.Count; i++)
        {
            // Each non-boss target rolls separately against m_iNuckBackPercent, which is 10 by
            // default; bosses are never knocked back.
            if (gFunction.PercentCalc(m_iNuckBackPercent) && !TargetUnitList[i].m_bBossState)
            {
                TargetUnitList[i].SetArcMove(TargetUnitList[i].transform.position - GetNucBackDistance());
            }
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
